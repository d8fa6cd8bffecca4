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
        PhotonNetwork.OnEventCall += OnEvent;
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

    // The messages between the players of a room, by Photon event code.
    public const byte EV_ACTION = 1, EV_GRAB = 2, EV_REMOVE = 3, EV_ZONE = 4, EV_TRANSITION = 5, EV_SPAWNPLAYER = 6,
        EV_STAGECLEAR = 7, EV_GAMEOVER = 8, EV_RESTARTMAP = 9, EV_SCORE = 10, EV_GAMESTATUS = 11;

    static readonly RaiseEventOptions everyone = new RaiseEventOptions { Receivers = ReceiverGroup.All };

    /// <summary>
    /// Goes to the room's other players (to everyone with everyone); nothing goes while sends are
    /// held back, or outside a room.
    /// </summary>
    static void send(byte code, RaiseEventOptions options, params object[] data)
    {
        if (FrameCount() < blockSendFrame)
        {
            return;
        }
        PhotonNetwork.RaiseEvent(code, data, true, options);
    }

    static GameObj find(object objectID)
    {
        return MapManager.objectMap[objectID] as GameObj;
    }

    /// <summary>
    /// The state sent may differ from o.state, e.g. S_WALKTO for a stand, so the copies replay it.
    /// </summary>
    public void sendAction(GameObj o, int state)
    {
        send(EV_ACTION, null, o.objectID, state, o.pos, o.vel, o.angle, o.dirX);
    }

    public void sendGrab(GameObj grabber, string victimID)
    {
        send(EV_GRAB, null, grabber.objectID, victimID, grabber.state, grabber.pos);
    }

    public void sendRemove(string objectID)
    {
        send(EV_REMOVE, null, objectID);
    }

    public void sendZone(Bounds zone, Vector3 spawnPos)
    {
        send(EV_ZONE, null, zone.center, zone.size, spawnPos);
    }

    public void sendTransition(CameraBound cb)
    {
        send(EV_TRANSITION, null, cb.name, cb.myTransition);
    }

    /// <summary>
    /// The player was just spawned with mySkinID, which the copies need to spawn it alike.
    /// </summary>
    public void sendSpawnPlayer(string objectID, string name)
    {
        send(EV_SPAWNPLAYER, null, objectID, name, GameUI.mySkinID);
    }

    public void sendStageClear()
    {
        send(EV_STAGECLEAR, null);
    }

    public void sendGameOver()
    {
        send(EV_GAMEOVER, null);
    }

    /// <summary>
    /// The master restarts the map for everyone, itself included.
    /// </summary>
    public void sendRestartMap()
    {
        send(EV_RESTARTMAP, everyone);
    }

    /// <summary>
    /// This player's damage and deaths, for the scoreboard's row of its seat.
    /// </summary>
    public void sendScore()
    {
        send(EV_SCORE, null, getMyPlayerID(), Mathf.CeilToInt(GameUI.myDamage), GameUI.myDeath);
    }

    /// <summary>
    /// The master's screen, stage, map seed and checkpoint, so a newcomer can join its stage.
    /// </summary>
    public void sendGameStatus()
    {
        send(EV_GAMESTATUS, null, GameUI.state, GameUI.stageID, GameSave.instance.mapRndID, CameraBound.checkPointID);
    }

    static bool playing()
    {
        return GameUI.state == GameUI.ST_READY || GameUI.state == GameUI.ST_GAME;
    }

    void OnEvent(byte code, object content, int senderId)
    {
        object[] d = (object[])content;
        if (code == EV_ACTION)
        {
            // setState clears the velocity, so it goes first.
            GameObj o = find(d[0]);
            if (o)
            {
                o.setState((int)d[1]);
                o.transform.position = o.pos = (Vector3)d[2];
                o.vel = (Vector3)d[3];
                o.angle = (float)d[4];
                o.transform.eulerAngles = new Vector3(0, o.angle * 180f / Mathf.PI, 0);
                o.dirX = (float)d[5];
            }
        }
        else if (code == EV_GRAB)
        {
            GameObj grabber = find(d[0]);
            GameObj victim = find(d[1]);
            if (grabber)
            {
                grabber.transform.position = grabber.pos = (Vector3)d[3];
                grabber.grabbedID = (string)d[1];
                grabber.setState((int)d[2]);
                if ((int)d[2] == GameObj.S_GRAB && victim)
                {
                    victim.grabberID = grabber.objectID;
                    victim.setState(GameObj.S_GRABBED);
                }
            }
        }
        else if (code == EV_REMOVE)
        {
            MapManager.GetInstance().removeObject((string)d[0]);
        }
        else if (code == EV_ZONE)
        {
            CameraBound.bounds = new Bounds((Vector3)d[0], (Vector3)d[1]);
            MapManager.defaultSpawnPos = (Vector3)d[2];
        }
        else if (code == EV_TRANSITION)
        {
            CameraBound cb = CameraBound.camBoundMap == null ? null : CameraBound.camBoundMap[d[0]] as CameraBound;
            if (cb)
            {
                CameraBound.current = cb;
                CameraBound.currentBoundID = cb.boundID;
                CameraBound.bounds = cb.b;
                cb.setTransition((string)d[1]);
            }
        }
        else if (code == EV_SPAWNPLAYER)
        {
            MapManager.GetInstance().spawnPlayer((string)d[0], (string)d[1], (int)d[2]);
        }
        else if (code == EV_STAGECLEAR && playing())
        {
            GameUI.setState(GameUI.ST_STAGECLEAR);
        }
        else if (code == EV_GAMEOVER && playing())
        {
            GameUI.setState(GameUI.ST_GAMEOVER);
        }
        else if (code == EV_RESTARTMAP)
        {
            GameUI.setState(GameUI.ST_READY);
        }
        else if (code == EV_SCORE)
        {
            int seat = PhotonMenu.getInstance().getSeatID((string)d[0]);
            if (seat >= 0)
            {
                GameUI.playerDamage[seat] = (int)d[1];
                GameUI.playerDeath[seat] = (int)d[2];
            }
        }
        else if (code == EV_GAMESTATUS)
        {
            // Taken once a lobby visit, and only while the master is in a stage, which this
            // player then enters.
            int state = (int)d[0];
            if (!hasGameStatus && (state == GameUI.ST_READY || state == GameUI.ST_GAME || state == GameUI.ST_STAGECLEAR || state == GameUI.ST_GAMEOVER))
            {
                hasGameStatus = true;
                GameUI.stageID = (int)d[1];
                GameSave.instance.mapRndID = (int)d[2];
                CameraBound.checkPointID = (float)d[3];
                GameUI.setState(GameUI.ST_READY);
            }
        }
    }
}
