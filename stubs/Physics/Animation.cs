// Stand-in for Unity's legacy Animation and AnimationState. Clips are art, so a state is made
// blank (1 second long, no events) the first time its name is asked for. Playing states advance by
// Time.deltaTime * speed at the end of each frame and stop at the clip's end (no looping).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationState
    {
        public string name { get; internal set; }
        public float length { get; internal set; } = 1;
        public float speed { get; set; } = 1;
        public float time { get; set; }
        public bool enabled { get; set; }

        public float normalizedSpeed
        {
            get { return speed / length; }
            set { speed = value * length; }
        }

        public float normalizedTime
        {
            get { return time / length; }
            set { time = value * length; }
        }
    }

    public sealed class Animation : Behaviour
    {
        // The Animations that have played since the last reset; the end-of-frame walk advances them.
        static List<Animation> playing = new List<Animation>();

        [NonSerialized] List<AnimationState> states = new List<AnimationState>();

        static Animation()
        {
            Engine.EndOfFrame += Advance;
            Engine.ResetState += () => playing.Clear();
        }

        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState s in states)
                {
                    if (s.name == name)
                    {
                        return s;
                    }
                }
                AnimationState made = new AnimationState();
                made.name = name;
                states.Add(made);
                return made;
            }
        }

        public bool isPlaying
        {
            get { return states.Exists(s => s.enabled); }
        }

        // Plays the named state from its start and stops the others.
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            Stop();
            state.enabled = true;
            if (!playing.Contains(this))
            {
                playing.Add(this);
            }
            return true;
        }

        // Stopping a state also rewinds it.
        public void Stop()
        {
            foreach (AnimationState s in states)
            {
                s.enabled = false;
                s.time = 0;
            }
        }

        public void Stop(string name)
        {
            AnimationState s = this[name];
            s.enabled = false;
            s.time = 0;
        }

        static void Advance()
        {
            playing.RemoveAll(a => IsNull(a));
            foreach (Animation a in playing)
            {
                if (!a.enabled || !a.gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (AnimationState s in a.states)
                {
                    if (!s.enabled)
                    {
                        continue;
                    }
                    s.time += Time.deltaTime * s.speed;
                    if (s.time >= s.length || s.time < 0)
                    {
                        s.enabled = false;
                        s.time = 0;
                    }
                }
            }
        }
    }
}
