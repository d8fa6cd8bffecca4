// Stand-in for Prime31's Google Play Game Services plugin, a sign-in service that is not rebuilt.
// The player on this device always accepts sign-in. The game's one snapshot is kept in memory, or
// in the file GPG_SNAPSHOT_FILE names, so that runs of the host share it. As the service does, it
// answers a request later: its events are raised at the end of the frame.
using System;
using System.IO;
using UnityEngine;

public static class GPGManager
{
    public static event Action<string> authenticationSucceededEvent;
    public static event Action<GPGSnapshot> loadSnapshotSucceededEvent;
    public static event Action saveSnapshotSucceededEvent;
    public static event Action<string> saveSnapshotFailedEvent;

    // Stand-in only: the snapshot file, or null to keep the snapshot in memory. Engine.Reset signs
    // out, forgets the listeners and the in-memory snapshot, and reads the setting again.
    public static string path;
    static bool signedIn;
    static byte[] memory;

    static GPGManager()
    {
        Engine.ResetState += Reset;
        Reset();
    }

    static void Reset()
    {
        path = Environment.GetEnvironmentVariable("GPG_SNAPSHOT_FILE");
        signedIn = false;
        memory = null;
        authenticationSucceededEvent = null;
        loadSnapshotSucceededEvent = null;
        saveSnapshotSucceededEvent = null;
        saveSnapshotFailedEvent = null;
    }

    public static void authenticate()
    {
        Engine.Later(() =>
        {
            signedIn = true;
            authenticationSucceededEvent?.Invoke(Environment.UserName);
        });
    }

    // A snapshot never saved opens empty.
    public static void loadSnapshot()
    {
        Engine.Later(() =>
        {
            if (signedIn)
            {
                byte[] data = path == null ? memory : File.Exists(path) ? File.ReadAllBytes(path) : null;
                loadSnapshotSucceededEvent?.Invoke(new GPGSnapshot { snapshotData = data ?? new byte[0] });
            }
        });
    }

    public static void saveSnapshot(byte[] data)
    {
        Engine.Later(() =>
        {
            if (!signedIn)
            {
                saveSnapshotFailedEvent?.Invoke("not signed in");
                return;
            }
            if (path == null)
            {
                memory = data;
            }
            else
            {
                File.WriteAllBytes(path, data);
            }
            saveSnapshotSucceededEvent?.Invoke();
        });
    }
}

public class GPGSnapshot
{
    public byte[] snapshotData;
}

namespace Prime31
{
    public static class Utils
    {
        public static void logObject(object obj)
        {
            Debug.Log(obj);
        }
    }
}
