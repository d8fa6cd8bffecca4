// Stand-in for Unity's AudioSource. There is no sound device: each Play appends the clip's name to
// AudioSource.played, and a source counts as playing from Play until Stop or, unless it loops, until
// its clip's length has passed (in real time, as audio ignores Time.timeScale).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        // Stand-in only: the names of the clips played since the last Engine.Reset, oldest first.
        public static List<string> played = new List<string>();

        [NonSerialized] bool started;
        [NonSerialized] float startTime;

        static AudioSource()
        {
            Engine.ResetState += () => played.Clear();
        }

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }

        public bool isPlaying
        {
            get { return started && clip != null && (loop || Time.realtimeSinceStartup - startTime < clip.length); }
        }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            played.Add(clip.name);
            started = true;
            startTime = Time.realtimeSinceStartup;
        }

        public void Stop()
        {
            started = false;
        }
    }
}
