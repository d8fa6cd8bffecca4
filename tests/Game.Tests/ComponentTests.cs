/*
 * Builds scene objects by hand and steps frames to check what each component does over time. These
 * objects are prefabs held under an inactive parent, children, solid boxes and a spawned fighter.
 * Most tests call Start.Game and step a few frames first, so the save and the map manager exist
 * before objects are added. Timings count steps at 60 a second, so a lifeSpan of 1 ends after 60
 * steps. Engine.errors is checked empty after most scenarios to show that nothing logged an error
 * during the steps.
 */
using System;
using UnityEngine;
using UnityEngine.iOS;
using Xunit;
using Object = UnityEngine.Object;

// The small components put on objects as a scene, a map or a prefab list would carry them, on the
// scene from Start.Game(); and the app's pause and resume as the host raises them.
public class ComponentTests
{
    // A prefab as the scene holds one: under an inactive object, so it never wakes itself.
    static GameObject Prefab(string name, params Type[] components)
    {
        GameObject holder = new GameObject("prefabs");
        // The holder is deactivated before Child adds the components, so they never run on the
        // prefab itself; only clones made by Spawn run them.
        holder.SetActive(false);
        return Child(holder, name, components);
    }

    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        // A null parent leaves the object at the scene root, since a null Unity object tests
        // false.
        go.transform.SetParent(parent ? parent.transform : null, false);
        foreach (Type t in components)
        {
            go.AddComponent(t);
        }
        return go;
    }

    static GameObject Spawn(GameObject prefab)
    {
        // With no parent given, the clone is a root object, and it is active because the prefab's
        // own active flag is set.
        return (GameObject)Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
    }

    static Player Fighter(Character.CharNames name)
    {
        // rootRoom is set before spawnPlayer; the platform test later expects the fighter to be
        // reparented to this room's transform.
        MapManager.rootRoom = new GameObject("room");
        return MapManager.GetInstance().spawnPlayer(Common.getMyPlayerID(), "me", (int)name).GetComponent<Player>();
    }

    static GameObject Solid(Vector3 at, Vector3 size, Transform parent = null)
    {
        GameObject box = new GameObject("solid");
        box.AddComponent<BoxCollider>().size = size;
        // Parenting with worldPositionStays false before setting localPosition places the box at
        // the given offset from the parent, or in world space when there is none.
        box.transform.SetParent(parent, false);
        box.transform.localPosition = at;
        return box;
    }

    [Fact]
    public void FxPresetsFadeSpinGrowOrBurstAndRemoveThemselves()
    {
        Start.Game();
        Start.Frames(2);
        GameObject ring = Spawn(Prefab("fxringred", typeof(FX), typeof(MeshRenderer)));
        GameObject blood = Prefab("fxblood", typeof(FX));
        Child(blood, "piece", typeof(Rigidbody)).transform.localPosition = new Vector3(1, 0, 0);
        Rigidbody piece = Spawn(blood).GetComponentInChildren<Rigidbody>();
        GameObject trail = Prefab("trail", typeof(FX), typeof(MeshRenderer));
        trail.GetComponent<MeshRenderer>().sharedMaterial = new Material { color = new Color(1, 1, 0.5f, 1) };
        MeshRenderer trailRender = Spawn(trail).GetComponent<MeshRenderer>();
        Start.Frames(1);

        // After one step the clone keeps the prefab's name without the (Clone) suffix, has turned
        // 10 degrees, has grown to 1.02 and has alpha 0.48.
        Assert.Equal("fxringred", ring.name);
        Assert.Equal(10, ring.transform.eulerAngles.y, 3);
        Assert.Equal(1.02f, ring.transform.localScale.x, 4);
        Assert.Equal(0.48f, ring.GetComponent<MeshRenderer>().material.color.a, 4);
        // The piece sits at x = 1 from the spawn point, so its burst velocity points outward along
        // +x and upward.
        Assert.True(piece.velocity.x > 1 && piece.velocity.y > 0);
        // The trail takes its material's colour less 0.8 red and 1.5 green, plus 0.2 blue.
        Color c = trailRender.material.color;
        // From (1, 1, 0.5): 1 − 0.8 = 0.2, 1 − 1.5 = −0.5 and 0.5 + 0.2 = 0.7, with the green left
        // below zero.
        Assert.Equal(0.2f, c.r, 4);
        Assert.Equal(-0.5f, c.g, 4);
        Assert.Equal(0.7f, c.b, 4);

        // Every preset in this list must be gone within the same 55 steps as the trail.
        GameObject[] others = Array.ConvertAll(new[] { "charbuffyheart", "charspongebobballfx", "charhangersonicfx", "fxringyellow", "fxringblue", "charbvulcruxflame", "charangelicaflame", "fx" },
            n => Spawn(Prefab(n, typeof(FX), typeof(MeshRenderer))));
        Start.Frames(23);
        // The ring is still present after 1 + 23 = 24 steps and is destroyed on the 25th.
        Assert.True(ring);
        Start.Frames(1);
        Assert.False(ring);
        Assert.True(trailRender);
        Start.Frames(30);
        Assert.False(trailRender);
        Assert.All(others, o => Assert.False(o));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void CorpsesAndSelfDestructersEndLifeSpanSecondsOfStepsAfterStart()
    {
        Start.Game();
        GameObject body = Prefab("objdie", typeof(Corpse));
        // lifeSpan is in seconds, so 1 gives 60 steps here and the 0.5 below gives 30.
        body.GetComponent<Corpse>().lifeSpan = 1;
        Child(body, "limb", typeof(Rigidbody));
        Corpse corpse = Spawn(body).GetComponent<Corpse>();
        // vel is set on the clone before its first step, and the limb's Rigidbody picks it up when
        // the corpse starts.
        corpse.vel = new Vector3(0, 30, 0);
        SelfDestructer timed = new GameObject("timed").AddComponent<SelfDestructer>();
        timed.lifeSpan = 0.5f;
        Start.Frames(1);
        Rigidbody limb = corpse.GetComponentInChildren<Rigidbody>();
        // The limb gets roughly the upward vel of 30 within a spread of 20 to 35, and a drag of
        // 0.1.
        Assert.InRange(limb.velocity.y, 20, 35);
        Assert.Equal(0.1f, limb.drag);

        // Counting from the step on which they start, timed is gone after 30 more steps (31 in
        // all) and the corpse after 60 more (61 in all).
        Start.Frames(29);
        Assert.True(timed);
        Start.Frames(1);
        Assert.False(timed);
        Start.Frames(29);
        Assert.True(corpse);
        Start.Frames(1);
        Assert.False(corpse);
    }

    [Fact]
    public void ACivilianTakesARandomIdlePoseEvery180To360Steps()
    {
        Start.Game();
        Animation anim = Child(null, "civilian", typeof(Animation)).AddComponent<Civilian>().GetComponent<Animation>();
        int last = -1;
        int poses = 0;
        for (int frame = 1; frame <= 1200; frame++)
        {
            bool wasPlaying = anim.isPlaying;
            Start.Frames(1);
            // A pose start shows up as isPlaying turning true, and each start must enable exactly
            // one of the four idle clips.
            if (anim.isPlaying && !wasPlaying)
            {
                int playing = 0;
                for (int k = 1; k <= 4; k++)
                {
                    playing += anim["charcivilianidle" + k].enabled ? 1 : 0;
                }
                Assert.Equal(1, playing);
                if (last > 0)
                {
                    // The measured gap runs one past the 180 to 360 in the test's name, because
                    // frame is read after its step has run.
                    Assert.InRange(frame - last, 181, 361);
                }
                last = frame;
                poses++;
            }
        }
        // 1200 steps at 180 to 360 per pose gives about 3 to 6 gaps, so 4 to 7 starts including
        // the first.
        Assert.InRange(poses, 4, 7);
    }

    [Fact]
    public void AFighterOnAMovingPlatformRidesItAndIsHandedBackToTheRoomWhenItLeaves()
    {
        Start.Game();
        Start.Frames(2);
        // A wide floor whose top is at y = 0.
        Solid(new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
        GameObject platform = new GameObject("platform");
        platform.transform.position = new Vector3(0, 1, 0);
        BoxCollider area = platform.AddComponent<BoxCollider>();
        area.isTrigger = true;
        area.center = new Vector3(0, 1, 0);
        // In world space the trigger spans y 1 to 3, above the platform's solid, which spans 1 to
        // 1.5.
        area.size = new Vector3(4, 2, 4);
        Solid(new Vector3(0, 0.25f, 0), new Vector3(4, 0.5f, 4), platform.transform);
        MovingPlatform moving = platform.AddComponent<MovingPlatform>();
        // The fighter spawns above the platform at z = 0.5, and the checks below expect z brought
        // to 0 once isPlatformer is set.
        MapManager.defaultSpawnPos = new Vector3(0, 1.6f, 0.5f);
        Player p = Fighter(Character.CharNames.Jimothy);
        Start.Frames(10);

        Assert.Equal(moving, p.objPlatform);
        Assert.Equal(platform.transform, p.transform.parent);
        Assert.True(p.isPlatformer);
        Assert.Equal(1.5f, p.pos.y, 3);
        Assert.Equal(0, p.pos.z, 3);
        // MovingPlatform gives the platform a Rigidbody with gravity off.
        Assert.False(platform.GetComponent<Rigidbody>().useGravity);

        // As a map's animation would move it.
        for (int i = 0; i < 10; i++)
        {
            platform.transform.position += new Vector3(0.1f, 0, 0);
            Start.Frames(1);
        }
        // Parented to the platform, the fighter is carried 10 × 0.1 = 1 along x with no input.
        Assert.Equal(1, p.pos.x, 2);

        Input.HoldKey(KeyCode.D);
        Start.Frames(60);
        Input.ReleaseKey(KeyCode.D);
        // After a second of walking right the fighter is past x = 4, outside the trigger, which
        // now spans x −1 to 3; leaving it clears objPlatform and reparents the fighter to
        // rootRoom.
        Assert.True(p.pos.x > 4);
        Assert.Null(p.objPlatform);
        Assert.Equal(MapManager.rootRoom.transform, p.transform.parent);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void Benchmark03MakesNumberOfNpcAtLabelsWithTextMeshProOrTheFont()
    {
        Start.Game();
        new GameObject("bench").AddComponent<TMPro.Examples.Benchmark03>();
        TMPro.Examples.Benchmark03 legacy = new GameObject("bench1").AddComponent<TMPro.Examples.Benchmark03>();
        legacy.SpawnType = 1;
        legacy.NumberOfNPC = 3;
        legacy.TheFont = Resources.Load<Font>("Boulder Regular");
        Start.Frames(1);
        Object[] labels = Object.FindObjectsOfType(typeof(TMPro.TextMeshPro));
        // The Benchmark03 left at its defaults accounts for all 12 TextMeshPro labels, while the
        // one set to SpawnType 1 makes 3 TextMesh labels; every label reads @.
        Assert.Equal(12, labels.Length);
        Assert.All(labels, l => Assert.Equal("@", ((TMPro.TextMeshPro)l).text));
        Object[] meshes = Object.FindObjectsOfType(typeof(TextMesh));
        Assert.Equal(3, meshes.Length);
        Assert.NotNull(legacy.TheFont.material);
        // Each TextMesh renderer uses the font's own material object, not a copy of it.
        Assert.All(meshes, m => Assert.Same(legacy.TheFont.material, ((TextMesh)m).GetComponent<Renderer>().sharedMaterial));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void TestSpawnsItsObjectAndShowObjectShowsTheActiveChildrensRenderers()
    {
        Start.Game();
        GameObject prefab = Prefab("crate", typeof(MeshRenderer));
        Child(prefab, "lid", typeof(MeshRenderer));
        Test test = new GameObject("test").AddComponent<Test>();
        test.objSpawn = prefab;
        new GameObject("share").AddComponent<ShareMaterials>();
        GameObject shown = Child(null, "shown", typeof(SpriteRenderer));
        MeshRenderer hidden = Child(shown, "part", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        GameObject off = Child(shown, "off", typeof(MeshRenderer));
        off.SetActive(false);
        hidden.enabled = shown.GetComponent<SpriteRenderer>().enabled = off.GetComponent<MeshRenderer>().enabled = false;
        shown.AddComponent<ShowObject>();
        Start.Frames(1);
        // The spawned crate keeps its lid child, found by path under the clone's name.
        Assert.True(GameObject.Find("crate(Clone)/lid"));
        // ShowObject turns on the renderers of the object and its active children, but the
        // renderer of the inactive child stays off.
        Assert.True(hidden.enabled && shown.GetComponent<SpriteRenderer>().enabled);
        Assert.False(off.GetComponent<MeshRenderer>().enabled);

        // A clip's sound event.
        shown.AddComponent<PlaySound>().SendMessage("Play", "bgmtitle", SendMessageOptions.RequireReceiver);
        Assert.Equal("bgmtitle", AudioSource.played[AudioSource.played.Count - 1]);
    }

    [Fact]
    public void RomariosSuperGrowsItsOwnerHoldsThenShrinksAndEnds()
    {
        Start.Game();
        Start.Frames(2);
        Player romario = Fighter(Character.CharNames.Romario);
        romario.objSpawn = new[] { Prefab("charromariosuper", typeof(CharRomarioSuper)) };
        Start.Frames(1);
        // As the super's clip event would call it.
        romario.SendMessage("doSpawn", 0, SendMessageOptions.RequireReceiver);
        Assert.Empty(Engine.errors);
        CharRomarioSuper super = Object.FindObjectOfType<CharRomarioSuper>();
        // The spawned super records the fighter that spawned it as objParent.
        Assert.Same(romario, super.objParent);
        Start.Frames(100);
        // Counting from the spawn, the scale is 1.99 after 100 steps and (1.5, 1.6, 1.5) after
        // 1000, and the super is still present after 1020 steps but gone on step 1021.
        Assert.Equal(new Vector3(1.99f, 1.99f, 1.99f), romario.transform.localScale);
        Start.Frames(900);
        Assert.Equal(new Vector3(1.5f, 1.6f, 1.5f), romario.transform.localScale);
        Start.Frames(20);
        Assert.True(super);
        Start.Frames(1);
        Assert.False(super);

        GameObject orphan = new GameObject("orphan");
        orphan.AddComponent<CharRomarioSuper>();
        orphan.AddComponent<SpinningChain>();
        Start.Frames(1);
        // An object carrying these two components with no fighter over it is destroyed within one
        // step.
        Assert.False(orphan);
    }

    [Fact]
    public void TheEnvoysAndRomariosBallsBounceBetweenTheFloorAndTheCeiling()
    {
        Start.Game();
        Start.Frames(2);
        Solid(new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
        // The ceiling box spans y 1.4 to 2.4, so a controller 1 high with its centre 0.5 up
        // touches it when its position reaches 1.4 − 1 = 0.4.
        Solid(new Vector3(0, 1.9f, 0), new Vector3(100, 1, 100));
        foreach (string name in new[] { "charenvoyball", "charromarioball" })
        {
            GameObject prefab = Prefab(name, typeof(Weapon), typeof(CharacterController));
            CharacterController box = prefab.GetComponent<CharacterController>();
            box.center = new Vector3(0, 0.5f, 0);
            box.height = 1;
            Transform ball = Spawn(prefab).transform;
            ball.position = new Vector3(0, 0.2f, 0);
            // Down to the floor, up to the ceiling (0.4 above it) and down again.
            bool floor = false, ceiling = false, back = false;
            for (int i = 0; i < 60; i++)
            {
                Start.Frames(1);
                float y = ball.position.y;
                // The flags are set in order, so back counts only after the ceiling and the
                // ceiling only after the floor, and all three must happen within 60 steps.
                back |= ceiling && y < 0.01f;
                floor |= y < 0.01f;
                ceiling |= floor && y > 0.39f;
            }
            Assert.True(back, name);
        }
    }

    [Fact]
    public void BrocksChainSpinsOnlyInHisDefaultStateAndHidesInTheFreeze()
    {
        Start.Game();
        Start.Frames(2);
        Player brock = Fighter(Character.CharNames.Brock);
        GameObject spinner = Child(brock.gameObject, "chain");
        SpinningChain chain = spinner.AddComponent<SpinningChain>();
        chain.objChain = Child(spinner, "links");
        chain.areaAttack = Child(spinner, "area", typeof(MeshRenderer));
        Start.Frames(3);
        Assert.Equal(brock.defaultState, brock.state);
        // In the default state the links stand at 30 and 18 degrees with a depth scale of 0.6, and
        // the attack area is active with its renderer off.
        Assert.Equal(new Vector3(30, 18, 0), chain.objChain.transform.eulerAngles);
        Assert.Equal(0.6f, chain.objChain.transform.localScale.z);
        Assert.True(chain.areaAttack.activeSelf);
        Assert.False(chain.areaAttack.GetComponent<MeshRenderer>().enabled);

        brock.setState(GameObj.S_JUMP);
        // A jump state together with freezePlayerFrame set ten steps ahead hides both parts and
        // resets the links' depth scale to 1.
        GameUI.freezePlayerFrame = Common.FrameCount() + 10;
        Start.Frames(1);
        Assert.False(chain.areaAttack.activeSelf);
        Assert.False(chain.objChain.activeSelf);
        Assert.Equal(1, chain.objChain.transform.localScale.z);
    }

    [Fact]
    public void PausingSchedulesTheReadyAndDailyRemindersAndResumingCancelsThem()
    {
        Start.Game();
        Start.Frames(70);
        // Raven's try failed 100 s ago, as setCoolDownTime records it.
        ZPlayerPrefs.SetDouble("cooldown_charraven", Common.getTimeSec() - 100);
        // At stage 0 the wait is 180 s: too short for a reminder.
        Engine.Broadcast("OnApplicationPause", true);
        // These ten are the daily reminders, so Raven gets no reminder; pausing also records a
        // Session analytics event.
        Assert.Equal(10, NotificationServices.scheduledLocalNotifications.Length);
        Assert.Equal("Session", UnityEngine.Analytics.Analytics.events[UnityEngine.Analytics.Analytics.events.Count - 1].name);

        // At stage 2 it is 780 s, so Raven is ready in 680 s.
        GameSave.instance.unlockedStageID[0] = 2;
        // Pausing again replaces the earlier set rather than adding to it, giving 10 + 1 = 11.
        Engine.Broadcast("OnApplicationPause", true);
        LocalNotification[] set = NotificationServices.scheduledLocalNotifications;
        Assert.Equal(11, set.Length);
        Assert.Equal("RAVEN IS READY", set[0].alertBody);
        // The reminder is 780 − 100 = 680 s ahead, less the time the test itself takes.
        Assert.InRange((set[0].fireDate - DateTime.Now).TotalSeconds, 670, 681);
        Assert.Equal("SMASH CLUB NEEDS YOU TO DEFEAT SHMEENIS", set[10].alertBody);
        // The last daily reminder lies ten days ahead.
        Assert.InRange((set[10].fireDate - DateTime.Now).TotalDays, 9.99, 10);
        // Outside a stage the app pause does not open the pause menu.
        Assert.False(GameUI.isPaused);

        Engine.Broadcast("OnApplicationPause", false);
        // Resuming clears every scheduled notification.
        Assert.Empty(NotificationServices.scheduledLocalNotifications);
    }

    // Starts the game and plays stage 6 into ST_GAME.
    static Player Stage()
    {
        Start.Game();
        Start.Frames(3);
        GameUI.stageID = 6;
        GameUI.setState(GameUI.ST_READY);
        // The stage ID is set before ST_READY, and 125 steps carry the game into ST_GAME.
        Start.Frames(125);
        return Player.GetMyPlayer();
    }

    [Fact]
    public void AHitInAStageSpawnsEffectsThatGoAndAFallenFightersCorpseGoesAfterItsLifeSpan()
    {
        Player me = Stage();
        // sb1 is a foe from stage 6's object map; with hp 1 the hit fells it and leaves a Corpse.
        GameObj foe = (GameObj)MapManager.objectMap["sb1"];
        foe.hp = 1;
        Start.Hit(me, foe);
        FX fx = Object.FindObjectOfType<FX>();
        Assert.StartsWith("fx", fx.name);
        Start.Frames(100);
        Assert.False(fx);

        Corpse corpse = Object.FindObjectOfType<Corpse>();
        // The corpse began at the hit, so after 100 steps it has lifeSpan × 60 − 100 steps left;
        // the check expects it present 10 steps before that end and gone 10 after.
        Start.Frames((int)(corpse.lifeSpan * 60) - 110);
        Assert.True(corpse);
        Start.Frames(20);
        Assert.False(corpse);
        // A fallen foe does not end the match.
        Assert.Equal(GameUI.ST_GAME, GameUI.state);
    }

    [Fact]
    public void PausingTheAppInAStagePressesTheHudPauseButton()
    {
        Stage();
        Engine.Broadcast("OnApplicationPause", true);
        Assert.True(GameUI.isPaused);
        // The app pause in a stage presses the HUD pause button: time stops and the pause menu
        // shows btnResume, while the ten daily reminders are still scheduled.
        Assert.Equal(0, Time.timeScale);
        Assert.True(GameUI.objPauseMenu.transform.Find("btnResume"));
        Assert.Equal(10, NotificationServices.scheduledLocalNotifications.Length);
        // Back in the app the match waits for btnResume.
        Engine.Broadcast("OnApplicationPause", false);
        Assert.True(GameUI.isPaused);
    }
}
