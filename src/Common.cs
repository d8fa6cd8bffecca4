using System;
using UnityEngine;
using UnityEngine.iOS;

/// <summary>
/// Shared services on one scene object: the game's step counter, the seeded random numbers that
/// keep every client's rolls in step, distance and turning helpers, sound and music, local
/// notifications, and the messages that keep the other players' copies in step.
/// </summary>
public class Common : MonoBehaviour
{
    public static AudioSource music;
    public static AudioSource[] audios;
    public static string oldMusicURL = string.Empty;
    /// <summary>
    /// The seed of Rnd: each roll moves it on, so the same seed gives the same rolls.
    /// </summary>
    public static int rndID;
    public static int blockSendFrame;
    public static bool hasGameStatus;

    static Common common;
    static int frameCount;
    static int nextAudio;
    static string lastSound;
    static int lastSoundFrame = -1;
    static System.Random realRandom = new System.Random();

    void Awake()
    {
        common = this;
        frameCount = 0;
        music = gameObject.AddComponent<AudioSource>();
        music.loop = true;
        audios = new AudioSource[10];
        for (int i = 0; i < audios.Length; i++)
        {
            audios[i] = gameObject.AddComponent<AudioSource>();
        }
    }

    /// <summary>
    /// One count per fixed step, so it stands still while timeScale is 0.
    /// </summary>
    void FixedUpdate()
    {
        frameCount++;
    }

    public static Common GetInstance()
    {
        return common;
    }

    public static int FrameCount()
    {
        return frameCount;
    }

    public static void setRndID(int id)
    {
        rndID = id;
    }

    static int nextSeed(int seed)
    {
        return (int)(((uint)seed * 1103515245u + 12345u) & 0x7fffffff);
    }

    /// <summary>
    /// Maps the seed's high 23 bits onto [0,n).
    /// </summary>
    static int scale(int seed, int n)
    {
        return n > 0 ? (int)((long)(seed >> 8) * n >> 23) : 0;
    }

    public static int Rnd(int n)
    {
        rndID = nextSeed(rndID);
        return scale(rndID, n);
    }

    public static int Rnd(int n, GameObj o)
    {
        o.rndID = nextSeed(o.rndID);
        return scale(o.rndID, n);
    }

    public static float Rnd(float f)
    {
        rndID = nextSeed(rndID);
        return f * (rndID >> 8) / 8388608f;
    }

    public static float Rnd(float f, GameObj o)
    {
        o.rndID = nextSeed(o.rndID);
        return f * (o.rndID >> 8) / 8388608f;
    }

    /// <summary>
    /// Not seeded: differs on every client and every run.
    /// </summary>
    public static int RndReal(int n)
    {
        return realRandom.Next(n);
    }

    public static float getDist(float dx, float dz)
    {
        return Mathf.Sqrt(dx * dx + dz * dz);
    }

    public static float getDist3(Vector3 v)
    {
        return v.magnitude;
    }

    public static float getDist3(Vector3 a, Vector3 b)
    {
        return (a - b).magnitude;
    }

    /// <summary>
    /// Turns angle toward target, in radians, by at most maxStep, the short way round.
    /// </summary>
    public static float turnTo(float angle, float target, float maxStep)
    {
        float diff = (float)Math.IEEERemainder(target - angle, 2 * Math.PI);
        if (Mathf.Abs(diff) <= maxStep)
        {
            return angle + diff;
        }
        return angle + (diff > 0 ? maxStep : -maxStep);
    }

    /// <summary>
    /// The top of the nearest solid box straight below from; with none, -9999, which reads as a
    /// drop.
    /// </summary>
    public static float getGroundHeight(Vector3 from)
    {
        RaycastHit hit;
        if (Physics.Raycast(from, Vector3.down, out hit, float.PositiveInfinity))
        {
            return hit.point.y;
        }
        return -9999;
    }

    public static string getMyPlayerID()
    {
        return "p" + PhotonNetwork.player.ID;
    }

    /// <summary>
    /// Wall-clock seconds since 1970, so saved times still compare after a restart.
    /// </summary>
    public static double getTimeSec()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0;
    }

    /// <summary>
    /// The same sound asked for twice in one step plays once.
    /// </summary>
    public static void PlaySound(string name)
    {
        if (name == lastSound && FrameCount() == lastSoundFrame)
        {
            return;
        }
        lastSound = name;
        lastSoundFrame = FrameCount();
        PlayForcedSound(name);
    }

    public static void PlayForcedSound(string name)
    {
        if (!GameSave.instance.hasSound || audios == null)
        {
            return;
        }
        AudioClip clip = Resources.Load(name, typeof(AudioClip)) as AudioClip;
        if (clip == null)
        {
            return;
        }
        AudioSource source = audios[nextAudio];
        nextAudio = (nextAudio + 1) % audios.Length;
        source.clip = clip;
        source.Play();
    }

    public static void PlayDieSound(string name)
    {
        PlayForcedSound(name);
    }

    /// <summary>
    /// A track already playing carries on; clearing oldMusicURL makes the next call restart it.
    /// </summary>
    public static void PlayMusic(string name)
    {
        if (!GameSave.instance.hasMusic)
        {
            music.Stop();
            oldMusicURL = string.Empty;
            return;
        }
        if (name == oldMusicURL)
        {
            return;
        }
        oldMusicURL = name;
        music.Stop();
        music.clip = Resources.Load(name, typeof(AudioClip)) as AudioClip;
        if (music.clip)
        {
            music.Play();
        }
    }

    public static void LoadMusic(string name)
    {
        Resources.Load(name, typeof(AudioClip));
    }

    public static void ScheduleNotification(int secondsFromNow, string text)
    {
        LocalNotification notification = new LocalNotification();
        notification.fireDate = DateTime.Now.AddSeconds(secondsFromNow);
        notification.alertBody = text;
        NotificationServices.ScheduleLocalNotification(notification);
    }

    public static void CancelAllNotification()
    {
        NotificationServices.CancelAllLocalNotifications();
    }

    public void sendAction(GameObj o, int state)
    {
    }

    public void sendGrab(GameObj grabber, string victimID)
    {
    }

    public void sendRemove(string objectID)
    {
    }

    public void sendZone(Bounds zone, Vector3 spawnPos)
    {
    }

    public void sendTransition(CameraBound cb)
    {
    }

    public void sendSpawnPlayer(string objectID, string name)
    {
    }

    public void sendStageClear()
    {
    }

    public void sendGameOver()
    {
    }

    public void sendRestartMap()
    {
    }

    public void sendScore()
    {
    }

    public void sendGameStatus()
    {
    }
}
