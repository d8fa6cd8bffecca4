using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

// An HTTP server on a free loopback port of this machine that answers every request with what
// `answer` gives; GAME_HOSTS (hostsFormat, {0} the port) points the game's hosts at it until it is
// disposed.
class LocalServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly string hosts = Environment.GetEnvironmentVariable("GAME_HOSTS");
    public Func<string> answer;
    public int requests;

    public LocalServer(string hostsFormat)
    {
        int port = FreePort();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Serve();
        Environment.SetEnvironmentVariable("GAME_HOSTS", string.Format(hostsFormat, port));
    }

    // A loopback port that nothing listens on.
    public static int FreePort()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    // On a thread of its own, so a test that waits on the frame loop never holds it up.
    void Serve()
    {
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    Interlocked.Increment(ref requests);
                    byte[] body = Encoding.UTF8.GetBytes(answer());
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
            }
        }) { IsBackground = true }.Start();
    }

    public void Dispose()
    {
        listener.Close();
        Environment.SetEnvironmentVariable("GAME_HOSTS", hosts);
    }
}
