// Stand-in for Rewired: pad input by action name. Rewired is ready while an InputManager
// component is active and enabled. The host or a test feeds each Player through the stand-in-only
// Press/Hold/Release/SetAxis; per-frame edges end at Engine.EndOfFrame.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class InputManager : MonoBehaviour
    {
        static List<InputManager> enabledManagers = new List<InputManager>();

        internal static bool AnyEnabled()
        {
            // Engine.Reset destroys objects without OnDisable, so the list is not trusted alone.
            enabledManagers.RemoveAll(m => m == null);
            return enabledManagers.Exists(m => m.isActiveAndEnabled);
        }

        void OnEnable()
        {
            if (!enabledManagers.Contains(this))
            {
                enabledManagers.Add(this);
            }
        }

        void OnDisable()
        {
            enabledManagers.Remove(this);
        }
    }

    public static class ReInput
    {
        public sealed class PlayerHelper
        {
            readonly Dictionary<int, Player> players = new Dictionary<int, Player>();

            public Player GetPlayer(int playerId)
            {
                Player player;
                if (!players.TryGetValue(playerId, out player))
                {
                    player = new Player();
                    players[playerId] = player;
                }
                return player;
            }
        }

        public static bool isReady
        {
            get { return InputManager.AnyEnabled(); }
        }

        public static PlayerHelper players { get; } = new PlayerHelper();
    }

    public class Player
    {
        readonly HashSet<string> held = new HashSet<string>();
        readonly HashSet<string> down = new HashSet<string>();
        readonly HashSet<string> pressedOnce = new HashSet<string>();
        readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        bool anyUp;

        internal Player()
        {
            Engine.EndOfFrame += EndFrame;
        }

        public bool GetButtonDown(string actionName)
        {
            return down.Contains(actionName);
        }

        public bool GetButton(string actionName)
        {
            return held.Contains(actionName);
        }

        public float GetAxis(string actionName)
        {
            float value;
            return axes.TryGetValue(actionName, out value) ? value : 0f;
        }

        public bool GetAnyButtonUp()
        {
            return anyUp;
        }

        // Stand-in only: down for the coming frame, released at its end (so up on the next).
        public void Press(string action)
        {
            Hold(action);
            pressedOnce.Add(action);
        }

        // Stand-in only: down from the coming frame until Release.
        public void Hold(string action)
        {
            if (held.Add(action))
            {
                down.Add(action);
            }
        }

        // Stand-in only: up in the coming frame.
        public void Release(string action)
        {
            if (held.Remove(action))
            {
                anyUp = true;
            }
        }

        // Stand-in only.
        public void SetAxis(string axis, float value)
        {
            axes[axis] = value;
        }

        void EndFrame()
        {
            down.Clear();
            anyUp = false;
            foreach (string action in pressedOnce)
            {
                if (held.Remove(action))
                {
                    anyUp = true;
                }
            }
            pressedOnce.Clear();
        }
    }
}
