/*
 * Drives the fighter code through a live scene. Hero builds a floor, a room and the prefab lists,
 * then spawns the local Jimothy. Fighter adds AI foes or allies from the map's character prefabs.
 * The tests then feed keys, pad buttons or stick values and advance frames, checking state,
 * position, hp and counters. MapManager and GameUI statics are shared between steps, so each test
 * rebuilds the scene with Hero before setting them. Tests that check Engine.errors require it to
 * stay empty.
 */
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The fighters as a stage puts them: the scene from Start.Game(), a solid floor, the room and the
// prefab lists a map would bring, and the local player from MapManager.spawnPlayer.
public class PlayerTests
{
    /// <summary>
    /// Order matters: the game and floor exist before the spawn, and the prefab lists are filled
    /// before spawnPlayer reads them. Spawn slot 7 gets a FloatingText with a TextMeshPro child,
    /// and weapon slot 1 is named itemsword with a GameObj. The two trailing frames let the hero
    /// settle before its state is read.
    /// </summary>
    static Player Hero()
    {
        Start.Game();
        Start.Frames(2);
        // A 100 by 1 by 100 box centred half a unit down has its top face at y = 0, the height
        // asserted after landing, and its edges at x = ±50.
        Solid(new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
        MapManager.rootRoom = new GameObject("room");
        MapManager.defaultSpawnPos = Vector3.zero;
        MapManager map = MapManager.GetInstance();
        // Indexes 7 and 1 are used below, so each list is at least that long.
        map.fxList = Blanks("fx", 20);
        map.spawnList = Blanks("spawn", 10);
        map.spawnList[7].AddComponent<FloatingText>();
        new GameObject("text").AddComponent<TMPro.TextMeshPro>().transform.SetParent(map.spawnList[7].transform);
        map.weaponList = Blanks("item", 12);
        map.weaponList[1].name = "itemsword";
        map.weaponList[1].AddComponent<GameObj>();
        // The character is passed as its enum's int index.
        Player p = map.spawnPlayer(Common.getMyPlayerID(), "me", (int)Character.CharNames.Jimothy).GetComponent<Player>();
        Start.Frames(2);
        return p;
    }

    // Blank prefabs, held under an inactive object as the scene holds its prefabs.
    static GameObject[] Blanks(string name, int count)
    {
        GameObject holder = new GameObject(name);
        // The holder is made inactive before the children are added, so every blank is inactive in
        // the hierarchy, as a prefab would be.
        holder.SetActive(false);
        GameObject[] list = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            // Each blank is named after the list plus its index, e.g. corpse0, which is why a copy
            // made from it is later found as corpse0(Clone).
            list[i] = new GameObject(name + i);
            list[i].transform.SetParent(holder.transform);
        }
        return list;
    }

    /// <summary>
    /// The box collider has no Rigidbody, so it stays fixed as ground or wall for the character
    /// controller.
    /// </summary>
    static GameObject Solid(Vector3 at, Vector3 size)
    {
        GameObject box = new GameObject("solid");
        box.AddComponent<BoxCollider>().size = size;
        box.transform.position = at;
        return box;
    }

    /// <summary>
    /// Clones the named character's prefab at a point as an AI on the given team, registered under
    /// "ai" plus the enum name, e.g. aiVest, the key later checked to be gone after death. The
    /// tests use team 20 for foes and team 1 for an ally.
    /// </summary>
    static Player Fighter(Character.CharNames name, Vector3 at, int teamID)
    {
        GameObject go = (GameObject)Object.Instantiate(MapManager.GetInstance().charList[(int)name], at, Quaternion.identity);
        Player f = go.GetComponent<Player>();
        f.isAI = true;
        f.teamID = teamID;
        MapManager.GetInstance().addObjectID("ai" + name, f);
        return f;
    }

    // A new swing's hit 15 steps on.
    static void Hit(Player attacker, GameObj victim)
    {
        Start.Frames(15);
        Start.Hit(attacker, victim);
    }

    [Fact]
    public void HoldDWalksRightMJumpsAndLandsNAttacks()
    {
        Player p = Hero();
        Assert.Equal(GameObj.S_STAND, p.state);
        Assert.True(p.control.isGrounded);

        // Thirty frames of D must carry the hero more than 1.5 units right, facing +x, which is a
        // yaw of 90 degrees.
        Input.HoldKey(KeyCode.D);
        Start.Frames(30);
        Input.ReleaseKey(KeyCode.D);
        Assert.True(p.pos.x > 1.5f);
        Assert.Equal(1, p.dirX);
        Assert.Equal(90, p.transform.eulerAngles.y, 1);

        // M jumps: after 10 frames the hero is above y = 1, and within 60 more it stands again on
        // the floor's top at y = 0.
        Input.PressKey(KeyCode.M);
        Start.Frames(10);
        Assert.Equal(GameObj.S_JUMP, p.state);
        Assert.True(p.pos.y > 1);
        Start.Frames(60);
        Assert.Equal(GameObj.S_STAND, p.state);
        Assert.Equal(0, p.pos.y, 3);

        // N attacks, and the attack clip must be playing, not only named.
        Input.PressKey(KeyCode.N);
        Start.Frames(2);
        Assert.Equal(GameObj.S_ATTACK, p.state);
        Assert.Equal("charjimothyattack", p.animName);
        Assert.True(p.GetComponent<Animation>()["charjimothyattack"].enabled);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void HitsLowerHpKnockDownPastFallPointAndKill()
    {
        Player p = Hero();
        // Vest starts 3 units right on team 20. The 20 frames let it settle before its block
        // chance is set to 0, so every hit lands.
        Player e = Fighter(Character.CharNames.Vest, new Vector3(3, 0, 0), 20);
        Start.Frames(20);
        e.aiBlockPercent = 0;
        Input.PressKey(KeyCode.N);
        Start.Frames(1);
        // hp and the shared damage counter are read after the swing starts, so each hit's 5.5
        // shows as an exact difference.
        float hp = e.hp, damage = GameUI.myDamage;

        Hit(p, e);
        Assert.Equal(hp - 5.5f, e.hp, 3);
        Assert.Equal(damage + 5.5f, GameUI.myDamage, 3);
        Assert.Equal(GameObj.S_HURT, e.state);
        Hit(p, e);
        Assert.Equal(GameObj.S_HURT, e.state);
        // The third hit empties fallPoint and turns hurt into a fall.
        Hit(p, e);
        Assert.Equal(GameObj.S_FALL, e.state);
        Assert.True(e.fallPoint <= 0);
        // Thirty frames into the fall the fighter must be invulnerable. Sixty more and it is back
        // in its default state, with fallPoint refilled and a wake frame set.
        Start.Frames(30);
        Assert.True(e.invFrame > Common.FrameCount());
        Start.Frames(60);
        Assert.Equal(e.defaultState, e.state);
        Assert.Equal(e.maxFallPoint, e.fallPoint);
        Assert.True(e.wakeFrame > 0);

        // Thrown or launched, a fighter flies and is knocked down where it lands.
        e.setState(GameObj.S_FLY);
        // A small upward push starts the flight, and 60 frames are enough for it to land and fall.
        e.vel = new Vector3(0.1f, 0.2f, 0);
        Start.Frames(60);
        Assert.Equal(GameObj.S_FALL, e.state);
        Start.Frames(80);

        // The 80 frames after each hit let the fighter get up before the next one, and the loop
        // ends only once hp reaches 0 or below.
        while (e.hp > 0)
        {
            Hit(p, e);
            Start.Frames(80);
        }
        Assert.Equal(GameObj.S_DIE, e.state);
        // A dying fighter is recorded in deadMap by its objectID. After 100 frames the object is
        // destroyed, which Unity's bool test reports as false, and its aiVest entry is gone from
        // objectMap.
        Assert.True(MapManager.deadMap.ContainsKey(e.objectID));
        Start.Frames(100);
        Assert.False(e);
        Assert.False(MapManager.objectMap.ContainsKey("aiVest"));

        // The local player's death is counted for the scoreboard and the respawn countdown.
        Player foe = Fighter(Character.CharNames.Cap, new Vector3(-3, 0, 0), 20);
        Start.Frames(20);
        foe.setState(GameObj.S_ATTACK);
        p.setState(GameObj.S_STAND);
        p.hp = 1;
        // The hero's death object is a blank with a Corpse component, so its clone can be found
        // and its velocity read.
        p.objDie = Blanks("corpse", 1)[0];
        p.objDie.AddComponent<Corpse>();
        Hit(foe, p);
        Assert.Equal(GameObj.S_DIE, p.state);
        Assert.Equal(0, p.hp);
        // myDeath and playerDieFrame are read one frame later, and playerDieFrame must lie 0 to 2
        // frames back.
        Start.Frames(1);
        Assert.Equal(1, GameUI.myDeath);
        Assert.InRange(Common.FrameCount() - GameUI.playerDieFrame, 0, 2);
        // Its corpse takes its place at once, carrying the hit.
        Assert.False(p);
        // The corpse's vel must equal hurtVel scaled by 60.
        Assert.Equal(p.hurtVel * 60, GameObject.Find("corpse0(Clone)").GetComponent<Corpse>().vel);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void AnAiEnemyWalksToThePlayerAndAttacks()
    {
        Player p = Hero();
        // Vest starts 8 units away, and the loop waits at most 1200 frames for it to enter its
        // item's AI attack state.
        Player e = Fighter(Character.CharNames.Vest, new Vector3(8, 0, 0), 20);
        Start.Frames(1);
        int frames = 0;
        while (e.state != e.item.aiAttack && frames < 1200)
        {
            Start.Frames(1);
            frames++;
        }
        // After one more frame it must be in S_ATTACK, targeting the hero, and within its item's
        // attack range along x.
        Start.Frames(1);
        Assert.Equal(GameObj.S_ATTACK, e.state);
        Assert.True(Mathf.Abs(e.pos.x - p.pos.x) < e.item.aiAttackRange.x);
        Assert.Same(p, e.targetObj);
        Assert.Equal("charvestattack", e.animName);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void AFighterStartsFromItsItemAndTheDifficulty()
    {
        Player p = Hero();
        Assert.Equal("charjimothy", p.item.name);
        // The hero starts at full hp equal to its item's aiHP, with a think interval of 20 and a
        // base damage of 11.
        Assert.Equal(p.item.aiHP, p.maxHP);
        Assert.Equal(p.maxHP, p.hp);
        Assert.Equal(new[] { GameObj.S_HURT, GameObj.S_FALL, GameObj.S_DIE, GameObj.S_ATTACK }, new[] { p.hurtState, p.fallState, p.dieState, p.attackState });
        Assert.Equal(20, p.thinkInterval);
        Assert.Equal(11, p.baseDamage);

        // The difficulty ratios are set before these fighters spawn. isBoss is set after
        // Instantiate yet still earns the boss ratio, so the ratio is applied no earlier than the
        // fighter's first frame.
        GameUI.aiHPRatio = 2;
        GameUI.bossHPRatio = 3;
        GameUI.aiThinkRatio = 0.01f;
        Player e = Fighter(Character.CharNames.Raven, new Vector3(5, 0, 0), 20);
        Player boss = Fighter(Character.CharNames.Vest, new Vector3(5, 0, 5), 20);
        boss.isBoss = true;
        Player rider = Fighter(Character.CharNames.Cap, new Vector3(5, 0, -5), 20);
        // A preset hp is kept: the 5 is not scaled.
        rider.hp = rider.maxHP = 5;
        // The team-1 fighter keeps its item's plain aiHP.
        Player ally = Fighter(Character.CharNames.Simon, new Vector3(-5, 0, 0), 1);
        Start.Frames(1);
        // Raven walks with Gou's walk clip but has its own hurt clip.
        Assert.Equal("chargouwalk", e.walkAnim);
        Assert.Equal("charravenhurt", e.hurtAnim);
        Assert.Equal(e.item.aiHP * 2, e.maxHP);
        Assert.Equal(boss.item.aiHP * 3, boss.maxHP);
        Assert.Equal(5, rider.maxHP);
        Assert.Equal(ally.item.aiHP, ally.maxHP);
        Assert.Equal(2, e.thinkInterval);
        // These AI fighters are owned by the local player's ID and start idle. Their default state
        // is the first entry of their item's AI list.
        Assert.Equal(Common.getMyPlayerID(), e.ownerID);
        Assert.Equal(GameObj.AIIDLE, e.state);
        Assert.Equal(e.item.aiList[0], e.defaultState);
    }

    [Fact]
    public void ShakeAndDelayHoldTheStepALockRunsOutAndAWeaponGoesOnAtFrameTwo()
    {
        Player p = Hero();
        p.setState(GameObj.S_ATTACK);
        Start.Frames(1);
        // A shake of 5 and then a delay of 3 each hold stateFrame where it was. Only on the frame
        // after both run out does it advance by one.
        p.setShake(5);
        int frame = p.stateFrame;
        Start.Frames(5);
        Assert.Equal(frame, p.stateFrame);
        p.setDelay(3);
        Start.Frames(3);
        Assert.Equal(frame, p.stateFrame);
        Start.Frames(1);
        Assert.Equal(frame + 1, p.stateFrame);

        // A lock set 3 frames ahead keeps the attack through those frames, and two frames after it
        // ends the hero is standing.
        p.lockStateFrame = Common.FrameCount() + 3;
        Start.Frames(3);
        Assert.Equal(GameObj.S_ATTACK, p.state);
        Start.Frames(2);
        Assert.Equal(GameObj.S_STAND, p.state);

        // With offset 1 from ST_SETWEAPON, attackState becomes ST_SWORD on the second frame, not
        // the first. The weapon then appears under the right elbow's weapon2 mount.
        p.setState(GameObj.ST_SETWEAPON + 1);
        Start.Frames(1);
        Assert.Equal(GameObj.S_ATTACK, p.attackState);
        Start.Frames(1);
        Assert.Equal(GameObj.ST_SWORD, p.attackState);
        Assert.Equal(GameObj.S_STAND, p.state);
        Assert.True(p.transform.Find("body/rightarm/rightelbow/weapon2/weaponLoaded"));
    }

    [Fact]
    public void InputComesFromThePadTouchAndStickAndFreezesWithThePlayer()
    {
        Player p = Hero();
        // With controller control on and pad player 0 bound, holding BtnA for 3 frames counts
        // kPressA to 3, and a BtnB press jumps.
        GameUI.isControllerControl = true;
        GameUI.controllerPlayer[0] = Rewired.ReInput.players.GetPlayer(0);
        GameUI.controllerPlayer[0].Hold("BtnA");
        Start.Frames(3);
        Assert.Equal(3, p.kPressA);
        GameUI.controllerPlayer[0].Release("BtnA");
        p.setState(GameObj.S_STAND);
        GameUI.controllerPlayer[0].Press("BtnB");
        Start.Frames(2);
        Assert.Equal(GameObj.S_JUMP, p.state);
        // Controller control goes off, and 60 frames let the jump land before the stick is tested.
        GameUI.isControllerControl = false;
        Start.Frames(60);

        // With no key held, the virtual stick of the controller steers.
        GameUI.joyAngle[0] = -Mathf.PI / 2;
        GameUI.joyDist[0] = 50;
        float x = p.pos.x;
        Start.Frames(10);
        Assert.True(p.pos.x < x - 0.5f);
        Assert.Equal(-1, p.dirX);
        GameUI.joyDist[0] = 0;

        // X spends a full meter on a combo; a touch on Y starts the gesture.
        Start.Frames(5);
        // The meter is not yet full after 5 frames, so it is filled by hand. H then starts the
        // combo, which empties the meter to 0.
        Assert.True(p.chargeRatioX < 1);
        p.chargeRatioX = 1;
        Input.PressKey(KeyCode.H);
        Start.Frames(1);
        Assert.Equal(GameObj.S_COMBO, p.state);
        Assert.Equal(0, p.chargeRatioX);
        p.setState(GameObj.S_STAND);
        // The gesture needs the item's hasGesture flag as well as the touch. The touch is cleared
        // after one frame, so it reads as a single tap.
        p.item.hasGesture = true;
        GameUI.isTouchY = true;
        Start.Frames(1);
        GameUI.isTouchY = false;
        Assert.Equal(GameObj.S_GESTURE, p.state);

        // A let-go charge (GameUI.releaseChargeFrame) starts the charge attack.
        p.setState(GameObj.S_STAND);
        // A release frame one step ahead is reached on the next frame. It is then reset to 0 so
        // later frames see no charge.
        GameUI.releaseChargeFrame[0] = Common.FrameCount() + 1;
        Start.Frames(1);
        Assert.Equal(GameObj.S_CHARGE, p.state);
        GameUI.releaseChargeFrame[0] = 0;

        // A frozen player presses nothing.
        p.setState(GameObj.S_STAND);
        // With freezePlayerFrame 10 frames ahead, the N press is dropped: kPressA stays 0 and the
        // hero keeps standing.
        GameUI.freezePlayerFrame = Common.FrameCount() + 10;
        Input.PressKey(KeyCode.N);
        Start.Frames(1);
        Assert.Equal(0, p.kPressA);
        Assert.Equal(GameObj.S_STAND, p.state);
    }

    [Fact]
    public void TheControllerStopsAtSolidBoxesAndTheGroundProbeFindsThem()
    {
        Player p = Hero();
        // A 1 by 2 by 4 box centred at x = 3 has its near face at x = 2.5. The hero's centre must
        // halt at x = 2, half a unit short of it, with a side collision flagged.
        Solid(new Vector3(3, 1, 0), new Vector3(1, 2, 4));
        Input.HoldKey(KeyCode.D);
        Start.Frames(60);
        Input.ReleaseKey(KeyCode.D);
        Assert.Equal(2, p.pos.x, 3);
        Assert.True((p.control.collisionFlags & CollisionFlags.Sides) != 0);

        // Probing down from y = 7 finds the box's top at 1 + 2/2 = 2, then the floor's top at 0.
        // Past the floor's edge at x = 50, e.g. at x = 200, nothing is below and the probe gives
        // −9999.
        Assert.Equal(2, Common.getGroundHeight(new Vector3(3, 7, 0)), 3);
        Assert.Equal(0, Common.getGroundHeight(new Vector3(0, 7, 0)), 3);
        Assert.Equal(-9999, Common.getGroundHeight(new Vector3(200, 7, 0)));

        // Off the floor's edge nothing holds the fighter.
        p.transform.position = p.pos = new Vector3(49, 0, 0);
        Input.HoldKey(KeyCode.D);
        Start.Frames(60);
        Input.ReleaseKey(KeyCode.D);
        Assert.True(p.pos.y < -1);
        Assert.False(p.control.isGrounded);
    }

    [Fact]
    public void ABlockHeldBackCrawlsUpAtALadderClimbsAndAnIdleAllyFollowsItsOwner()
    {
        Player p = Hero();
        // Blocking with joyAngle[0] at π turns into a crawl within 25 frames, and an angle of 0
        // brings back standing within 2.
        p.setState(GameObj.S_BLOCK);
        GameUI.joyAngle[0] = Mathf.PI;
        Start.Frames(25);
        Assert.Equal(GameObj.S_CRAWL, p.state);
        GameUI.joyAngle[0] = 0;
        Start.Frames(2);
        Assert.Equal(GameObj.S_STAND, p.state);

        // Up at a ladder climbs it, once its block has passed.
        Ladder ladder = new GameObject("ladder").AddComponent<Ladder>();
        p.objLadder = ladder;
        // blockLadderFrame is set 5 frames ahead, so holding W does nothing for the first 3
        // frames. Once the block has passed, the hero climbs above y = 0.3 within the next 15.
        p.blockLadderFrame = Common.FrameCount() + 5;
        Input.HoldKey(KeyCode.W);
        Start.Frames(3);
        Assert.Equal(GameObj.S_STAND, p.state);
        Start.Frames(15);
        Input.ReleaseKey(KeyCode.W);
        Assert.Equal(GameObj.S_CLIMB, p.state);
        Assert.True(p.pos.y > 0.3f);
        p.objLadder = null;
        Start.Frames(2);

        // An ally 10 units away with no foe must, after 400 frames, be walking with no target and
        // keep 2.5 to 3.2 units from the hero in the ground plane.
        Player ally = Fighter(Character.CharNames.Vest, new Vector3(-10, 0, 0), 1);
        Start.Frames(400);
        Assert.Equal(GameObj.AIWALK, ally.state);
        Assert.Null(ally.targetObj);
        float d = Common.getDist(ally.pos.x - p.pos.x, ally.pos.z - p.pos.z);
        Assert.InRange(d, 2.5f, 3.2f);
    }
}
