// The start: builds the scene and runs Unity's frame loop at 60 frames a second, taking typed
// commands from standard input, one a line (see README.md). Input ends the game like "quit".
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Everything runs on two threads: a reader thread that only queues input lines, and the main
/// thread, which builds the scene, runs the paced frame loop and carries out the commands between
/// frames. Run turns one line into a call on Input, a button click, a device message, a second
/// online client or a screen dump, and returns how many frames must pass before the next command.
/// The Click, Screen and Peer helpers walk Engine.SceneObjects, GameUI and MapManager state, which
/// the frame loop changes, so they are only called from the main thread between frames.
/// </summary>
public static class Program
{
    /// <summary>
    /// Shared by two threads: the reader thread adds each input line and the frame loop in Main
    /// takes them with TryTake. BlockingCollection makes this hand-over thread-safe without any
    /// lock here, and lines come out in the order they were typed.
    /// </summary>
    static readonly BlockingCollection<string> commands = new BlockingCollection<string>();

    public static void Main()
    {
        // Console.ReadLine blocks, so input is read on its own thread and the frame loop never
        // stalls waiting for a line. ReadLine returns null once standard input is closed, and the
        // queued quit is then the last item the loop will ever take.
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                commands.Add(line);
            }
            commands.Add("quit");
        });
        // A background thread does not keep the process alive, so Main can return while this
        // thread is still blocked inside ReadLine.
        reader.IsBackground = true;
        reader.Start();

        // The scene is built before the first frame, so commands queued early already find their
        // objects when the loop starts taking them.
        Scene.Build();
        Stopwatch clock = Stopwatch.StartNew();
        long frames = 0;
        // Frames still to pass before the next command may run. It is set from Run's return value
        // and counted down once per frame.
        int waiting = 0;
        while (!Engine.quitRequested)
        {
            string command;
            // Commands are drained only while waiting is 0. A command that returns 0 lets the next
            // queued one run before the same frame, so several can combine. One that returns N
            // stops the draining. Example: "wait 3" sets waiting to 3, the three frames that
            // follow count it down to 0, and the next command runs before the fourth frame.
            while (waiting == 0 && commands.TryTake(out command))
            {
                waiting = Run(command.Trim());
            }
            // Exactly one frame runs per pass of the loop, whether or not a command ran.
            Engine.Frame();
            if (waiting > 0)
            {
                waiting--;
            }
            frames++;
            // Paces the loop to 60 frames a second against the stopwatch: frame n is due at n ×
            // 1000 / 60 ms, in whole milliseconds. Example: after frame 60 the target is 1000 ms,
            // and with 985 ms elapsed the loop sleeps 15 ms. When the loop is behind, ahead is 0
            // or negative and the next frame starts at once, so lost time is caught up by running
            // frames back to back rather than skipping them.
            long ahead = frames * 1000 / 60 - clock.ElapsedMilliseconds;
            if (ahead > 0)
            {
                Thread.Sleep((int)ahead);
            }
        }
        // The quit broadcast runs before PlayerPrefs.Save, so values that OnApplicationQuit
        // handlers write are part of the save.
        Engine.Broadcast("OnApplicationQuit");
        PlayerPrefs.Save();
    }

    // Runs one command; returns how many frames to let pass before the next.
    static int Run(string line)
    {
        // Splits into at most two pieces: the command word and everything after it, so text
        // arguments keep their inner spaces. Example: "type hello world" gives "type" and "hello
        // world". The second piece is trimmed just below.
        string[] words = line.Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        // A blank or all-space line gives no words and is skipped without using a frame.
        if (words.Length == 0)
        {
            return 0;
        }
        string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
        // Any exception from a command is caught below and printed with the line, and that command
        // lets no frame pass. Examples are a number that fails to parse, an unknown key name or a
        // missing second word.
        try
        {
            switch (words[0])
            {
                // The return values set the pacing. Commands that act on the game, such as key,
                // let one frame pass before the next command. hold, release, pad, screen and quit
                // return 0, so they combine with what follows in the same frame.
                case "key":
                    Input.PressKey(Key(arg));
                    return 1;
                case "hold":
                    Input.HoldKey(Key(arg));
                    return 0;
                case "release":
                    Input.ReleaseKey(Key(arg));
                    return 0;
                case "click":
                    Click(arg);
                    return 1;
                case "tap":
                    // Splits on single spaces: "tap 120 40" gives 120 and 40. Doubled spaces give
                    // empty entries, and a missing Y leaves xy[1] out of range; both throw and are
                    // reported by Run.
                    string[] xy = arg.Split(' ');
                    Input.Click(new Vector2(float.Parse(xy[0]), float.Parse(xy[1])));
                    return 1;
                case "pad":
                    Input.SetJoystickNames(arg.Length > 0 ? arg.Split(',') : new string[0]);
                    return 0;
                case "press":
                    string[] action = arg.Split(' ');
                    // The optional second word is the player index passed to
                    // ReInput.players.GetPlayer, and player 0 is used without it. Example: "press
                    // Jump 1" presses Jump for player 1.
                    Rewired.ReInput.players.GetPlayer(action.Length > 1 ? int.Parse(action[1]) : 0).Press(action[0]);
                    return 1;
                case "wait":
                    return int.Parse(arg);
                case "send":
                    // Splits into at most three pieces, so an ARG with spaces reaches the receiver
                    // whole. A missing METHOD makes words[1] throw, which Run reports.
                    Send(arg.Split(new char[] { ' ' }, 3));
                    return 1;
                case "peer":
                    Peer(arg.Split(' '));
                    return 1;
                case "photon":
                    // Any argument other than exactly "off", an empty one included, sets online to
                    // true.
                    PhotonServer.online = arg != "off";
                    return 1;
                case "screen":
                    Console.WriteLine(Screen());
                    return 0;
                case "quit":
                    // Returns 0 like the other non-game commands. The frame loop stops once
                    // Engine.quitRequested is set, which it checks before each frame.
                    Application.Quit();
                    return 0;
                case "type":
                    TypeLine(arg);
                    return 1;
                case "upload":
                    Everyplay.FinishUpload();
                    return 1;
                case "pause":
                    Engine.Broadcast("OnApplicationPause", true);
                    return 1;
                case "resume":
                    Engine.Broadcast("OnApplicationPause", false);
                    return 1;
            }
            // Reached for any unrecognised command word. The usage line is printed and no frame is
            // spent.
            Console.WriteLine("commands: key K, hold K, release K, click NAME, tap X Y, pad NAMES, press ACTION [PAD], type TEXT, wait N, send OBJECT METHOD [ARG], peer ..., photon on|off, screen, upload, pause, resume, quit");
        }
        catch (Exception e)
        {
            Console.WriteLine(line + ": " + e.Message);
        }
        return 0;
    }

    static KeyCode Key(string name)
    {
        // The parse ignores case, so "space" and "Space" both name KeyCode.Space. An unknown name
        // throws ArgumentException, which Run reports. A numeric string also parses, as the
        // KeyCode with that value.
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    // Clicks the first active button of that name or path that a pointer can hit: as with Unity's
    // raycast, a button whose own image is switched off takes no click, nor one that an open popup
    // (GameUI.objPopupOverlay) covers. Of buttons sharing a name, the screen's own (objUI) comes first.
    static void Click(string name)
    {
        // Path parts are matched from the button upward, so "Dialog/OK" needs a button named OK
        // whose parent is named Dialog. Ancestors above the given path are not checked.
        string[] path = name.Split('/');
        // The open popup is read once, before the search, so every candidate is judged against the
        // same covering state.
        GameObject popup = GameUI.objPopupOverlay && GameUI.objPopupOverlay.activeInHierarchy ? GameUI.objPopupOverlay : null;
        GameObject hit = null;
        foreach (GameObject go in Engine.SceneObjects())
        {
            // While a popup is open, only buttons inside it qualify, as the overlay would block
            // pointer hits on everything else.
            if (go.activeInHierarchy && Hittable(go) && Named(go.transform, path) && (!popup || go.transform.IsChildOf(popup.transform)))
            {
                // The first qualifying button is kept as a fallback. The loop goes on looking for
                // one under objUI, which replaces it and ends the search.
                hit = hit ?? go;
                if (GameUI.objUI && go.transform.IsChildOf(GameUI.objUI.transform))
                {
                    hit = go;
                    break;
                }
            }
        }
        if (hit)
        {
            // onClick is invoked directly, so no pointer or selection events reach the button.
            hit.GetComponent<Button>().onClick.Invoke();
            return;
        }
        Console.WriteLine("no active button " + name);
    }

    static bool Hittable(GameObject go)
    {
        Button button = go.GetComponent<Button>();
        Graphic graphic = go.GetComponent<Graphic>();
        // All four must hold: a Button component that is enabled and interactable, and either no
        // Graphic on the same object or an enabled one.
        return button && button.enabled && button.IsInteractable() && (!graphic || graphic.enabled);
    }

    static bool Named(Transform t, string[] path)
    {
        // Walks from the last path part to the first, stepping to the parent each time. Example:
        // path ["Menu", "Play"] matches an object Play whose parent is Menu. When the path is
        // longer than the object's ancestry, t becomes null and the match fails.
        for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
        {
            if (t == null || t.name != path[i])
            {
                return false;
            }
        }
        return true;
    }

    // A player's keyboard: types the line into the focused input field and ends the edit.
    static void TypeLine(string line)
    {
        // The focused object comes from the event system's current selection. An empty selection,
        // or one without an InputField, prints a message instead.
        GameObject go = EventSystem.current.currentSelectedGameObject;
        InputField field = go ? go.GetComponent<InputField>() : null;
        if (!field)
        {
            Console.WriteLine("no focused input field");
            return;
        }
        // The text is assigned before onEndEdit is raised, so listeners see the typed line in the
        // field.
        field.text = line;
        field.onEndEdit.Invoke();
    }

    // Raises a device callback as the Android side's UnitySendMessage does (the ads' rewards):
    // METHOD on the active object OBJECT, with ARG if given.
    static void Send(string[] words)
    {
        // GameObject.Find returns only active objects, so an inactive receiver is reported as
        // missing.
        GameObject go = GameObject.Find(words[0]);
        if (!go)
        {
            Console.WriteLine("no active object " + words[0]);
            return;
        }
        // RequireReceiver makes Unity log an error when no component on the object has that
        // method.
        go.SendMessage(words[1], words.Length > 2 ? words[2] : null, SendMessageOptions.RequireReceiver);
    }

    /// <summary>
    /// Only one second client exists at a time. connect disconnects the previous one before
    /// replacing it.
    /// </summary>
    static PhotonClient peer;

    // The second online player (see README): connect NAME [VERSION], create [MAP], join [ROOM],
    // spawn [SKIN], walk VX VZ, status STAGE, leave; then what it has.
    static void Peer(string[] w)
    {
        // Every subcommand other than connect needs an earlier connect. While peer is null, the
        // lines below throw and Run prints the error.
        string a = w.Length > 1 ? w[1] : null;
        // me is the objectMap key of the peer's own character: "p" followed by its player ID, for
        // example "p2".
        string me = peer == null ? null : "p" + peer.player.ID;
        switch (w[0])
        {
            case "connect":
                if (peer != null)
                {
                    peer.Disconnect();
                }
                peer = new PhotonClient(a);
                // The game version defaults to "1.0" when no second argument is given. The region
                // is taken from the project's Photon server settings.
                peer.Connect(w.Length > 2 ? w[2] : "1.0", PhotonNetwork.PhotonServerSettings.PreferredRegion);
                break;
            case "create":
                // The room's custom properties are also listed for the lobby, so other clients see
                // map, rating, maxPlayer and gameMode before joining. The map defaults to stage6.
                ExitGames.Client.Photon.Hashtable props = new ExitGames.Client.Photon.Hashtable { { "map", a ?? "stage6" }, { "rating", 1 }, { "maxPlayer", 4 }, { "gameMode", 0 } };
                peer.CreateRoom(peer.player.name, new RoomOptions { MaxPlayers = 4, CustomRoomProperties = props, CustomRoomPropertiesForLobby = new string[] { "map", "rating", "maxPlayer", "gameMode" } });
                break;
            case "join":
                // Without a room name the peer joins the room the local game is in, read from
                // PhotonNetwork.room.
                peer.JoinRoom(a ?? PhotonNetwork.room.name);
                break;
            // The messages as Common sends them.
            case "spawn":
                peer.RaiseEvent(Common.EV_SPAWNPLAYER, new object[] { me, peer.player.name, a == null ? 0 : int.Parse(a) }, true, null);
                break;
            case "walk":
                GameObj o = MapManager.objectMap[me] as GameObj;
                Vector3 vel = new Vector3(float.Parse(w[1]), 0, float.Parse(w[2]));
                // Heading is Atan2(vx, vz) in radians, with x taken by the sine as in the AI code.
                // Example: "walk 1 0" sends velocity (1, 0, 0), heading π/2 and facing 1, and a
                // negative vx gives facing −1. The start position is the peer character's pos, or
                // zero when it is not in objectMap.
                peer.RaiseEvent(Common.EV_ACTION, new object[] { me, GameObj.S_WALKTO, o ? o.pos : Vector3.zero, vel, Mathf.Atan2(vel.x, vel.z), vel.x < 0 ? -1f : 1f }, true, null);
                break;
            case "status":
                peer.RaiseEvent(Common.EV_GAMESTATUS, new object[] { GameUI.ST_GAME, int.Parse(a), 0, 0f }, true, null);
                break;
            case "leave":
                peer.Disconnect();
                break;
        }
        // A status summary is printed after every peer command: the connection state, the room and
        // its players, and then each event in peer.received.
        string text = "peer " + peer.player.name + (peer.connected ? " connected" : " offline");
        if (peer.room != null)
        {
            text += ", in room " + peer.room.name + " as p" + peer.player.ID + (peer.player.isMasterClient ? " (master)" : string.Empty) + ", players";
            foreach (PhotonPlayer p in peer.PlayerList())
            {
                text += " p" + p.ID + " " + p.name;
            }
        }
        foreach (object[] e in peer.received)
        {
            // Each received entry is read as event code, payload array and sender ID, in positions
            // 0, 1 and 2.
            text += "\nreceived event " + e[0] + " from p" + e[2] + ": " + string.Join(", ", (object[])e[1]);
        }
        Console.WriteLine(text);
    }

    // What the stand-in renderer would show: the screen state, the active buttons and texts, and
    // what OnGUI drew last frame, each text once.
    public static string Screen()
    {
        string state = GameUI.state.ToString();
        // The numeric GameUI.state is replaced by the name of the public static int ST_ constant
        // with that value. With no match the number is printed. If two constants share a value,
        // the one found last wins.
        foreach (FieldInfo f in typeof(GameUI).GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            if (f.Name.StartsWith("ST_") && f.FieldType == typeof(int) && (int)f.GetValue(null) == GameUI.state)
            {
                state = f.Name;
            }
        }
        string text = "state " + state + ", frame " + GameUI.stateFrame + "\n";
        if (EventSystem.current && EventSystem.current.currentSelectedGameObject)
        {
            text += "selected " + EventSystem.current.currentSelectedGameObject.name + "\n";
        }
        // One pass over the scene objects gives the button, text and input lines in scene order.
        // Inactive objects are skipped.
        foreach (GameObject go in Engine.SceneObjects())
        {
            if (!go.activeInHierarchy)
            {
                continue;
            }
            if (go.GetComponent<Button>() && go.GetComponent<Button>().enabled)
            {
                Image image = go.GetComponent<Image>();
                // (off) marks a button that Click would skip, and (dim) one whose Image alpha is
                // below 1.
                text += "button " + go.name + (Hittable(go) ? string.Empty : " (off)") + (image && image.color.a < 1 ? " (dim)" : string.Empty) + "\n";
            }
            if (go.GetComponent<Text>() && go.GetComponent<Text>().enabled && !string.IsNullOrEmpty(go.GetComponent<Text>().text))
            {
                text += "text " + go.name + ": " + go.GetComponent<Text>().text + "\n";
            }
            if (go.GetComponent<InputField>())
            {
                text += "input " + go.name + ": " + go.GetComponent<InputField>().text + "\n";
            }
        }
        // A stage: the current camera bound and what is in it, by its objectID.
        if (MapManager.rootRoom)
        {
            // Boss HP is rounded up, so 0.2 shows as 1. It is printed only while GameUI.bossList
            // is non-empty.
            text += "bound " + CameraBound.currentBoundID + (GameUI.bossList.Count > 0 ? ", boss hp " + Mathf.CeilToInt(GameUI.getBossHP()) : string.Empty) + "\n";
            foreach (DictionaryEntry e in MapManager.objectMap)
            {
                GameObj o = e.Value as GameObj;
                // Only live objects that are not on team 0 are listed, with positions rounded to
                // whole units.
                if (o && o.hp > 0 && o.teamID != 0)
                {
                    text += "object " + e.Key + " " + o.name + " team " + o.teamID + " hp " + Mathf.CeilToInt(o.hp) + " state " + o.state + (o.isIdle ? " idle" : string.Empty) + " at " + Mathf.RoundToInt(o.transform.position.x) + "," + Mathf.RoundToInt(o.transform.position.y) + "," + Mathf.RoundToInt(o.transform.position.z) + "\n";
                }
            }
            // The effects, damage numbers and corpses on show.
            string effects = string.Empty;
            // Each of the three types is searched across the whole scene. FloatingText entries
            // also carry the text of their TextMeshPro child.
            foreach (Type t in new[] { typeof(FX), typeof(FloatingText), typeof(Corpse) })
            {
                foreach (Component c in UnityEngine.Object.FindObjectsOfType(t))
                {
                    effects += " " + c.name + (c is FloatingText ? " " + c.GetComponentInChildren<TMPro.TextMeshPro>().text : string.Empty);
                }
            }
            text += effects.Length > 0 ? "effects" + effects + "\n" : string.Empty;
        }
        if (Everyplay.IsRecording() || Everyplay.shown != null)
        {
            // Recording state, the shown value and an ongoing upload are folded into one line.
            text += "everyplay " + (Everyplay.IsRecording() ? Everyplay.IsPaused() ? "paused" : "recording" : "idle") + (Everyplay.shown != null ? ", showing " + Everyplay.shown : string.Empty) + (Everyplay.uploading != 0 ? ", uploading" : string.Empty) + "\n";
        }
        List<string> shown = new List<string>();
        foreach (GUI.Drawn d in GUI.drawn)
        {
            string line = "gui " + d.kind + ": " + d.text + (d.color.a < 1 ? " (faded)" : string.Empty);
            // Identical gui lines are printed once, and empty texts are left out.
            if (d.text.Length > 0 && !shown.Contains(line))
            {
                shown.Add(line);
                text += line + "\n";
            }
        }
        // TrimEnd drops the trailing newline so that the caller's WriteLine ends the output.
        return text.TrimEnd();
    }
}
