using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the program does, on a fresh PlayerPrefs file unless one is given, runs its
// frames, and does what the art would where a test needs it.
static class Start
{
    public static string Game(string prefsFile = null)
    {
        Engine.Reset();
        FreshStatics();
        PlayerPrefs.path = prefsFile ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid() + ".json");
        Scene.Build();
        return PlayerPrefs.path;
    }

    // The game's statics as a new process has them, taken before any test runs.
    static List<KeyValuePair<FieldInfo, object>> statics;

    [ModuleInitializer]
    internal static void TakeStatics()
    {
        statics = new List<KeyValuePair<FieldInfo, object>>();
        foreach (Type type in typeof(GameUI).Assembly.GetTypes())
        {
            if (type.ContainsGenericParameters)
            {
                continue;
            }
            RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsLiteral && !f.IsInitOnly)
                {
                    statics.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
                }
            }
        }
    }

    // A new process: every static of the game back to its start value, so no test sees another's.
    static void FreshStatics()
    {
        foreach (KeyValuePair<FieldInfo, object> s in statics)
        {
            s.Key.SetValue(null, Copy(s.Value));
        }
    }

    static object Copy(object value)
    {
        if (value is Array)
        {
            return ((Array)value).Clone();
        }
        if (value is ICollection && value.GetType().IsGenericType)
        {
            return Activator.CreateInstance(value.GetType(), value);
        }
        return value;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    // A player's click: only on an active, enabled, interactable button.
    public static void Click(string name)
    {
        GameObject go = GameObject.Find(name);
        Assert.True(go, name);
        Button button = go.GetComponent<Button>();
        Assert.True(button.enabled && button.IsInteractable(), name);
        button.onClick.Invoke();
    }

    // What an attack clip does: the attacker's hit box comes on in front of it for a new swing.
    public static void Hit(Player attacker, GameObj victim)
    {
        victim.transform.position = victim.pos = attacker.pos + attacker.transform.forward * 1.2f;
        attacker.areaAttackID++;
        attacker.areaAttack.SetActive(true);
        Frames(1);
        attacker.areaAttack.SetActive(false);
    }
}
