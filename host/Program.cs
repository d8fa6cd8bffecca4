// The start: builds the scene and runs Unity's frame loop at 60 frames a second, taking typed
// commands from standard input, one a line (see README.md). Input ends the game like "quit".
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    static readonly BlockingCollection<string> commands = new BlockingCollection<string>();

    public static void Main()
    {
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                commands.Add(line);
            }
            commands.Add("quit");
        });
        reader.IsBackground = true;
        reader.Start();

        Scene.Build();
        Stopwatch clock = Stopwatch.StartNew();
        long frames = 0;
        int waiting = 0;
        while (!Engine.quitRequested)
        {
            string command;
            while (waiting == 0 && commands.TryTake(out command))
            {
                waiting = Run(command.Trim());
            }
            Engine.Frame();
            if (waiting > 0)
            {
                waiting--;
            }
            frames++;
            long ahead = frames * 1000 / 60 - clock.ElapsedMilliseconds;
            if (ahead > 0)
            {
                Thread.Sleep((int)ahead);
            }
        }
        Engine.Broadcast("OnApplicationQuit");
        PlayerPrefs.Save();
    }

    // Runs one command; returns how many frames to let pass before the next.
    static int Run(string line)
    {
        string[] words = line.Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return 0;
        }
        string arg = words.Length > 1 ? words[1].Trim() : string.Empty;
        try
        {
            switch (words[0])
            {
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
                    string[] xy = arg.Split(' ');
                    Input.Click(new Vector2(float.Parse(xy[0]), float.Parse(xy[1])));
                    return 1;
                case "wait":
                    return int.Parse(arg);
                case "screen":
                    Console.WriteLine(Screen());
                    return 0;
                case "quit":
                    Application.Quit();
                    return 0;
                case "upload":
                    Everyplay.FinishUpload();
                    return 1;
            }
            Console.WriteLine("commands: key K, hold K, release K, click NAME, tap X Y, wait N, screen, upload, quit");
        }
        catch (Exception e)
        {
            Console.WriteLine(line + ": " + e.Message);
        }
        return 0;
    }

    static KeyCode Key(string name)
    {
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    static void Click(string name)
    {
        GameObject go = GameObject.Find(name);
        Button button = go ? go.GetComponent<Button>() : null;
        if (!button || !button.IsInteractable())
        {
            Console.WriteLine("no active button " + name);
            return;
        }
        button.onClick.Invoke();
    }

    // What the stand-in renderer would show: the screen state, the active buttons and texts, and
    // what OnGUI drew last frame, each text once.
    public static string Screen()
    {
        string state = GameUI.state.ToString();
        foreach (FieldInfo f in typeof(GameUI).GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            if (f.Name.StartsWith("ST_") && f.FieldType == typeof(int) && (int)f.GetValue(null) == GameUI.state)
            {
                state = f.Name;
            }
        }
        string text = "state " + state + ", frame " + GameUI.stateFrame + "\n";
        foreach (GameObject go in Engine.SceneObjects())
        {
            if (!go.activeInHierarchy)
            {
                continue;
            }
            if (go.GetComponent<Button>() && go.GetComponent<Button>().enabled)
            {
                text += "button " + go.name + (go.GetComponent<Button>().IsInteractable() ? string.Empty : " (off)") + "\n";
            }
            if (go.GetComponent<Text>() && go.GetComponent<Text>().enabled && !string.IsNullOrEmpty(go.GetComponent<Text>().text))
            {
                text += "text " + go.name + ": " + go.GetComponent<Text>().text + "\n";
            }
        }
        if (Everyplay.IsRecording() || Everyplay.shown != null)
        {
            text += "everyplay " + (Everyplay.IsRecording() ? Everyplay.IsPaused() ? "paused" : "recording" : "idle") + (Everyplay.shown != null ? ", showing " + Everyplay.shown : string.Empty) + (Everyplay.uploading != 0 ? ", uploading" : string.Empty) + "\n";
        }
        List<string> shown = new List<string>();
        foreach (GUI.Drawn d in GUI.drawn)
        {
            string line = "gui " + d.kind + ": " + d.text + (d.color.a < 1 ? " (faded)" : string.Empty);
            if (d.text.Length > 0 && !shown.Contains(line))
            {
                shown.Add(line);
                text += line + "\n";
            }
        }
        return text.TrimEnd();
    }
}
