/*
 * Trigger volumes split a level into camera regions and run scripted sequences as the player moves
 * between them. While a human object stays inside a volume, OnTriggerStay can make it the current
 * region: it publishes the region's mesh bounds in static fields, picks a spawn point, may record
 * a checkpoint and may start the region's start transition through setTransition. While
 * myTransition is non-empty, FixedUpdate counts fixed steps in stateFrame and dispatches by name
 * to a scripted routine. These routines move linked scene objects, walk team players through timed
 * waypoints, clamp the camera to the bounds and, at a final frame, return control and send the
 * zone. The fields current, bounds, currentBoundID, checkPointID, currentTransition and
 * camBoundMap are static and shared by every instance, and camBoundMap must exist before any
 * instance's Start runs.
 */
using UnityEngine;
using System;
using System.Collections;

public class CameraBound : MonoBehaviour
{
    /// <summary>
    /// Current region; Start fills it with the first instance to start if it is still empty, and
    /// OnTriggerStay replaces it when a human activates another bound.
    /// </summary>
    public  static CameraBound current = null;
    /// <summary>
    /// Copy of the current region's renderer bounds, refreshed in OnTriggerStay whenever a bound
    /// becomes current.
    /// </summary>
    public  static Bounds bounds;

    /// <summary>
    /// This instance's own renderer bounds, captured in Start; the scripted routines clamp the
    /// camera against it and sendZone receives it.
    /// </summary>
    public  Bounds b;

    /// <summary>
    /// Transition started when a human first activates this bound, as long as no other transition
    /// name is running.
    /// </summary>
    public string startTransition;
    public string endTransition;
    /// <summary>
    /// Name of the script this instance is running; empty means idle, and FixedUpdate then does
    /// nothing.
    /// </summary>
    public string myTransition = string.Empty;
    public string bgm;
    public string bossBgm = "bossbgm0";

    /// <summary>
    /// Scene objects the scripts address by fixed slot, and each routine needs its own slots
    /// filled: doForest reads up to index 11, doTrain up to 7, doHighway 0 to 2.
    /// </summary>
    public GameObject[] objLink = null;

    /// <summary>
    /// Speed factor for the highway scroller; it is reset to 1 on the first step of a transition
    /// ending in "way" and shrinks by 4% per step in the map 30 case.
    /// </summary>
    public float scrollRatio = 1;
    public float camOffsetY = 15;
    public float camOffsetZ = -30;
    public float fieldOfView = 15;

    /// <summary>
    /// boundID of the bound activated last; OnTriggerStay ignores bounds with a smaller boundID, so
    /// activation only moves forward by ID.
    /// </summary>
    public static float currentBoundID = 0;
    /// <summary>
    /// boundID of the last activated checkpoint; bounds with a higher ID are held back during the
    /// ready state and the first 60 frames of a state.
    /// </summary>
    public static float checkPointID = 0;

    public float boundID = 0;
    public bool  isCheckPoint = true;

    /// <summary>
    /// Optional mesh whose bounds getRndPos samples for spawn points.
    /// </summary>
    public GameObject spawnBound;

    /// <summary>
    /// Bounds by GameObject name; Start adds each instance, so the table has to be created before
    /// any Start runs.
    /// </summary>
    public static Hashtable camBoundMap = null;

    // 初期化
    void Start()
    {
        // Hashtable.Add throws on a duplicate key, so every bound object needs a distinct name.
        camBoundMap.Add(name, this);

        // A MeshRenderer is required on this object; its world-space box is used as the camera
        // region.
        b = this.GetComponent<MeshRenderer>().bounds;

        if (!current)
        {
            current = this;
        }
    }

    /// <summary>
    /// Without a spawn volume, returns the current default spawn unchanged; otherwise adds
    /// Common.Rnd of each extent to the volume's minimum corner, e.g. min (0,0,0) and max (4,2,6)
    /// give sz (4,2,6), with one Rnd call per axis.
    /// </summary>
    public Vector3 getRndPos()
    {
        if (!spawnBound)
        {
            return MapManager.defaultSpawnPos;
        }

        Bounds spawnB = spawnBound.GetComponent<MeshRenderer>().bounds;
        Vector3 sz = spawnB.max - spawnB.min;
        Vector3 pos = spawnB.min;

        pos.x += Common.Rnd(sz.x);
        pos.y += Common.Rnd(sz.y);
        pos.z += Common.Rnd(sz.z);
        return pos;
    }

    /// <summary>
    /// Fixed steps since the transition started; setTransition zeroes it for a non-empty name and
    /// FixedUpdate increments it before dispatching, so a routine first sees 1, which is why setup
    /// blocks test stateFrame == 1.
    /// </summary>
    int stateFrame = 0;
    /// <summary>
    /// Set on the first human activation and never cleared, so the activation block in
    /// OnTriggerStay runs at most once per instance.
    /// </summary>
    bool isActive = false;

    /// <summary>
    /// Scrolls slot 0 left by scrollRatio*0.4 per step (0.4 at ratio 1) and snaps it back to x=0
    /// once it is 300 units left of the camera, while slots 1 and 2 drift in opposite directions
    /// and wrap.
    /// </summary>
    void doHighway()
    {
        GameObj obj = objLink[0].gameObject.GetComponent<GameObj>();
        if (stateFrame == 1 && myTransition.EndsWith("way"))
        {
            scrollRatio = 1;
        }

        // On map 30, once the camera target passes x=10, the scroll slows by 4% each step and
        // slots 1 and 2 get an extra 0.3 push right.
        if (GameUI.mapID == 30 && MapManager.targetCamPos.x > 10)
        {
            scrollRatio *= 0.96f;
            objLink[1].gameObject.GetComponent<GameObj>().pos.x += 0.3f;
            objLink[2].gameObject.GetComponent<GameObj>().pos.x += 0.3f;
        }
        obj.pos.x -= scrollRatio * 0.4f;

        Vector3 pos = MyCamera.getInstance().transform.position;
        if (obj.pos.x < pos.x - 300)
        {
            obj.pos.x = 0;
        }
        obj.transform.position = obj.pos;

        // Slot 1 drifts right 0.04 per step and jumps from past 40 back to -20, a 60-unit loop of
        // about 1500 steps.
        obj = objLink[1].gameObject.GetComponent<GameObj>();
        obj.pos.x += 0.04f;
        if (obj.pos.x > 40)
        {
            obj.pos.x = -20;
        }
        obj.transform.position = obj.pos;

        // Slot 2 drifts left 0.03 per step and jumps from below -20 to 40.
        obj = objLink[2].gameObject.GetComponent<GameObj>();
        obj.pos.x -= 0.03f;
        if (obj.pos.x < -20)
        {
            obj.pos.x = 40;
        }
        obj.transform.position = obj.pos;
    }

    /// <summary>
    /// Base cutscene keyed to startFrame 100: players freeze at 100, walk onto the platform from
    /// 220, ride it while it rises from 321 to 504 (184 steps of 0.05, 9.2 units), walk off from
    /// 520 and regain control at 600.
    /// </summary>
    void doBase()
    {
        if (stateFrame == 1)
        {
            MapManager.rootRoom.transform.Find("bootclubcampaign/office").gameObject.SetActive(true);
        }

        GameObj obj = objLink[0].gameObject.GetComponent<GameObj>();
        int startFrame = 100;

        if (stateFrame > startFrame + 220 && stateFrame < startFrame + 405)
        {
            obj.pos.y += 0.05f;
            obj.transform.position = obj.pos;
        }

        // Counts qualifying players so each gets a distinct formation offset.
        int i = 0;

        foreach (DictionaryEntry myDE in MapManager.objectMap)
        {
            GameObj human = (GameObj)(myDE.Value);

            Player player = null;
            if (human)
            {
                player = human.GetComponent<Player>();
            }

            // Re-reads the platform position from its transform so that targets follow where the
            // platform actually is.
            obj.pos = obj.transform.position;

            // Only team IDs 1 to 19 with isChar set take part in the cutscene.
            if (player != null && player.teamID > 0 && player.teamID < 20 && player.isChar)
            {
                i++;
                // Formation offset by order: i=1 gives (0,0,0.7), i=2 gives (1,0,0), i=3 gives
                // (2,0,0.7), i=4 gives (-1,0,1).
                Vector3 vec = new Vector3(i % 4 - 1, 0, i / 4 + i % 2 * .7f);

                if (stateFrame == startFrame)
                {
                    player.vel = Vector3.zero;
                    player.grav = Vector3.zero;
                    player.steer = Vector3.zero;

                    player.setState(Player.S_WAIT);
                }

                if (stateFrame > startFrame)
                {
                    // Pushes the freeze frame two frames ahead on every step, so it stays
                    // refreshed only while this routine keeps running.
                    GameUI.freezePlayerFrame = Common.FrameCount() + 2;
                }

                if (stateFrame > startFrame + 120 && stateFrame < startFrame + 340)
                {
                    player.doAnim(player.walkAnim, 0.8f);
                }

                if (stateFrame > startFrame + 420 && stateFrame < startFrame + 500)
                {
                    player.doAnim(player.walkAnim, 0.8f);
                }

                // At 220 input is disabled and the player is aimed at the platform top plus its
                // offset, with a velocity of the gap over 100 steps, so it arrives at 320, just as
                // the ride begins.
                if (stateFrame == startFrame + 120)
                {
                    player.control.enabled = false;
                    player.targetPos = obj.pos + Vector3.up * 0.2f;
                    player.pos.y = player.targetPos.y;
                    player.targetPos += vec;
                    player.transVel = (player.targetPos - player.pos) / 100.0f;
                }

                if (stateFrame == startFrame + 220)
                {
                    GameUI.showDialogNoBtn("smith", I2.Loc.ScriptLocalization.Get("We have a visitor."));
                }

                // During the ride the walk animation runs at speed 0, horizontal motion stops and
                // height is pinned to the platform.
                if (stateFrame > startFrame + 220 && stateFrame < startFrame + 420)
                {
                    player.doAnim(player.walkAnim, 0);
                    player.transVel = Vector3.zero;
                    player.pos.y = obj.pos.y;
                }

                // At 520 the target is the platform plus (9, 0.2, -3) and the offset, reached in
                // 80 steps, at 600.
                if (stateFrame == startFrame + 420)
                {
                    player.targetPos = obj.pos
                        + Vector3.right * 9
                        + Vector3.forward * (-3)
                        + Vector3.up * 0.2f;

                    player.pos.y = player.targetPos.y;
                    player.targetPos += vec;
                    player.transVel = (player.targetPos - player.pos) / 80.0f;
                }

                // End frame: control, default state and walk speed 1 return, then
                // setTransition(empty) stops this routine and shows the UI again.
                if (stateFrame == startFrame + 500)
                {
                    player.control.enabled = true;
                    player.transVel = Vector3.zero;
                    player.isPlatformer = false;
                    setTransition(string.Empty);

                    GameObject.Destroy(GameUI.objOverlay);
                    GameUI.bossList = new ArrayList();

                    GameUI.setState(GameUI.ST_GAME);
                    GameUI.playMusicFrame = Common.FrameCount() + 30;

                    player.setState(player.defaultState);
                    player.grav = Vector3.zero;
                    player.vel = Vector3.zero;
                    player.doAnim(player.walkAnim, 1);
                }

                MyCamera.getInstance().transform.position = player.pos + MapManager.camOffset;

                MyCamera.getInstance().transform.position = MyCamera.pos;

                // Facing comes from Atan2(x, z) of the step velocity, converted to degrees for the
                // Y rotation; a zero velocity gives 0, facing +z.
                player.angle = Mathf.Atan2(player.transVel.x, player.transVel.z);
                player.transform.eulerAngles = new Vector3(0, player.angle * 180.0f / 3.14159f, 0);
                // Moves the player by one step of its scripted velocity and writes it to the
                // transform.
                player.pos += player.transVel;
                player.transform.position = player.pos;
            }
        }

        // Runs once after the player loop: sends the zone of whichever bound is current, which
        // need not be this one, and starts that bound's start transition if it has one.
        if (stateFrame == startFrame + 500)
        {
            CameraBound bnd = CameraBound.current;
            Common.GetInstance().sendZone(bnd.b, MapManager.defaultSpawnPos);

            if (CameraBound.current.startTransition != null)
            {
                CameraBound.current.setTransition(CameraBound.current.startTransition);
            }
        }
    }

    /// <summary>
    /// At frame 1 raises AI damage to 1.7 times the base value, hides three map sections and clears
    /// the global name; each step clamps the camera, and at frame 60 the routine ends itself.
    /// </summary>
    void doBaseStart()
    {
        if (stateFrame == 1)
        {
            GameUI.aiDamageRatio = GameUI.aiBaseDamageRatio * 1.7f;

            MapManager.rootRoom.transform.Find("bootclubcampaign/bootclubstreet").gameObject.SetActive(false);
            MapManager.rootRoom.transform.Find("bootclubcampaign/bootclubsubwaytrain").gameObject.SetActive(false);
            MapManager.rootRoom.transform.Find("bootclubcampaign/bootclubcliff").gameObject.SetActive(false);

            // Only the static name is cleared; myTransition stays set, so this routine keeps
            // running, while OnTriggerStay now sees no running transition and can start another
            // bound's.
            CameraBound.currentTransition = string.Empty;
        }

        // Each axis is held between b.min + camMin and b.max + camMax; for example, with b.min.x 0
        // and camMin.x 5, a camera x of 3 becomes 5.
        if (MyCamera.pos.x < b.min.x + MapManager.camMin.x)
        {
            MyCamera.pos.x = b.min.x + MapManager.camMin.x;
        }

        if (MyCamera.pos.x > b.max.x + MapManager.camMax.x)
        {
            MyCamera.pos.x = b.max.x + MapManager.camMax.x;
        }

        if (MyCamera.pos.z < b.min.z + MapManager.camMin.z)
        {
            MyCamera.pos.z = b.min.z + MapManager.camMin.z;
        }

        if (MyCamera.pos.z > b.max.z + MapManager.camMax.z)
        {
            MyCamera.pos.z = b.max.z + MapManager.camMax.z;
        }

        if (MyCamera.pos.y > b.max.y + MapManager.camMax.y)
        {
            MyCamera.pos.y = b.max.y + MapManager.camMax.y;
        }

        if (MyCamera.pos.y < b.min.y + MapManager.camMin.y)
        {
            MyCamera.pos.y = b.min.y + MapManager.camMin.y;
        }

        // Writes the clamped position both to the camera transform and to the map's camera target.
        MyCamera.getInstance().transform.position = MapManager.targetCamPos = MyCamera.pos;

        if (stateFrame == 60)
        {
            setTransition(string.Empty);
        }
    }

    /// <summary>
    /// Only clamps the camera to this bound every step; it has no end frame and runs until
    /// setTransition is called from elsewhere.
    /// </summary>
    void doBaseEnd()
    {
        if (MyCamera.pos.x < b.min.x + MapManager.camMin.x)
        {
            MyCamera.pos.x = b.min.x + MapManager.camMin.x;
        }

        if (MyCamera.pos.x > b.max.x + MapManager.camMax.x)
        {
            MyCamera.pos.x = b.max.x + MapManager.camMax.x;
        }

        if (MyCamera.pos.z < b.min.z + MapManager.camMin.z)
        {
            MyCamera.pos.z = b.min.z + MapManager.camMin.z;
        }

        if (MyCamera.pos.z > b.max.z + MapManager.camMax.z)
        {
            MyCamera.pos.z = b.max.z + MapManager.camMax.z;
        }

        if (MyCamera.pos.y > b.max.y + MapManager.camMax.y)
        {
            MyCamera.pos.y = b.max.y + MapManager.camMax.y;
        }

        if (MyCamera.pos.y < b.min.y + MapManager.camMin.y)
        {
            MyCamera.pos.y = b.min.y + MapManager.camMin.y;
        }

        MyCamera.getInstance().transform.position = MyCamera.pos;
    }

    /// <summary>
    /// Forest cutscene keyed to startFrame 100: slot 0 eases toward x=-4.4 with slot 6 kept 80
    /// units ahead, slots 7 to 10 sway, and players walk three timed legs before control returns at
    /// 460.
    /// </summary>
    void doForest()
    {
        GameObj obj = objLink[0].gameObject.GetComponent<GameObj>();
        GameObj convoy = objLink[6].gameObject.GetComponent<GameObj>();

        if (stateFrame == 1 && stateFrame == 1)
        {
            MapManager.rootRoom.transform.Find("bootclubcampaign/bootclubcliff").gameObject.SetActive(true);
        }

        int startFrame = 100;

        // Velocity is 4% of the gap to x=-4.4, capped at -1 leftward only; at x=20 that is -0.976,
        // while at x=60 it would be -2.576 and is capped to -1.
        obj.vel.x = (-4.4f - obj.transform.position.x) * 0.04f;
        if (obj.vel.x < -1)
        {
            obj.vel.x = -1;
        }
        obj.pos += obj.vel;

        Vector3 pos = MyCamera.getInstance().transform.position;
        // Before frame 100, if slot 0 falls 45 units behind the camera it jumps to 15 behind, so
        // it stays near the view.
        if (stateFrame < startFrame && obj.pos.x < pos.x - 45)
        {
            obj.pos.x = pos.x - 15;
        }
        obj.transform.position = obj.pos;
        // Slot 6 is kept 80 units to the right of slot 0.
        convoy.pos.x = obj.pos.x + 80;
        convoy.transform.position = convoy.pos;

        // From frame 221 to 379, slots 7 to 10 slide toward their spawn x plus 1.6 (even slots) or
        // minus 1.6 (odd slots).
        if (stateFrame > startFrame + 120 && stateFrame < startFrame + 280)
        {
            for (int j = 7; j < 11; j++)
            {
                GameObj spore = objLink[j].gameObject.GetComponent<GameObj>();

                if (spore)
                {
                    spore.targetPos.x = spore.spawnPos.x - 1.6f;
                    if (j % 2 == 0)
                    {
                        spore.targetPos.x = spore.spawnPos.x + 1.6f;
                    }

                    // Moves only while more than 0.03 from the target, so the object stops within
                    // one step of it without overshooting.
                    if (spore.pos.x + 0.03f < spore.targetPos.x)
                    {
                        spore.pos.x += 0.03f;
                    }

                    if (spore.pos.x - 0.03f > spore.targetPos.x)
                    {
                        spore.pos.x -= 0.03f;
                    }

                    spore.transform.position = spore.pos;
                }
            }
        }

        int i = 0;

        foreach (DictionaryEntry myDE in MapManager.objectMap)
        {
            GameObj human = (GameObj)(myDE.Value);

            Player player = null;
            if (human)
            {
                player = human.GetComponent<Player>();
            }

            if (player != null && player.teamID > 0 && player.teamID < 20 && player.isChar)
            {
                i++;
                // Offset as in doBase but without the -1 on x: i=1 gives (1,0,0.7).
                Vector3 vec = new Vector3(i % 4, 0, i / 4 + i % 2 * .7f);

                if (stateFrame == startFrame)
                {
                    player.vel = Vector3.zero;
                    player.grav = Vector3.zero;
                    player.steer = Vector3.zero;

                    player.setState(Player.S_WAIT);
                }

                if (stateFrame > startFrame)
                {
                    GameUI.freezePlayerFrame = Common.FrameCount() + 2;
                }

                if (stateFrame > startFrame + 120 && stateFrame < startFrame + 340)
                {
                    player.doAnim(player.walkAnim, 0.8f);
                }

                // At 220 a dialog opens whose speaker is myItem.name from its fifth character, so
                // that name needs at least four characters; the first leg starts at the same time.
                if (stateFrame == startFrame + 120)
                {
                    GameUI.showDialogNoBtn(GameUI.myItem.name.Substring(4), 
                        I2.Loc.ScriptLocalization.Get("So here we are, time to pay Mr Dick a visit."));

                    player.control.enabled = false;
                    // First leg: slot 9 plus (1,-2,-2) and the offset, reached in 100 steps, at
                    // 320.
                    player.targetPos = objLink[9].transform.position + Vector3.right * 1 + Vector3.back * 2 + Vector3.up * -2;
                    player.pos.y = player.targetPos.y;
                    player.targetPos += vec;
                    player.transVel = (player.targetPos - player.pos) / 100.0f;
                }

                // Second leg at 320 takes 60 steps and arrives at 380, the frame the third leg
                // starts.
                if (stateFrame == startFrame + 220)
                {
                    player.targetPos = objLink[9].transform.position + Vector3.right * 3 + Vector3.forward * 7 + Vector3.up * -2;
                    player.targetPos += vec;
                    player.transVel = (player.targetPos - player.pos) / 60.0f;
                }

                // At 370 slot 10 is switched off and slot 11 on.
                if (stateFrame == startFrame + 270)
                {
                    objLink[11].SetActive(true);
                    objLink[10].SetActive(false);
                }

                // Third leg at 380 takes 80 steps and arrives at 460, the end frame.
                if (stateFrame == startFrame + 280)
                {
                    player.targetPos = objLink[9].transform.position + Vector3.right * 5 + Vector3.forward * 8 + Vector3.up * -2;
                    player.targetPos += vec;
                    player.transVel = (player.targetPos - player.pos) / 80.0f;
                }

                // End frame: besides returning control, gives a downward gravity of 0.05 and
                // velocity of 0.1, so the player falls under normal movement.
                if (stateFrame == startFrame + 360)
                {
                    player.control.enabled = true;
                    player.transVel = Vector3.zero;
                    setTransition(string.Empty);

                    GameObject.Destroy(GameUI.objOverlay);
                    GameUI.bossList = new ArrayList();

                    GameUI.setState(GameUI.ST_GAME);
                    GameUI.playMusicFrame = Common.FrameCount() + 30;

                    player.setState(player.defaultState);
                    player.grav.y = -0.05f;
                    player.vel.y = -0.1f;
                    player.doAnim(player.walkAnim, 1);
                }

                MyCamera.getInstance().transform.position = player.pos + MapManager.camOffset;

                // Camera z and y are clamped only before 320; x is never clamped here, and
                // afterwards the camera follows freely.
                if (stateFrame < startFrame + 220)
                {
                    if (MyCamera.pos.z < b.min.z + MapManager.camMin.z)
                    {
                        MyCamera.pos.z = b.min.z + MapManager.camMin.z;
                    }

                    if (MyCamera.pos.z > b.max.z + MapManager.camMax.z)
                    {
                        MyCamera.pos.z = b.max.z + MapManager.camMax.z;
                    }

                    if (MyCamera.pos.y > b.max.y + MapManager.camMax.y)
                    {
                        MyCamera.pos.y = b.max.y + MapManager.camMax.y;
                    }

                    if (MyCamera.pos.y < b.min.y + MapManager.camMin.y)
                    {
                        MyCamera.pos.y = b.min.y + MapManager.camMin.y;
                    }
                }

                MyCamera.getInstance().transform.position = MapManager.targetCamPos = MyCamera.pos;

                player.angle = Mathf.Atan2(player.transVel.x, player.transVel.z);
                player.transform.eulerAngles = new Vector3(0, player.angle * 180.0f / 3.14159f, 0);
                player.pos += player.transVel;
                player.transform.position = player.pos;
            }
        }

        // Once, at the end frame, sends the current bound's zone and starts its start transition
        // if it has one.
        if (stateFrame == startFrame + 360)
        {
            CameraBound bnd = CameraBound.current;
            Common.GetInstance().sendZone(bnd.b, MapManager.defaultSpawnPos);

            if (CameraBound.current.startTransition != null)
            {
                CameraBound.current.setTransition(CameraBound.current.startTransition);
            }
        }
    }

    /// <summary>
    /// Runs only for the current bound: at frame 1 hides map sections, attaches a GameObj to slot 0
    /// starting at its own position and switches off slots 1 to 5; each step then moves that object
    /// and steps the camera toward its clamped target.
    /// </summary>
    void doTrainMove()
    {
        if (stateFrame == 1)
        {
            MapManager.rootRoom.transform.Find("bootclubcampaign/bootclubstreet").gameObject.SetActive(false);
            MapManager.rootRoom.transform.Find("bootclubcampaign/bootclubcliff").gameObject.SetActive(false);
            MapManager.rootRoom.transform.Find("bootclubcampaign/office").gameObject.SetActive(false);

            CameraBound.currentTransition = string.Empty;

            // The component added here is what later steps read back, with spawnPos and pos both
            // set from the object's current transform.
            objLink[0].AddComponent<GameObj>();

            GameObj obj = objLink[0].GetComponent<GameObj>();
            Vector3 spawn = objLink[0].GetComponent<GameObj>().spawnPos = objLink[0].transform.position;
            obj.pos = spawn;

            for (int j = 1; j < 6; j++)
            {
                if (objLink[j])
                {
                    objLink[j].SetActive(false);
                }
            }
        }

		GameObj convoy = objLink[0].gameObject.GetComponent<GameObj>();

        // For frames 1 to 299 velocity changes by -0.003 per step, about -0.9 in total; afterwards
        // the reached speed is kept.
        if (stateFrame < 300)
        {
            convoy.vel.x -= 0.003f;
        }

        convoy.pos += convoy.vel;

        Vector3 pos = MyCamera.getInstance().transform.position;
        if (convoy.pos.x < pos.x - 45)
        {
            convoy.pos.x = pos.x - 15;
        }
        convoy.transform.position = convoy.pos;

        // The target starts at the camera's own position and is then clamped, so the camera moves
        // only when it lies outside the current bound.
        MapManager.targetCamPos = MyCamera.getInstance().transform.position;

        var cBnd = CameraBound.current.b;

        if (MapManager.targetCamPos.x < cBnd.min.x + MapManager.camMin.x)
        {
            MapManager.targetCamPos.x = cBnd.min.x + MapManager.camMin.x;
        }

        if (MapManager.targetCamPos.x > cBnd.max.x + MapManager.camMax.x)
        {
            MapManager.targetCamPos.x = cBnd.max.x + MapManager.camMax.x;
        }

        if (MapManager.targetCamPos.z < cBnd.min.z + MapManager.camMin.z)
        {
            MapManager.targetCamPos.z = cBnd.min.z + MapManager.camMin.z;
        }

        if (MapManager.targetCamPos.z > cBnd.max.z + MapManager.camMax.z)
        {
            MapManager.targetCamPos.z = cBnd.max.z + MapManager.camMax.z;
        }

        if (MapManager.targetCamPos.y > cBnd.max.y + MapManager.camMax.y)
        {
            MapManager.targetCamPos.y = cBnd.max.y + MapManager.camMax.y;
        }

        if (MapManager.targetCamPos.y < cBnd.min.y + MapManager.camMin.y)
        {
            MapManager.targetCamPos.y = cBnd.min.y + MapManager.camMin.y;
        }

        MyCamera.pos = MyCamera.getInstance().transform.position;
        // Each axis of the move is limited to ±maxScrollSpeed; for example, with a limit of 0.5
        // and a gap of 2 on x, the camera moves 0.5 this step.
        Vector3 vec = MapManager.targetCamPos - MyCamera.pos;

        if (vec.x > MapManager.maxScrollSpeed)
        {
            vec.x = MapManager.maxScrollSpeed;
        }

        if (vec.y > MapManager.maxScrollSpeed)
        {
            vec.y = MapManager.maxScrollSpeed;
        }

        if (vec.z > MapManager.maxScrollSpeed)
        {
            vec.z = MapManager.maxScrollSpeed;
        }

        if (vec.x < -MapManager.maxScrollSpeed)
        {
            vec.x = -MapManager.maxScrollSpeed;
        }

        if (vec.y < -MapManager.maxScrollSpeed)
        {
            vec.y = -MapManager.maxScrollSpeed;
        }

        if (vec.z < -MapManager.maxScrollSpeed)
        {
            vec.z = -MapManager.maxScrollSpeed;
        }

        MyCamera.pos += vec;

        MyCamera.getInstance().transform.position = MyCamera.pos;
    }

    /// <summary>
    /// Train cutscene keyed to startFrame 200: slots 0 to 3 sway, players walk three overlapping
    /// legs relative to slot 0, and control returns at 420.
    /// </summary>
    void doTrain()
    {
        int startFrame = 200;

        // Same sway as doForest over frames 201 to 299, but with the parity reversed: odd slots go
        // to +1.6.
        if (stateFrame > startFrame && stateFrame < startFrame + 100)
        {
            for (int j = 0; j < 4; j++)
            {
                GameObj spore = objLink[j].gameObject.GetComponent<GameObj>();

                if (spore)
                {
                    spore.targetPos.x = spore.spawnPos.x - 1.6f;
                    if (j % 2 == 1)
                    {
                        spore.targetPos.x = spore.spawnPos.x + 1.6f;
                    }

                    if (spore.pos.x + 0.03f < spore.targetPos.x)
                    {
                        spore.pos.x += 0.03f;
                    }

                    if (spore.pos.x - 0.03f > spore.targetPos.x)
                    {
                        spore.pos.x -= 0.03f;
                    }

                    spore.transform.position = spore.pos;
                }
            }
        }

        int i = 0;

        foreach (DictionaryEntry myDE in MapManager.objectMap)
        {
            GameObj human = (GameObj)(myDE.Value);

            Player player = null;
            if (human)
            {
                player = human.GetComponent<Player>();
            }

            if (player != null && player.teamID > 0 && player.teamID < 20 && player.isChar)
            {
                i++;
                Vector3 vec = new Vector3(i % 4, 0, i / 4 + i % 2 * .7f);

                if (stateFrame == startFrame)
                {
                    player.vel = Vector3.zero;
                    player.grav = Vector3.zero;
                    player.steer = Vector3.zero;

                    player.setState(Player.S_WAIT);
                }

                if (stateFrame > startFrame)
                {
                    GameUI.freezePlayerFrame = Common.FrameCount() + 2;
                }

                if (stateFrame > startFrame + 60 && stateFrame < startFrame + 190)
                {
                    player.doAnim(player.walkAnim, 0.8f);
                }

                // At 260 a dialog opens and the first leg starts, aimed 80 steps out; the leg
                // starting at 320 takes over after 60 steps, so this target is never fully
                // reached.
                if (stateFrame == startFrame + 60)
                {
                    GameUI.showDialogNoBtn(GameUI.myItem.name.Substring(4),
                        I2.Loc.ScriptLocalization.Get("Hope you girls don’t mind me sharing your ride."));

                    player.control.enabled = false;
                    player.targetPos = objLink[0].transform.position + Vector3.right * 2 + Vector3.back * 4 + Vector3.up * -2;
                    player.targetPos += vec;
                    player.transVel = (player.targetPos - player.pos) / 80.0f;
                }

                // The second leg would take 50 steps, to 370, but the leg starting at 360 replaces
                // it first.
                if (stateFrame == startFrame + 120)
                {
                    player.targetPos = objLink[0].transform.position + Vector3.right * 2 + Vector3.forward * 1.5f + Vector3.up * -2;
                    player.targetPos += vec;
                    player.transVel = (player.targetPos - player.pos) / 50.0f;
                }

                // At 325 slots 4 to 7 are switched off without checks, so all four must be set.
                if (stateFrame == startFrame + 125)
                {
                    for (int j = 4; j < 8; j++)
                    {
                        objLink[j].SetActive(false);
                    }
                }

                // Last leg: 60 steps from 360, arriving at 420, the end frame.
                if (stateFrame == startFrame + 160)
                {
                    player.targetPos = objLink[0].transform.position + Vector3.right * 4 + Vector3.forward * 2.5f + Vector3.up * -2;
                    player.targetPos += vec;
                    player.transVel = (player.targetPos - player.pos) / 60.0f;
                }

                if (stateFrame == startFrame + 220)
                {
                    player.control.enabled = true;
                    player.transVel = Vector3.zero;
                    setTransition(string.Empty);

                    GameObject.Destroy(GameUI.objOverlay);
                    GameUI.bossList = new ArrayList();

                    GameUI.setState(GameUI.ST_GAME);
                    GameUI.playMusicFrame = Common.FrameCount() + 30;

                    player.setState(player.defaultState);
                    player.doAnim(player.walkAnim, 1);
                }

                // After following the player, MyCamera.pos is held above min x and below max y,
                // and above min z until frame 330, then written to the camera.
                MyCamera.getInstance().transform.position = player.pos + MapManager.camOffset;

                if (MyCamera.pos.x < b.min.x + MapManager.camMin.x)
                {
                    MyCamera.pos.x = b.min.x + MapManager.camMin.x;
                }

                if (MyCamera.pos.y > b.max.y + MapManager.camMax.y)
                {
                    MyCamera.pos.y = b.max.y + MapManager.camMax.y;
                }

                if (stateFrame < startFrame + 130)
                {
                    if (MyCamera.pos.z < b.min.z + MapManager.camMin.z)
                    {
                        MyCamera.pos.z = b.min.z + MapManager.camMin.z;
                    }
                }

                MyCamera.getInstance().transform.position = MyCamera.pos;

                player.angle = Mathf.Atan2(player.transVel.x, player.transVel.z);
                player.transform.eulerAngles = new Vector3(0, player.angle * 180.0f / 3.14159f, 0);
                player.pos += player.transVel;
                player.transform.position = player.pos;
            }
        }

        // Once, at the end frame, sends the current bound's zone and starts its start transition
        // if one is set.
        if (stateFrame == startFrame + 220)
        {
            CameraBound bnd = CameraBound.current;
            Common.GetInstance().sendZone(bnd.b, MapManager.defaultSpawnPos);


            if (CameraBound.current.startTransition != null)
            {
                CameraBound.current.setTransition(CameraBound.current.startTransition);
            }
        }
    }

    /// <summary>
    /// On the first step hides the other three map sections and clears the global name; the
    /// instance name stays set, so later steps call this again with no effect.
    /// </summary>
    void doStreet()
    {
        if (stateFrame == 1)
        {
            MapManager.rootRoom.transform.Find("bootclubcampaign/bootclubsubwaytrain").gameObject.SetActive(false);
            MapManager.rootRoom.transform.Find("bootclubcampaign/bootclubcliff").gameObject.SetActive(false);
            MapManager.rootRoom.transform.Find("bootclubcampaign/office").gameObject.SetActive(false);

            CameraBound.currentTransition = string.Empty;
        }
    }

    /// <summary>
    /// Same pattern as doStreet, leaving the subway section visible.
    /// </summary>
    void doSubway()
    {
        if (stateFrame == 1)
        {
            MapManager.rootRoom.transform.Find("bootclubcampaign/bootclubstreet").gameObject.SetActive(false);
            MapManager.rootRoom.transform.Find("bootclubcampaign/bootclubcliff").gameObject.SetActive(false);
            MapManager.rootRoom.transform.Find("bootclubcampaign/office").gameObject.SetActive(false);
            CameraBound.currentTransition = string.Empty;
        }
    }

    /// <summary>
    /// Same pattern as doStreet, leaving the cliff section visible.
    /// </summary>
    void doCliffStart()
    {
        if (stateFrame == 1)
        {
            MapManager.rootRoom.transform.Find("bootclubcampaign/bootclubstreet").gameObject.SetActive(false);
            MapManager.rootRoom.transform.Find("bootclubcampaign/bootclubsubwaytrain").gameObject.SetActive(false);
            MapManager.rootRoom.transform.Find("bootclubcampaign/office").gameObject.SetActive(false);

            CameraBound.currentTransition = string.Empty;
        }
    }

    /// <summary>
    /// Station cutscene keyed to startFrame 200: the subway section is shown at frame 1, players
    /// freeze at 200 and walk four legs built from this bound's box, then control returns at 660.
    /// </summary>
    void doStation()
    {
        int startFrame = 200;
        int i = 0;

        if (stateFrame == 1)
        {
            MapManager.rootRoom.transform.Find("bootclubcampaign/bootclubsubwaytrain").gameObject.SetActive(true);
        }

        foreach (DictionaryEntry myDE in MapManager.objectMap)
        {
            GameObj human = (GameObj)(myDE.Value);

            Player player = null;
            if (human)
            {
                player = human.GetComponent<Player>();
            }

            if (player != null && player.teamID > 0 && player.teamID < 20 && player.isChar)
            {
                i++;
                Vector3 vec = new Vector3(i % 4, 0, i / 4 + i % 2 * .7f);

                if (stateFrame == startFrame)
                {
                    player.vel = Vector3.zero;
                    player.grav = Vector3.zero;
                    player.steer = Vector3.zero;

                    player.setState(Player.S_WAIT);
                }

                if (stateFrame > startFrame)
                {
                    GameUI.freezePlayerFrame = Common.FrameCount() + 2;
                }

                if (stateFrame == startFrame + 100)
                {
                    GameUI.showDialogNoBtn(GameUI.myItem.name.Substring(4),
                        I2.Loc.ScriptLocalization.Get("OK you subway rats, I’m coming to clean house."));

                    player.control.enabled = false;
                    // Target x and z come from this bound's box, and y is set to the floor b.min.y
                    // with the player snapped to it; the leg takes 120 steps and arrives at 420.
                    player.targetPos.x = b.max.x - 7;
                    player.pos.y = player.targetPos.y = b.min.y;
                    player.targetPos.z = b.center.z;
                    player.targetPos += vec;
                    player.transVel = (player.targetPos - player.pos) / 120.0f;
                }

                // At 420 the target shifts past the right edge; y keeps the previous target's
                // value, and the leg arrives at 500.
                if (stateFrame == startFrame + 220)
                {
                    player.targetPos.x = b.max.x + 1.2f;
                    player.targetPos.z = b.center.z + 2;
                    player.targetPos += vec;
                    player.pos.y = player.targetPos.y;
                    player.transVel = (player.targetPos - player.pos) / 80.0f;
                }

                // At 500 the target drops 4.5 below the floor, arriving at 580.
                if (stateFrame == startFrame + 300)
                {
                    player.targetPos.x = b.max.x + 6.2f;
                    player.targetPos.y = b.min.y - 4.5f;
                    player.targetPos.z = b.center.z;
                    player.targetPos += vec;
                    player.transVel = (player.targetPos - player.pos) / 80.0f;
                }

                // At 580 the last leg keeps y and arrives at 660, the end frame.
                if (stateFrame == startFrame + 380)
                {
                    player.targetPos.x = b.max.x + 12;
                    player.targetPos.z = b.center.z - 3;
                    player.targetPos += vec;
                    player.transVel = (player.targetPos - player.pos) / 80.0f;
                }

                if (stateFrame == startFrame + 460)
                {
                    player.control.enabled = true;
                    player.transVel = Vector3.zero;
                    setTransition(string.Empty);

                    GameObject.Destroy(GameUI.objOverlay);
                    GameUI.bossList = new ArrayList();

                    GameUI.setState(GameUI.ST_GAME);
                    GameUI.playMusicFrame = Common.FrameCount() + 30;

                    player.setState(player.defaultState);
                }

                // From frame 301 on, the walk animation plays at 0.6 speed.
                if (stateFrame > startFrame + 100)
                {
                    if (stateFrame <= startFrame + 460)
                    {
                        player.doAnim(player.walkAnim, 0.6f);
                    } else
                    {
                        player.doAnim(player.walkAnim, 2);
                    }
                }

                MyCamera.getInstance().transform.position = player.pos + MapManager.camOffset;

                if (MyCamera.pos.x < b.min.x + MapManager.camMin.x)
                {
                    MyCamera.pos.x = b.min.x + MapManager.camMin.x;
                }

                if (MyCamera.pos.y > b.max.y + MapManager.camMax.y)
                {
                    MyCamera.pos.y = b.max.y + MapManager.camMax.y;
                }

                // The full clamp applies only before 500, so the camera can follow the drop below
                // the floor; z is also held at least at b.min.z - 30 until 460.
                if (stateFrame < startFrame + 300)
                {
                    if (MyCamera.pos.x < b.min.x + MapManager.camMin.x)
                    {
                        MyCamera.pos.x = b.min.x + MapManager.camMin.x;
                    }

                    if (MyCamera.pos.x > b.max.x + MapManager.camMax.x)
                    {
                        MyCamera.pos.x = b.max.x + MapManager.camMax.x;
                    }

                    if (MyCamera.pos.z < b.min.z + MapManager.camMin.z)
                    {
                        MyCamera.pos.z = b.min.z + MapManager.camMin.z;
                    }

                    if (MyCamera.pos.z > b.max.z + MapManager.camMax.z)
                    {
                        MyCamera.pos.z = b.max.z + MapManager.camMax.z;
                    }

                    if (MyCamera.pos.y < b.min.y + MapManager.camMin.y)
                    {
                        MyCamera.pos.y = b.min.y + MapManager.camMin.y;
                    }
                }

                if (stateFrame < startFrame + 260)
                {
                    if (MyCamera.pos.z < b.min.z - 30)
                    {
                        MyCamera.pos.z = b.min.z - 30;
                    }
                }

                MyCamera.getInstance().transform.position = MyCamera.pos;

                player.angle = Mathf.Atan2(player.transVel.x, player.transVel.z);
                player.transform.eulerAngles = new Vector3(0, player.angle * 180.0f / 3.14159f, 0);
                player.pos += player.transVel;
                player.transform.position = player.pos;
            }
        }

        // At the end frame hides the street section and sends the current zone; unlike the other
        // cutscenes it starts no follow-up transition.
        if (stateFrame == startFrame + 460)
        {
            MapManager.rootRoom.transform.Find("bootclubcampaign/bootclubstreet").gameObject.SetActive(false);

            CameraBound bnd = CameraBound.current;
            Common.GetInstance().sendZone(bnd.b, MapManager.defaultSpawnPos);
        }
    }

    /// <summary>
    /// Stores the name both globally and on this instance; an empty name shows the UI, while a
    /// non-empty one zeroes stateFrame so the routine starts from its first frame, and hides the
    /// UI.
    /// </summary>
    public void setTransition(string name)
    {
        CameraBound.currentTransition = name;
        myTransition = name;

        if (name == string.Empty)
        {
            if (GameUI.objUI)
            {
                GameUI.objUI.SetActive(true);
            }
        }
        else {
            stateFrame = 0;

            if (GameUI.objUI)
            {
                GameUI.objUI.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Each fixed step while a transition is set: increments stateFrame, then runs the first
    /// routine whose name matches; "trainmove" runs only on the current bound, and "highway" is
    /// matched as a prefix.
    /// </summary>
    void FixedUpdate()
    {
        if (myTransition != string.Empty)
        {
            stateFrame++;

            if (myTransition == "street")
            {
                doStreet();
            }
            else if (myTransition == "station")
            {
                doStation();
            }
            else if (myTransition == "subway")
            {
                doSubway();
            }
            else if (myTransition == "train")
            {
                doTrain();
            }
            else if (CameraBound.current == this && myTransition == "trainmove")
            {
                doTrainMove();
            }
            else if (myTransition == "cliffStart")
            {
                doCliffStart();
            }
            else if (myTransition == "forest")
            {
                doForest();
            }
            else if (myTransition == "base")
            {
                doBase();
            }
            else if (myTransition == "basestart")
            {
                doBaseStart();
            }
            else if (myTransition == "baseend")
            {
                doBaseEnd();
            }
            else if (myTransition.StartsWith("highway"))
            {
                doHighway();
            }
        }
    }

    /// <summary>
    /// Passes this bound to Common's sendTransition.
    /// </summary>
    public void sendTransition()
    {
        Common.GetInstance().sendTransition(this);
    }

    /// <summary>
    /// Runs for each collider in the volume on every physics step; the checks below are ordered
    /// gates, so an early return skips assigning bounds to humans and activation.
    /// </summary>
    void OnTriggerStay(Collider col)
    {
        // Bounds behind the furthest activated one are ignored entirely.
        if (boundID < currentBoundID)
        {
            return;
        }

        GameObj obj = col.GetComponent<GameObj>();
        Wave wave = col.GetComponent<Wave>();

        if (wave)
        {
            wave.camBound = this;
        }

        // A non-human object gets a bound only if it has none yet; humans are reassigned further
        // down.
        if (obj && !obj.camBound)
        {
            obj.camBound = this;
        }

        // After the first activation, no new bound activates while enemies remain in the current
        // one, except in the ready state.
        if (MapManager.enemyCountInBound > 0 && currentBoundID > 0 && GameUI.state != GameUI.ST_READY)
        {
            return;
        }

        // A bound beyond the last checkpoint waits out the ready state and the first 60 frames of
        // the next state; for example, with checkPointID 2 and boundID 3, nothing happens during
        // ready.
        if (checkPointID > 0 && checkPointID < boundID)
        {
            if (GameUI.state == GameUI.ST_READY || GameUI.stateFrame < 60)
            {
                return;
            }
        }

        if (obj && obj.isHuman)
        {
            obj.camBound = this;
        }

        // Activation happens once: this bound becomes current, currentBoundID advances to its ID,
        // and it gets a fresh spawn point.
        if (obj && !isActive && obj.isHuman)
        {
            isActive = true;
            obj.camBound = this;
            currentBoundID = boundID;

            // If the running global name matches the old current bound's start transition, that
            // transition is stopped on the old bound before the switch; only the names are
            // compared.
            if (CameraBound.currentTransition == CameraBound.current.startTransition)
            {
                CameraBound.current.myTransition = string.Empty;
                CameraBound.currentTransition = string.Empty;
            }

            CameraBound.current = this;
            CameraBound.bounds = CameraBound.current.GetComponent<MeshRenderer>().bounds;
            MapManager.defaultSpawnPos = getRndPos();

            // A checkpoint bound records its ID and uses the new spawn point as the checkpoint
            // position.
            if (isCheckPoint)
            {
                CameraBound.checkPointID = boundID;
                MapManager.checkPointPos = MapManager.defaultSpawnPos;
            }

            // The start transition begins only when no transition is running, and is then passed
            // on through sendTransition.
            if (CameraBound.currentTransition == null || CameraBound.currentTransition == string.Empty)
            {
                if (startTransition != null)
                {
                    setTransition(startTransition);
                    sendTransition();
                }
            }
        }
    }

    /// <summary>
    /// Name of the running transition shared by all bounds; several routines clear it on their
    /// first step while still running, which lets another bound start its own transition.
    /// </summary>
    public static string currentTransition = string.Empty;
}
