using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the program does, on a fresh PlayerPrefs file unless one is given.
static class Start
{
    // The game's static fields as the assembly first had them. A play starts with fresh statics,
    // so each start of the game here does too.
    static List<KeyValuePair<FieldInfo, object>> statics;

    [ModuleInitializer]
    internal static void Snapshot()
    {
        statics = new List<KeyValuePair<FieldInfo, object>>();
        foreach (Type t in typeof(GameUI).Assembly.GetTypes())
        {
            foreach (FieldInfo f in t.IsGenericTypeDefinition ? new FieldInfo[0] : t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsLiteral && !f.IsInitOnly)
                {
                    statics.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
                }
            }
        }
    }

    static object Copy(object value)
    {
        if (value is ICloneable)
        {
            return ((ICloneable)value).Clone();
        }
        return value is ICollection ? Activator.CreateInstance(value.GetType(), value) : value;
    }

    public static string Game(string prefsFile = null)
    {
        Engine.Reset();
        foreach (KeyValuePair<FieldInfo, object> s in statics)
        {
            s.Key.SetValue(null, Copy(s.Value));
        }
        PlayerPrefs.path = prefsFile ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid() + ".json");
        GameSave.instance = null;
        GameUI.state = GameUI.ST_TITLE;
        GameUI.stateFrame = 0;
        Scene.Build();
        return PlayerPrefs.path;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }
}
