using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the program does, on a fresh PlayerPrefs file unless one is given.
static class Start
{
    public static string Game(string prefsFile = null)
    {
        Engine.Reset();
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
