/*
 * Builds one fighter's, enemy's or prop's settings from a single name string. The constructor
 * first applies shared defaults. It then runs a chain of independent name checks, and each block
 * overwrites only the fields that differ for that name. After the blocks, a few derived fixes run
 * in a fixed order: a zero AI walk speed inherits walkSpeed, very low AI health turns blocking
 * off, and a gesture-based creative attack falls back to a combo when the Item has no gesture.
 * Last, the display name is upper-cased and sent through I2 localization. Skill names,
 * descriptions and the display name are resolved once, during construction, and stored as plain
 * strings that other code reads or changes later.
 */
using UnityEngine;
using System;

/// <summary>
/// Holds one Item's tuning as public mutable fields. Only the constructor derives values, so
/// changing walkSpeed or aiHP afterwards does not update aiWalkSpeed or aiBlockPercent.
/// </summary>
public class Item {

	/// <summary>
	/// Move-availability flags. The constructor assigns these same four values again before the
	/// name checks, and a name block may then turn any of them on or off; for example charstella
	/// enables super and gesture, while chardick disables charge and combo.
	/// </summary>
	public bool hasSuper = false;
	public bool hasCombo = true;
	public bool hasGesture = false;
	public bool hasCharge = true;
	/// <summary>
	/// The air-move flags have no initializer, so they start false. Only specific blocks set them:
	/// charangelica, charjacob and others turn on the air combo, and charpauline and charhanger
	/// turn on the air super.
	/// </summary>
	public bool hasAirCombo;
	public bool hasAirGesture;
	public bool hasAirSuper;
	
	//animation objects 
	public string walkAnim = string.Empty;
	/// <summary>
	/// Animation names start empty. For every Item the constructor fills jumpAnim and lowAttackAnim
	/// from the name and idleAnim with a fixed clip. The rest are filled only by blocks that point
	/// at their own clips or borrow another character's clips.
	/// </summary>
	public string hurtAnim = string.Empty;
	public string climbAnim = string.Empty;
	public string jumpAnim = string.Empty;
	public string flipAnim = string.Empty;
	public string attackAnim = string.Empty;
	public string lowAttackAnim = string.Empty;
	public string jumpAttackAnim = string.Empty;
	/// <summary>
	/// comboAnim, chargeAnim, gestureAnim and superAnim stay empty unless a block assigns them. The
	/// _easy and clone variants mostly fill them with the base character's clip names; for example,
	/// charjason_easy points them at the charjason clips.
	/// </summary>
	public string comboAnim = string.Empty;
	public string chargeAnim = string.Empty;
	public string gestureAnim = string.Empty;
	public string superAnim = string.Empty;
	public string airComboAnim = string.Empty;
	public string airGestureAnim = string.Empty;
	public string airSuperAnim = string.Empty;
	/// <summary>
	/// Every Item starts with the same fixed idle clip from the constructor. charpauline replaces
	/// it with its own clip, and dog clears it back to empty.
	/// </summary>
	public string idleAnim = string.Empty;
	public string crawlAnim = string.Empty;
	
	
	/// <summary>
	/// The raw key compared by every block in the constructor, and the prefix of the generated clip
	/// names such as name + "jump" and name + "charge".
	/// </summary>
	public string name = string.Empty;
	/// <summary>
	/// Starts as a copy of name. It then loses a leading "char", may be replaced by a block
	/// literal, and is upper-cased and localized at the end of the constructor.
	/// </summary>
	public string displayName = string.Empty;
	/// <summary>
	/// Stays empty unless the matching block assigns a localized text; charpaul, charbrock and the
	/// clone variants leave it empty, for example.
	/// </summary>
	public string description = string.Empty;
	
	/// <summary>
	/// Set true by the constructor for every name except dog and crate.
	/// </summary>
	public bool isChar;
	
	public string carryAnim = string.Empty;
	public string throwAnim = string.Empty;
	/// <summary>
	/// Set to name + "charge" (for example "charbanditcharge"), to another character's charge clip,
	/// to a gesture clip as for charshmeenis, or to a copy of chargeAnim as for charangelica. It
	/// stays empty when the block sets nothing.
	/// </summary>
	public string aiGrabAnim = string.Empty;
	
	
	/// <summary>
	/// Six skill-name slots. Blocks fill indices 0 to 3 and sometimes skip one; charsimon sets 0, 1
	/// and 3. Unassigned slots hold null, not an empty string, because the array is only allocated,
	/// so readers should expect null there.
	/// </summary>
	public string[] skillList = new string[6];
	/// <summary>
	/// Ten AI behaviour slots, all zero at allocation. The constructor sets slot 0 to
	/// GameObj.AIWALK, and blocks then replace slot 0 and often slot 1 with other GameObj AI
	/// constants. Indices 2 to 9 are never written here, so they stay 0.
	/// </summary>
	public int[] aiList = new int[10];
	/// <summary>
	/// The constructor gives every Item x = 2 and z = 1.5. No block assigns y, so it remains 0.
	/// Blocks widen or narrow x (from 1.6 for charricky up to 8 for charhanger) and sometimes z.
	/// </summary>
	public Vector3 aiAttackRange;
	/// <summary>
	/// Starts at 999 on every axis. Only chardick narrows it, setting y to 8 and leaving x and z at
	/// 999.
	/// </summary>
	public Vector3 aiRemoveRange = new Vector3(999, 999, 999);
	
	/// <summary>
	/// Has no initializer, but the constructor sets it to 30 before the name blocks run. Values
	/// assigned across the blocks run from 10 to 80.
	/// </summary>
	public int aiAttackPercent;
	/// <summary>
	/// Percentage fields keep these initializers unless a block overrides them. Values assigned in
	/// this file stay between 0 and 100; charraven sets aiBlockPercent to 100, and many early
	/// enemies set it to 0.
	/// </summary>
	public int aiBlockPercent = 30;
	public int aiWakePercent = 20;
	public int aiShootPercent = 10;
	
	/// <summary>
	/// Delay fields default to 0 and are raised only by specific blocks. aiChargeDelay and
	/// aiSuperDelay are set only by charbvulcrux (50 and 40), and the largest aiComboDelay is
	/// charbrock's 40.
	/// </summary>
	public int aiAttackDelay;
	public int aiChargeDelay;
	public int aiComboDelay;
	public int aiGestureDelay;
	public int aiSuperDelay;
	
	/// <summary>
	/// Stays 0 unless a block sets it: charbvulcrux and charbrock use 0.05 and charsmith uses 0.06.
	/// After all blocks have run, a value that is still 0 is replaced by walkSpeed.
	/// </summary>
	public float aiWalkSpeed;
	public int aiGrab;
	/// <summary>
	/// Serves only as a base for block adjustments: defaultWalkSpeed + 0.01 gives 0.11, and
	/// defaultWalkSpeed - 0.01 gives 0.09. Items whose block never touches walkSpeed keep the
	/// separate initializer of 0.07 instead.
	/// </summary>
	public float defaultWalkSpeed = 0.1f;
	/// <summary>
	/// Starts at 45, the same as trashHP. Blocks set it either from trashHP or midHP, or as a
	/// literal; 20 (charzambarboneclone) is the lowest value and 200 (charraven) the highest.
	/// </summary>
	public float aiHP = 45f;
	/// <summary>
	/// Changed only by chardick, which sets it to 3.
	/// </summary>
	public float aiSlideRatio = 1f;
	public float walkSpeed = 0.07f;
	
	/// <summary>
	/// Defaults to 100. charbvulcrux raises it to 150, and charbrock and charberfa raise it to 200.
	/// </summary>
	public int aiFallPoint = 100;
	
	/// <summary>
	/// This field and the selectors below hold GameObj constants. Most get S_ move constants, but
	/// some blocks assign AI constants instead; for example charvest gives aiCreativeAttack
	/// GameObj.AIROLL, and charsaberwuuf gives aiBallAttack GameObj.AI_DOUBLEJUMPFORWARD.
	/// </summary>
	public int aiAttack = GameObj.S_ATTACK;
	
	public int aiCounterAttack = GameObj.S_CHARGE;
	public int aiBallAttack = GameObj.S_COMBO;
	/// <summary>
	/// The default S_GESTURE survives only if the Item ends up with hasGesture true. Otherwise the
	/// check after the name blocks switches it to S_COMBO.
	/// </summary>
	public int aiCreativeAttack = GameObj.S_GESTURE;
	public int aiAntiAir = GameObj.S_ATTACK;
	public int aiAntiBall = GameObj.S_BLOCK;
	/// <summary>
	/// Defaults to 30. Blocks raise it to 40, 60 or 70. charbearwolf assigns 60 and then 35 within
	/// its block, and the later 35 is the value that remains.
	/// </summary>
	public int aiGrabPercent = 30;
	/// <summary>
	/// Defaults to 20. It is raised only for charmessenger (60), charenvoy (40) and charlord (30).
	/// </summary>
	public int aiRapidPercent = 20;
	
	//jump attacks
	public float jumpAttackOffsetY;
	
	/// <summary>
	/// Charge speed per axis. Across the blocks, chargeSpeedX ranges from 60 to 240. chargeSpeedY
	/// keeps 1500 unless a block sets 1200, 1800, 2100 or 2400.
	/// </summary>
	public float chargeSpeedX = 120f;
	public float chargeSpeedY = 1500f;
	
	/// <summary>
	/// Jump start velocity and gravity. Only charhanger changes gravity, multiplying the current
	/// value by 0.83, so -0.009 becomes about -0.00747.
	/// </summary>
	public float jumpVelY = 0.2f;
	public float jumpGravY = -0.009f;
	
	/// <summary>
	/// Defaults to 3. Blocks lower it to 2 or 1, while names whose block never sets it, such as
	/// charvest, charbrock or charjason_easy, keep 3.
	/// </summary>
	public int starCount = 3;
	
	/// <summary>
	/// Defaults to 2. charshishima, charbuffy and chargou set it to 30.
	/// </summary>
	public int flyKickFrame = 2;
	
	/// <summary>
	/// These fields are static, so all Items share them. They are read while each constructor runs,
	/// so a change at runtime affects only Items built afterwards; with the default of 45, trashHP
	/// - 10 gives 35. midHP (70) is used by charstella, charjulius and both charsphinx variants.
	/// </summary>
	public static int trashHP = 45;
	public static int midHP = 70;
	

	/// <summary>
	/// Configures the Item for one name. Defaults come first. Then each if-block compares the whole
	/// string exactly, with case mattering. All the compared names are different, so at most one
	/// block matches, and an unknown name keeps every default. The blocks are separate ifs, so
	/// their order relative to each other does not matter. The fix-ups at the end must stay after
	/// all of them, because they read what the blocks set. A null name throws at the StartsWith
	/// call, since displayName is copied from it.
	/// </summary>
	public Item (string name) {

			//resetting settings
	
			hasSuper = false;
			hasGesture = false;
			hasCharge = true;
			hasCombo = true;
			
			
			// Default AI slot 0. Most later blocks replace it.
			aiList[0] = GameObj.AIWALK;
			
			this.name = name;
			// Default reach shared by every name. Blocks that set only x, such as charpaul with
			// 3.5, keep this z of 1.5.
			aiAttackRange.x = 2f;
			aiAttackRange.z = 1.5f;
			aiAttackPercent = 30;
			
			// jumpAnim and lowAttackAnim come from the name; for example, "charsally" gives
			// "charsallyjump" and "charsallylowattack". Blocks for variants or borrowed clips
			// replace them, because a name like "charjason_easy" would otherwise produce
			// "charjason_easyjump".
			idleAnim = "charjimothyidle";
			jumpAnim = name + "jump";
			lowAttackAnim = name + "lowattack";
			
			// Derives the shown name. "charricky" loses its four-letter prefix to give "ricky" and
			// then "RICKY". "dog" has no prefix and becomes "DOG". "charjason_easy" becomes
			// "JASON_EASY". Blocks may overwrite this result later.
			displayName = name;
			
			isChar = true;

			if (displayName.StartsWith("char")) {
				displayName = displayName.Substring(4);
			}
			displayName = displayName.ToUpper();

			// dog gets a longer reach (4 instead of 2), a 40 percent attack chance, no idle clip,
			// and the attack GameObj.ST_DOGATTACK. It is also marked as not a character.
			if (name == "dog") {
				aiAttackRange.x = 4f;
				aiAttackPercent = 40;
				idleAnim = string.Empty;
				aiAttack =GameObj.ST_DOGATTACK;
				isChar = false;
			}
			// crate changes only isChar. All AI, movement and animation values stay at the
			// constructor defaults.
			if (name == "crate") {
				isChar = false;
		
			}
			
			// charsimon: aiHP becomes trashHP - 10, which is 35 with the default. Skill slot 2 is
			// skipped and stays null, while slot 3 holds the super move name to match hasSuper.
			if (name == "charsimon") {
				starCount = 2;
		
				
				aiHP = trashHP -10;
				aiList[0] = GameObj.AI_TRASHJUMPER;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("DOUBLE PUFFER KICK");
				skillList[1] = I2.Loc.ScriptLocalization.Get("PUFFER KICK");
				skillList[3] = I2.Loc.ScriptLocalization.Get("CHAMPION KICK");
				description = I2.Loc.ScriptLocalization.Get("After his flop game Girls V Bears he’s just chilled, grew a beard and had a drinking and watching cartoons addiction.");
				hasSuper = true;
			}
			// charvest keeps starCount 3 and the default aiList slot 0. Its creative attack
			// becomes an AI roll.
			if (name == "charvest") {
				aiList[1] = 0;
	
				aiHP =trashHP-10;
				aiCreativeAttack = GameObj.AIROLL;
			}
			
			// charcap shares charvest's 35 health and takes a trash-jumper AI with a jump as its
			// creative attack.
			if (name == "charcap") {
				aiHP = trashHP-10;
				aiList[0] = GameObj.AI_TRASHJUMPER;
				aiList[1] = 0;
				aiCreativeAttack = GameObj.AIJUMP;
			}
			// charmask keeps full trashHP (45) and doubles the default attack chance from 30 to
			// 60.
			if (name == "charmask") {
				aiList[1] = 0;
				
				aiHP = trashHP;
				aiAttackPercent = 60;
				aiCreativeAttack = GameObj.AIJUMP;
			}
			// charfatthug keeps 45 health and rolls as its creative attack. Its other settings are
			// defaults.
			if (name == "charfatthug") {
				aiList[1] = 0;
				
				
				aiHP = trashHP;
				
				aiCreativeAttack = GameObj.AIROLL;
				
			}
			
			// charjacket sets aiBlockPercent to 30, which equals the initializer, so its block
			// chance is unchanged.
			if (name == "charjacket") {
				aiList[1] = 0;
				aiHP = trashHP;
				aiBlockPercent = 30;
				aiCreativeAttack = GameObj.AIJUMP;
			}
			
			// charninja never blocks, attacks at 20 percent instead of 30, and waits 20 on
			// aiAttackDelay, with 35 health.
			if (name == "charninja") {
				aiList[1] = 0;
				aiHP = trashHP - 10;
				aiBlockPercent = 0;
				aiAttackPercent = 20;
				aiAttackDelay = 20;
				aiList[0] = GameObj.AI_TRASHJUMPER;
				aiCreativeAttack = GameObj.AIROLL;
			}
			
			// charricky walks at 0.11 (0.1 + 0.01), opens with a charge instead of the default
			// attack, and uses a tighter 1.6 by 1.4 reach. It keeps aiHP at 45 and sets only skill
			// slots 0 and 1.
			if (name == "charricky") {
				starCount = 1;	
				hasGesture = true;	
				walkSpeed = defaultWalkSpeed + 0.01f;
				aiAttack = GameObj.S_CHARGE;
				
				aiList[1] = GameObj.AI_EAGLE;
				aiAttackRange.x = 1.6f;
				aiAttackRange.z = 1.4f;
				
				
				aiBlockPercent = 0;
				
				aiAttackDelay = 20;
				
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("JUDO KICK");
				skillList[1] = I2.Loc.ScriptLocalization.Get("CHEEK SQUEEZE");
				description = I2.Loc.ScriptLocalization.Get("A horrible boy that has mastered the deadly face cheek squeeze. Ricky is looking for his long lost dad.");
			}
			
			// charsally has 35 health and walks at 0.11. Its shoot chance of 30 replaces the
			// default 10, and it pairs a trash-shooter AI in slot 0 with GameObj.AI_CRUSHINATOR in
			// slot 1.
			if (name == "charsally") {
				starCount = 1;	
				aiBlockPercent = 0;
				aiAttackDelay = 10;
				walkSpeed = defaultWalkSpeed + 0.01f;
				aiAttackPercent = 60;
				aiList[0] = GameObj.AI_TRASHSHOOTER;
				aiList[1] = GameObj.AI_CRUSHINATOR;
				aiHP = trashHP - 10;
				aiComboDelay = 20;
				aiShootPercent = 30;
				
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("SALLY SHOT");
				skillList[1] = I2.Loc.ScriptLocalization.Get("SALLY KICK");
				description = I2.Loc.ScriptLocalization.Get("Left school to train in hunting. Inventor of the Sally Kick and also carries a gun!");
				
			}
			
			// charpaul keeps the default health of 45 and sets no description, so description
			// stays empty. Its reach x is 3.5.
			if (name == "charpaul") {
				starCount = 1;	
				aiBlockPercent = 0;
				aiAttackRange.x = 3.5f;
				
				aiAttackPercent = 60;
				aiAttackDelay = 20;
				aiList[1] = GameObj.AI_NAMELESS;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("SPANNER RUSH");
				skillList[1] = I2.Loc.ScriptLocalization.Get("STOMACH PUNCH");
				
			}
			
			// chardick walks at 0.13 (0.1 + 0.03), slides at ratio 3, and is the only Item with a
			// narrowed removal range. It cannot charge or combo, and it borrows charricky's jump
			// and attack clips while its low attack clip stays "chardicklowattack".
			if (name == "chardick") {
				starCount = 1;	
				aiBlockPercent = 0;
				aiRemoveRange.y = 8f;
				walkSpeed = defaultWalkSpeed + 0.03f;
				aiSlideRatio = 3f;
				aiHP = trashHP - 10;
				aiCreativeAttack = GameObj.AIROLL;
				aiAttackRange.x = 2f;
				aiAttackRange.z = 3f;
				aiAttackPercent = 40;
				aiAttackDelay = 10;
				
				hasCharge = false;
				hasCombo = false;
				
				jumpAnim = "charrickyjump";
				attackAnim = "charrickyattack";
				
				
			}
			
			// charlouise walks at 0.09 (0.1 - 0.01), has 35 health, and has the short attack delay
			// of 5 with a reach of 4.
			if (name == "charlouise") {
				starCount = 1;	
				aiBlockPercent = 0;
				
				aiAttackRange.x = 4f;
				aiAttackPercent = 40;
				aiAttackDelay = 5;
				aiHP = trashHP - 10;
				aiList[1] = GameObj.AI_LORD;
				aiList[0] = GameObj.AI_TRASHJUMPER;
				
				walkSpeed = defaultWalkSpeed - 0.01f;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("HOCKEY STICK SLAP");
				skillList[1] = I2.Loc.ScriptLocalization.Get("BEETCH SLAP KICK");
				description = I2.Loc.ScriptLocalization.Get("A rebellious school girl who likes to skip lessons smoking in girls toilets. Also argues with adults a lot.");
			}
			// charpauline has 55 health (45 + 10) and is given its own idle clip in place of the
			// shared default. Both the ground and air super flags are enabled.
			if (name == "charpauline") {
				starCount = 2;	
				aiBlockPercent = 0;
				aiAttackRange.x = 1.8f;
				aiAttackRange.z = 1.5f;
				aiAttackPercent = 60;
				aiAttackDelay = 5;
				walkSpeed = defaultWalkSpeed + 0.01f;
				aiHP = trashHP + 10;
				hasSuper = true;
				hasAirSuper = true;
				
				hasGesture = true;
				aiAttack = GameObj.S_CHARGE;				
				aiList[1] = GameObj.AI_NAMELESS;
				idleAnim = "charpaulineidle";
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("BAULINE");
				skillList[1] = I2.Loc.ScriptLocalization.Get("ONE INCH PUNCH");
				skillList[2] = I2.Loc.ScriptLocalization.Get("SWALLOW KICK");
				description = I2.Loc.ScriptLocalization.Get("No one knows that office girl Pauline leads another life of superpowers and jujitsu. Her one inch punch is a speciality");
				
			}
			
			// chargillius assigns aiBlockPercent twice, 0 and then 20. The later line wins, so the
			// final block chance is 20.
			if (name == "chargillius") {
				starCount = 1;	
				aiBlockPercent = 0;
				aiHP = trashHP - 10;
				chargeSpeedX = 120f;
				aiAttackRange.x = 2.5f;
				aiAttackPercent = 30;
				aiAttackDelay = 10;
				aiBlockPercent = 20;
				aiList[1] = GameObj.AI_NAMELESS;
				
				aiAntiAir = GameObj.S_CHARGE;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("RUNNING BAT");
				skillList[1] = I2.Loc.ScriptLocalization.Get("THE BIG BOSH");
				description = I2.Loc.ScriptLocalization.Get("Makes a few quid from bounties when he can be bothered to get out of bed usually stays in playing LOL");
			}
			
			// chardindins also assigns aiBlockPercent twice and ends at 40. aiGrabAnim becomes
			// "chardindinscharge", the clip that charbitey also borrows.
			if (name == "chardindins") {
				starCount = 1;	
				aiBlockPercent = 0;
				aiHP = trashHP - 10;
				
				walkSpeed = defaultWalkSpeed - 0.01f;
				chargeSpeedX = 120f;
				aiAttackRange.x = 2.5f;
				aiAttackPercent = 60;
				aiAttackDelay = 10;
				aiBlockPercent = 40;
				aiAntiAir = GameObj.S_CHARGE;
				
				aiAttack = GameObj.S_CHARGE;
				
				walkAnim = "chardindinswalk";
				
				aiGrabAnim = name + "charge";
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("HEAD BUTT");
				skillList[1] = I2.Loc.ScriptLocalization.Get("DINDINS BITE");
				description = I2.Loc.ScriptLocalization.Get("Makes a few quid from bounties when he can be bothered to get out of bed usually stays in playing LOL");
			}
			
			// charbandit sets aiBlockPercent to 0 and then to 40, keeping the later 40. It uses
			// the trash-jumper AI with a grab clip of "charbanditcharge".
			if (name == "charbandit") {
				starCount = 1;	
				aiBlockPercent = 0;
				aiHP = trashHP - 10;
				
				walkSpeed = defaultWalkSpeed - 0.01f;
				chargeSpeedX = 120f;
				aiAttackRange.x = 2f;
				aiAttackPercent = 30;
				aiAttackDelay = 10;
				aiBlockPercent = 40;
				aiAntiAir = GameObj.S_CHARGE;
				
				aiList[0] = GameObj.AI_TRASHJUMPER;
				
				aiGrabAnim = name + "charge";
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("BELLY CHARGE");
				skillList[1] = I2.Loc.ScriptLocalization.Get("RUNNING GRAB");
				description = I2.Loc.ScriptLocalization.Get("Makes a few quid from bounties when he can be bothered to get out of bed usually stays in playing LOL");
			}
			
			// charbitey takes its whole walk, attack, low attack, jump, combo and charge clip set
			// from chardindins, replacing the name-derived jump and low attack clips. It also has
			// the long reach of 5.
			if (name == "charbitey") {
				starCount = 1;	
				aiBlockPercent = 0;
				aiHP = trashHP - 10;
				
				walkSpeed = defaultWalkSpeed - 0.01f;
				chargeSpeedX = 120f;
				aiAttackRange.x = 5f;
				aiAttackPercent = 30;
				aiAttackDelay = 10;
				aiBlockPercent = 40;
				aiList[1] = GameObj.AI_LORD;
				aiAttack = GameObj.S_CHARGE;
				
				aiAntiAir = GameObj.S_CHARGE;
				
				aiGrabAnim = "chardindinscharge";
				
				walkAnim = "chardindinswalk";
				attackAnim = "chardindinsattack";
				lowAttackAnim = "chardindinslowattack";
				jumpAnim = "chardindinsjump";
				comboAnim = "chardindinscombo";
				chargeAnim = "chardindinscharge";
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("FIREBALL");
				skillList[1] = I2.Loc.ScriptLocalization.Get("HURRICANE");
				skillList[2] = I2.Loc.ScriptLocalization.Get("BIG UPPERCUT");
				description = I2.Loc.ScriptLocalization.Get("Makes a few quid from bounties when he can be bothered to get out of bed usually stays in playing LOL");
				
			}
			
			// chartom keeps full trashHP (45), blocks at 40 percent, and uses the trash-shooter
			// AI.
			if (name == "chartom") {
				starCount = 1;	
				
				aiHP = trashHP;
				
				chargeSpeedX = 120f;
				
				aiAttackRange.x = 2.5f;
				aiAttackPercent = 30;
				aiAttackDelay = 10;
				aiBlockPercent = 40;
				aiAntiAir = GameObj.S_CHARGE;
				
				aiList[0] = GameObj.AI_TRASHSHOOTER;
				
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("CHUCK TORCH");
				skillList[1] = I2.Loc.ScriptLocalization.Get("RISING CROW");
				description = I2.Loc.ScriptLocalization.Get("Makes a few quid from bounties when he can be bothered to get out of bed usually stays in playing LOL");
				
				
			}
			// charjason_easy sets no starCount, so it keeps 3. Its clips are pointed at the
			// charjason names, because the name-derived ones would carry the "_easy" suffix.
			if (name == "charjason_easy") {
			
				aiHP = trashHP;
				
				chargeSpeedX = 120f;
				
				aiAttackRange.x = 2.5f;
				aiAttackPercent = 20;
				aiAttackDelay = 15;
				aiBlockPercent = 20;
				aiAntiAir = GameObj.S_CHARGE;
				
				aiList[0] = GameObj.AI_TRASHJUMPER;
				
				
				attackAnim = "charjasonattack";
				jumpAnim = "charjasonjump";
				lowAttackAnim = "charjasonlowattack";
				chargeAnim = "charjasoncharge";
				comboAnim = "charjasoncombo";
				skillList[0] = I2.Loc.ScriptLocalization.Get("FIREBALL");
				skillList[1] = I2.Loc.ScriptLocalization.Get("HURRICANE");
				skillList[2] = I2.Loc.ScriptLocalization.Get("BIG UPPERCUT");
				description = I2.Loc.ScriptLocalization.Get("Makes a few quid from bounties when he can be bothered to get out of bed usually stays in playing LOL");
			}
			// charjason has 55 health (45 + 10) and a 50 percent block chance. It pairs a
			// mid-jumper AI in slot 0 with GameObj.AI_BEARWOLF in slot 1.
			if (name == "charjason") {
				starCount = 1;	
				
				aiHP = trashHP + 10;
				
				chargeSpeedX = 120f;
				
				aiAttackRange.x = 2.5f;
				aiAttackPercent = 40;
				aiAttackDelay = 10;
				aiBlockPercent = 50;
				aiList[1] = GameObj.AI_BEARWOLF;
				aiAntiAir = GameObj.S_CHARGE;
				
				aiList[0] = GameObj.AI_MIDJUMPER;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("REAPERS RUSH");
				skillList[1] = I2.Loc.ScriptLocalization.Get("SCYTHE CHOP");
				description = I2.Loc.ScriptLocalization.Get("Makes a few quid from bounties when he can be bothered to get out of bed usually stays in playing LOL");
				
			}
			
			// charbrown sets walkSpeed to the literal 0.035 rather than a value derived from
			// defaultWalkSpeed. It has 50 health and borrows charsally's jump clip.
			if (name == "charbrown") {
				starCount = 1;	
				aiBlockPercent = 0;
				aiAttackRange.x = 3.5f;
				aiAttackRange.z = 1.8f;
				aiAttackPercent = 40;
				aiAttackDelay = 16;
				walkSpeed = 0.035f;
				aiList[1] = 0;	
				
				jumpAnim = "charsallyjump";
				
				aiCreativeAttack = GameObj.AIROLL;
				
				aiHP = 50f;
				
			}
			
			// charpolice replaces the prefix-stripped display name with a literal. That literal is
			// still upper-cased before the localization lookup at the end.
			if (name == "charpolice") {
				displayName = "officer jones";
				
				starCount = 1;	
				
				aiHP = trashHP ;
				
				chargeSpeedX = 150f;
				
				aiAttackRange.x = 2f;
				aiAttackPercent = 30;
				aiAttackDelay = 20;
				aiBlockPercent = 40;
				aiComboDelay = 20;
				aiShootPercent = 30;
				aiList[0] = GameObj.AI_TRASHSHOOTER;
				aiAntiAir = GameObj.S_CHARGE;
				
				
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("SIDE ARMS");
				skillList[1] = I2.Loc.ScriptLocalization.Get("DOUBLE BOOTER");
				description = I2.Loc.ScriptLocalization.Get("Makes a few quid from bounties when he can be bothered to get out of bed usually stays in playing LOL");
			}
			
			// charzambarbone keeps trashHP (45) and combines the trash-jumper AI in slot 0 with
			// GameObj.AI_BEARWOLF in slot 1.
			if (name == "charzambarbone") {
				starCount = 1;	
				
				aiHP = trashHP;
				
				chargeSpeedX = 120f;
				
				aiAttackRange.x = 2.5f;
				aiAttackPercent = 40;
				aiAttackDelay = 10;
				aiBlockPercent = 40;
				aiAntiAir = GameObj.S_CHARGE;
				aiList[0] = GameObj.AI_TRASHJUMPER;
				aiList[1] = GameObj.AI_BEARWOLF;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("SKELETAL STAB");
				skillList[1] = I2.Loc.ScriptLocalization.Get("SHIELD BASH");
				description = I2.Loc.ScriptLocalization.Get("Makes a few quid from bounties when he can be bothered to get out of bed usually stays in playing LOL");
			}
			
			// charzambarboneclone has aiHP 20. The low-health check after the blocks therefore
			// overrides its block chance of 40 to 0. It keeps starCount 3 and uses the
			// charzambarbone clips.
			if (name == "charzambarboneclone") {
				aiHP = 20f;
				
				
				chargeSpeedX = 120f;
				
				aiAttackRange.x = 2.5f;
				aiAttackPercent = 30;
				aiAttackDelay = 10;
				aiBlockPercent = 40;
				aiAntiAir = GameObj.S_CHARGE;
				
				attackAnim = "charzambarboneattack";
				lowAttackAnim = "charzambarbonelowattack";
				jumpAnim = "charzambarbonejump";
				chargeAnim = "charzambarbonecharge";
				comboAnim = "charzambarbonecombo";
				
			}
			
			// charangelica must set chargeAnim before copying it into aiGrabAnim. If the two lines
			// swapped places, aiGrabAnim would copy the empty string.
			if (name == "charangelica") {
				starCount = 2;	
				
				hasAirCombo = true;
				
				aiBlockPercent = 15;
				
				walkSpeed = defaultWalkSpeed + 0.01f;
				aiAttackPercent = 10;
				aiAttackDelay = 20;
				aiHP = trashHP ;
				
				
				chargeAnim = "charangelicacharge2";
				aiGrabAnim = chargeAnim;
				
				aiList[0] = GameObj.AI_MIDSHOOTER;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("ANGEL TORPEDO");
				skillList[1] = I2.Loc.ScriptLocalization.Get("ANGELIC D.D.T.");
				description = I2.Loc.ScriptLocalization.Get("Left school to train in hunting. Inventor of the Sally Kick and also carries a gun!");
			}
			
			
			// charshishima moves its jump attack down by 3 and uses fly-kick frame 30 instead of
			// 2. Its charge speed x is 180.
			if (name == "charshishima") {
				starCount = 1;	
				aiBlockPercent = 15;
				
				chargeSpeedX = 180f;
				
				aiAttackRange.x = 4f;
				aiAttackPercent = 10;
				flyKickFrame = 30;
				aiAttackDelay = 20;
				aiHP = trashHP;
				aiList[0] = GameObj.AI_MIDBOSS;
				jumpAttackOffsetY = -3f;
				walkSpeed = defaultWalkSpeed + 0.01f;
				
				aiGrabAnim = name + "charge";
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("TELEPORT ATTACK");
				skillList[1] = I2.Loc.ScriptLocalization.Get("SAPPORO SUPLEX");
				description = I2.Loc.ScriptLocalization.Get("Once the king of Rhun many centuries ago, now a minion of Death");
				
			}
			
			// chartoby has 50 health (45 + 5), walks at 0.11, and has both gesture and super, so
			// its default gesture creative attack survives.
			if (name == "chartoby") {
				hasGesture = true;
				hasSuper = true;
				
				starCount = 2;	
				
				aiBlockPercent = 15;
				chargeSpeedX = 120f;
				aiAttackRange.x = 3f;
				aiAttackPercent = 15;
				aiAttackDelay = 15;
				aiHP = trashHP+5;
				walkSpeed = defaultWalkSpeed + 0.01f;
				
				jumpAttackOffsetY = -3f;
				
				
				aiList[0] = GameObj.AI_MIDBOSS;
				
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("ARROWS");
				skillList[1] = I2.Loc.ScriptLocalization.Get("JACK KNIFE");
				skillList[2] = I2.Loc.ScriptLocalization.Get("FIRE PUNCH");
				skillList[3] = I2.Loc.ScriptLocalization.Get("TORNADO");
				description = I2.Loc.ScriptLocalization.Get("Once the king of Rhun many centuries ago, now a minion of Death");
				
			}
			
			// charclementine walks slower at 0.09, with its own walk clip. It pairs a mid-shooter
			// AI with GameObj.AI_JACOB in slot 1.
			if (name == "charclementine") {
				starCount = 2;	
				aiBlockPercent = 10;
				hasSuper = true;
				hasGesture = true;
				chargeSpeedX = 120f;
				aiAttackRange.x = 4f;
				aiAttackPercent = 15;
				aiAttackDelay = 15;
				aiHP = trashHP;
				
				aiList[0] = GameObj.AI_MIDSHOOTER;
				aiList[1] = GameObj.AI_JACOB;
				
				walkSpeed = defaultWalkSpeed - 0.01f;
				walkAnim = "charclementinewalk";
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("HOLY BALL");
				skillList[1] = I2.Loc.ScriptLocalization.Get("HOLY FORCE");
				skillList[2] = I2.Loc.ScriptLocalization.Get("DEVINE DRILL");
				skillList[3] = I2.Loc.ScriptLocalization.Get("ARMY OF DAMNED");
				description = I2.Loc.ScriptLocalization.Get("Once the king of Rhun many centuries ago, now a minion of Death");
			}
			
			// charjimothy_easy has 40 health (45 - 5) and keeps the default AI slot 0 and
			// starCount 1. Its clips point at the charjimothy names.
			if (name == "charjimothy_easy") {
				
				starCount = 1;	
				aiHP = trashHP -5;
				aiAttackRange.x = 2f;
				hasAirCombo = true;
				hasGesture = true;
				
				aiGrabAnim = "charjimothycharge";
				
				attackAnim = "charjimothyattack";
				lowAttackAnim = "charjimothylowattack";
				jumpAnim = "charjimothyjump";
				comboAnim = "charjimothycombo";
				chargeAnim = "charjimothycharge";
				gestureAnim = "charjimothygesture";
				
			}
			
			// charjimothy uses the literal health 40 and has the fastest charge x of any block,
			// 210. It leaves description empty.
			if (name == "charjimothy") {
				starCount = 1;	
			
				
				aiList[0] = GameObj.AI_MIDBOSS;
				
				aiHP = 40f;
				
				hasAirCombo = true;
				
				chargeSpeedX = 210f;
				
				aiGrabAnim = name + "charge";
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("TORNADO");
				skillList[1] = I2.Loc.ScriptLocalization.Get("JUDO CHUCK");
			
			}
			
			// charmacabre borrows chargou's walk clip and uses a combo as its creative attack,
			// with 40 health.
			if (name == "charmacabre") {
				starCount = 1;	
				
				aiAttackRange.x = 3f;
				aiAttackPercent = 25;
				aiBlockPercent = 20;
				aiAttackDelay = 10;
				walkSpeed = defaultWalkSpeed + 0.01f;
				walkAnim = "chargouwalk";
				
				aiHP = 40f;
				
				aiCreativeAttack = GameObj.S_COMBO;
				
				aiList[0] = GameObj.AI_MACABRE;
				
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("FLYING CHOP");
				skillList[1] = I2.Loc.ScriptLocalization.Get("FLYING NECK THROW");
			}
			
			// charbishopclone keeps starCount 3 and raises the jump attack offset by only 1. Its
			// clips point at the charbishop names.
			if (name == "charbishopclone") {
				hasGesture = true;
				hasAirCombo = true;
				jumpAttackOffsetY = -1f;
				
				aiHP = 40f;
				
				chargeSpeedX = 60f;
				
				aiAttackRange.x = 3f;
				aiAttackPercent = 20;
				aiAttackDelay = 10;
				aiBlockPercent = 20;
				aiAntiAir = GameObj.S_CHARGE;
				hasGesture = true;
				
				attackAnim = "charbishopattack";
				lowAttackAnim = "charbishoplowattack";
				jumpAnim = "charbishopjump";
				comboAnim = "charbishopcombo";
				chargeAnim = "charbishopcharge";
				gestureAnim = "charbishopgesture";
				
				aiList[0] = GameObj.AI_MIDBOSS;
			
			}
			
			// charbishop raises chargeSpeedY to 2100 while lowering chargeSpeedX to 60.
			if (name == "charbishop") {
				starCount = 2;	
				hasSuper = true;
				hasGesture = true;
				hasAirCombo = true;
				
				
				aiHP = 40f;
				
				chargeSpeedX = 60f;
				chargeSpeedY = 2100f;
				
				aiAttackRange.x = 3f;
				aiAttackPercent = 20;
				aiAttackDelay = 10;
				aiBlockPercent = 20;
				aiAntiAir = GameObj.S_CHARGE;
				hasGesture = true;
				
				aiList[0] = GameObj.AI_MIDSHOOTER;
				aiList[1] = GameObj.AI_CRUSHINATOR;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("ARROWS");
				skillList[1] = I2.Loc.ScriptLocalization.Get("GRENADES");
				skillList[2] = I2.Loc.ScriptLocalization.Get("SNEAKY ROLL");
				skillList[3] = I2.Loc.ScriptLocalization.Get("DECOY");
				description = I2.Loc.ScriptLocalization.Get("Makes a few quid from bounties when he can be bothered to get out of bed usually stays in playing LOL");
			}
			
			// charstella uses midHP (70) for health and keeps the default block chance of 30,
			// because it does not set one.
			if (name == "charstella") {
				starCount = 2;	
				hasSuper = true;
				hasGesture = true;
				
				chargeSpeedX = 120f;
				aiAttackRange.x = 3f;
				aiAttackPercent = 20;
				aiAttackDelay = 10;
				aiHP = midHP;
				walkSpeed = defaultWalkSpeed + 0.01f;
				
				aiList[0] = GameObj.AI_MIDSHOOTER;
				aiList[1] = GameObj.AI_MESSENGER;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("LAMA SAGITTALE");
				skillList[1] = I2.Loc.ScriptLocalization.Get("PROEIZIONE");
				skillList[2] = I2.Loc.ScriptLocalization.Get("COLPO AFFILATO");
				skillList[3] = I2.Loc.ScriptLocalization.Get("RUOTA DELLA SPADA");
				description = I2.Loc.ScriptLocalization.Get("Once the king of Rhun many centuries ago, now a minion of Death");
			}
			
			// charjulius also has 70 health. It pairs a mid-boss AI with GameObj.AI_MESSENGER in
			// slot 1.
			if (name == "charjulius") {
				starCount = 2;	
				hasSuper = true;
				
				hasGesture = true;
				aiHP = midHP;
				
				chargeSpeedX = 180f;
				
				aiAttackRange.x = 3f;
				aiAttackPercent = 20;
				aiAttackDelay = 10;
				aiBlockPercent = 30;
				aiAntiAir = GameObj.S_CHARGE;
				hasGesture = true;
				
				aiList[0] = GameObj.AI_MIDBOSS;
				aiList[1] = GameObj.AI_MESSENGER;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("DRAGONS GAMBIT");
				skillList[1] = I2.Loc.ScriptLocalization.Get("LIGHTNING");
				skillList[2] = I2.Loc.ScriptLocalization.Get("RUNNING SLASH");
				skillList[3] = I2.Loc.ScriptLocalization.Get("AWE STRIKE");
				description = I2.Loc.ScriptLocalization.Get("Makes a few quid from bounties when he can be bothered to get out of bed usually stays in playing LOL");
			}
			
			
			// charsaberwuuf has 120 health. It uses a combo for the counter, creative and
			// anti-ball selectors, a low attack against air, and the AI constant
			// AI_DOUBLEJUMPFORWARD as its ball attack.
			if (name == "charsaberwuuf") {
				starCount = 2;	
				hasSuper = true;
				
				chargeSpeedX = 180f;
				
				aiAttackRange.x = 3f;
				aiAttackPercent = 20;
				aiAttackDelay = 5;
				aiBlockPercent = 30;
				aiCounterAttack = GameObj.S_COMBO;
				
				aiGrabAnim = name + "charge";
				
				aiCreativeAttack = GameObj.S_COMBO;
				aiBallAttack = GameObj.AI_DOUBLEJUMPFORWARD;
				aiAntiBall = GameObj.S_COMBO;
				aiAntiAir = GameObj.S_LOWATTACK;
				aiHP = 120f;
				
				walkSpeed = defaultWalkSpeed + 0.01f;
				walkAnim = "charsaberwuufwalk";
				
				aiList[0] = GameObj.AI_MIDJUMPER;
				aiList[1] = GameObj.AI_NAMELESS;
				
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("TAIL ATTACK");
				skillList[1] = I2.Loc.ScriptLocalization.Get("DINNER BITE");
				skillList[3] = I2.Loc.ScriptLocalization.Get("SUPER WUUFER");
				description = I2.Loc.ScriptLocalization.Get("Once the king of Rhun many centuries ago, now a minion of Death");
			}
			
			// charsphinx_easy keeps starCount 3, uses a mid-shooter AI, and points every attack
			// clip at the charsphinx names.
			if (name == "charsphinx_easy") {
				
				hasSuper = true;
				
				hasGesture = true;
				
				hasAirCombo = true;
				
				
				chargeSpeedX = 60f;
				
				aiAttackRange.x = 4f;
				aiAttackPercent = 20;
				aiAttackDelay = 5;
				aiHP = midHP;
				
				aiList[0] = GameObj.AI_MIDSHOOTER;
				
				attackAnim = "charsphinxattack";
				jumpAnim = "charsphinxjump";
				lowAttackAnim = "charsphinxlowattack";
				comboAnim = "charsphinxcombo";
				chargeAnim = "charsphinxcharge";
				gestureAnim = "charsphinxgesture";
				superAnim = "charsphinxsuper";
				
				walkAnim = "chargouwalk";
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("SHADOW FIRE");
				skillList[1] = I2.Loc.ScriptLocalization.Get("SHADOW KICK");
				skillList[2] = I2.Loc.ScriptLocalization.Get("DEMON FIST");
				skillList[3] = I2.Loc.ScriptLocalization.Get("NIGHTMARE");
				description = I2.Loc.ScriptLocalization.Get("Once the king of Rhun many centuries ago, now a minion of Death");
			}
			
			
			// charsphinx shares the easy variant's stats but uses GameObj.AI_RAVEN and its own
			// clips.
			if (name == "charsphinx") {
				starCount = 2;	
				
				hasSuper = true;
				
				hasGesture = true;
				
				hasAirCombo = true;
				
				
				chargeSpeedX = 60f;
				
				aiAttackRange.x = 4f;
				aiAttackPercent = 20;
				aiAttackDelay = 5;
				aiHP = midHP;
				aiList[0] = GameObj.AI_RAVEN;
				walkAnim = "chargouwalk";
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("SHADOW FIRE");
				skillList[1] = I2.Loc.ScriptLocalization.Get("EMPEROR DRILL");
				skillList[2] = I2.Loc.ScriptLocalization.Get("DEMON FIST");
				skillList[3] = I2.Loc.ScriptLocalization.Get("NIGHTMARE STRIKE");
				description = I2.Loc.ScriptLocalization.Get("Once the king of Rhun many centuries ago, now a minion of Death");
			}
			
			// charbvulcrux replaces the derived "BVULCRUX" with a longer literal display name. It
			// sets aiWalkSpeed to 0.05, so the fallback to walkSpeed (0.09 here) after the blocks
			// does not apply. It also has 150 health and fall point 150.
			if (name == "charbvulcrux") {
				starCount = 2;	
				walkSpeed = defaultWalkSpeed - 0.01f;
				aiWalkSpeed = 0.05f;
				hasSuper = true;
				
				aiAttackRange.x = 3f;
				aiAttackPercent = 30;
				aiAttackDelay = 16;
				aiBlockPercent = 40;
				aiWakePercent = 60;
				aiCreativeAttack = GameObj.S_COMBO;
				
				aiChargeDelay = 50;
				aiSuperDelay = 40;
				aiComboDelay = 30;
				
				aiList[0] = GameObj.AIBVULCRUX;
				aiList[1] = GameObj.AI_BEARWOLF;
				
				aiHP = 150f;
				
				displayName = "THE BVULCRUX";
				
				aiFallPoint = 150;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("JUDO KICK");
				skillList[1] = I2.Loc.ScriptLocalization.Get("BVUL STAMP");
				skillList[3] = I2.Loc.ScriptLocalization.Get("BVUL FLAME");
				description = I2.Loc.ScriptLocalization.Get("He who's name is impossible to pronounce. A pub fighter who enjoys a good curry and going on adventures, quite friendly for a giant thug.");
				
			}
			
			// charbrock sets no starCount, so it keeps 3. It has 180 health and fall point 200,
			// and its literal display name replaces the derived "BROCK".
			if (name == "charbrock") {
				walkSpeed = defaultWalkSpeed - 0.01f;
				
				aiAttackRange.x = 5f;
				aiAttackPercent = 30;
				aiAttackDelay = 15;
				aiComboDelay = 40;
				
				aiBlockPercent = 40;
				aiWakePercent = 60;
				
				aiWalkSpeed = 0.05f;
				
				aiHP = 180f;
				
				aiFallPoint = 200;
				
				aiList[0] = GameObj.AI_BROCK;
				aiList[1] = GameObj.AI_BEARWOLF;
				
				displayName = "THE BROCK";
				walkAnim = "charbrockwalk";
				aiGrabAnim = name + "charge";
				
				aiCreativeAttack = GameObj.S_COMBO;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("LONG CHAIN");
				skillList[1] = I2.Loc.ScriptLocalization.Get("HAIR GRAB");
				
			}
			
			// charfrank_easy has charge speeds of 240 by 1500 and 130 health. Its clips are
			// pointed at the charfrank names.
			if (name == "charfrank_easy") {
				
				walkSpeed = defaultWalkSpeed - 0.01f;
				hasSuper = true;
				hasGesture = true;
				chargeSpeedX = 240f;
				chargeSpeedY = 1500f;
				
				aiAttackRange.x = 4f;
				aiAttackPercent = 50;
				aiAttackDelay = 5;
				
				aiHP = 130f;
				
				attackAnim = "charfrankattack";
				jumpAnim = "charfrankjump";
				lowAttackAnim = "charfranklowattack";
				comboAnim = "charfrankcombo";
				chargeAnim = "charfrankcharge";
				gestureAnim = "charfrankgesture";
				superAnim = "charfranksuper";
				
				
				aiList[0] = GameObj.AI_MIDBOSS;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("BIG BOSH");
				skillList[1] = I2.Loc.ScriptLocalization.Get("THE BIG BEAT");
				description = I2.Loc.ScriptLocalization.Get("Once the king of Rhun many centuries ago, now a minion of Death");
				
			}
			
			// charfrank shares the easy stats but uses the bear-wolf AI and the name-derived grab
			// clip "charfrankcharge".
			if (name == "charfrank") {
				walkSpeed = defaultWalkSpeed - 0.01f;
				
				hasSuper = true;
				hasGesture = true;
				chargeSpeedX = 240f;
				chargeSpeedY = 1500f;
				
				aiAttackRange.x = 4f;
				aiAttackPercent = 50;
				aiAttackDelay = 5;
				
				aiHP = 130f;
				
				aiGrabAnim = name + "charge";
				
				
				aiList[0] = GameObj.AI_BEARWOLF;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("STOMP");
				skillList[1] = I2.Loc.ScriptLocalization.Get("SUPLEX");
				skillList[2] = I2.Loc.ScriptLocalization.Get("FATTY BAT");
				skillList[3] = I2.Loc.ScriptLocalization.Get("WHIRLWIND");
				description = I2.Loc.ScriptLocalization.Get("Once the king of Rhun many centuries ago, now a minion of Death");
				
			}
			
			// charduberry_easy keeps starCount 3, while charduberry below sets 2. Otherwise the
			// two differ mainly in AI slot 0, the wake chance and the clip names.
			if (name == "charduberry_easy") {
				
				hasSuper = true;
				
				aiHP = 140f;
				
				chargeSpeedX = 60f;
				
				aiAttackRange.x = 3f;
				aiAttackPercent = 30;
				aiAttackDelay = 10;
				aiBlockPercent = 20;
				aiBallAttack = GameObj.S_COMBO;
				aiAntiAir = GameObj.S_CHARGE;
				hasGesture = true;
				
				aiList[0] = GameObj.AI_MIDSHOOTER;
				
				attackAnim = "charduberryattack";
				jumpAnim = "charduberryjump";
				lowAttackAnim = "charduberrylowattack";
				comboAnim = "charduberrycombo";
				chargeAnim = "charduberrycharge";
				gestureAnim = "charduberrygesture";
				superAnim = "charduberrysuper";
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("FIREBALL");
				skillList[1] = I2.Loc.ScriptLocalization.Get("HURRICANE");
				skillList[2] = I2.Loc.ScriptLocalization.Get("BIG UPPERCUT");
				description = I2.Loc.ScriptLocalization.Get("Makes a few quid from bounties when he can be bothered to get out of bed usually stays in playing LOL");
			}
			// charduberry adds a wake chance of 60 and a fourth skill slot that charduberry_easy
			// does not have.
			if (name == "charduberry") {
				starCount = 2;	
				hasSuper = true;
				
				aiHP = 140f;
				
				chargeSpeedX = 60f;
				
				aiAttackRange.x = 3f;
				aiAttackPercent = 30;
				aiAttackDelay = 10;
				aiBlockPercent = 20;
				aiWakePercent = 60;
				aiBallAttack = GameObj.S_COMBO;
				aiAntiAir = GameObj.S_CHARGE;
				hasGesture = true;
				
				aiList[0] = GameObj.AI_EAGLE;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("FIREBALL");
				skillList[1] = I2.Loc.ScriptLocalization.Get("HURRICANE");
				skillList[2] = I2.Loc.ScriptLocalization.Get("BIG UPPERCUT");
				skillList[3] = I2.Loc.ScriptLocalization.Get("SUPER FIREBALL");
				description = I2.Loc.ScriptLocalization.Get("Makes a few quid from bounties when he can be bothered to get out of bed usually stays in playing LOL");
			}
			
			// charjennifer_easy walks at 0.11. Because it has no gesture flag, its S_COMBO
			// creative attack is already what the gesture fallback would choose.
			if (name == "charjennifer_easy") {
				
				chargeSpeedX = 180f;
				aiAttackRange.x = 3f;
				aiAttackPercent = 30;
				aiBlockPercent = 40;
				aiAttackDelay = 10;
				walkSpeed = defaultWalkSpeed + 0.01f;
				
				aiHP = 100f;
				aiAntiAir = GameObj.S_CHARGE;
				
				aiBallAttack = GameObj.S_COMBO;
				aiCreativeAttack = GameObj.S_COMBO;
				
				comboAnim = "charjennifercombo";
				attackAnim = "charjenniferattack";
				chargeAnim = "charjennifercharge";
				lowAttackAnim = "charjenniferlowattack";
				
				jumpAnim = "charjenniferjump";
				
				aiList[0] = GameObj.AI_MIDJUMPER;
				skillList[0] = I2.Loc.ScriptLocalization.Get("FLYING CHOP");
				skillList[1] = I2.Loc.ScriptLocalization.Get("FLYING NECK THROW");
				
			}
			
			// charjennifer sets walkSpeed to exactly defaultWalkSpeed (0.1). Skill slot 3 is a
			// literal string rather than a lookup, so it does not follow the active language.
			if (name == "charjennifer") {
				starCount = 2;	
				
				chargeSpeedX = 180f;
				aiAttackRange.x = 3f;
				aiAttackPercent = 30;
				aiBlockPercent = 40;
				aiAttackDelay = 10;
				walkSpeed = defaultWalkSpeed;
				
				aiHP = 100f;
				aiAntiAir = GameObj.S_CHARGE;
				
				aiBallAttack = GameObj.S_COMBO;
				aiCreativeAttack = GameObj.S_COMBO;
				
				hasSuper = true;
				
				aiList[0] = GameObj.AI_LORD;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("HOOTER");
				skillList[1] = I2.Loc.ScriptLocalization.Get("FLYING BARGE");
				skillList[3] = "飞天脚";
			
			}
			
			// charberfa has both gesture and super, so its S_GESTURE creative attack survives the
			// fallback. Its literal display name replaces the derived "BERFA".
			if (name == "charberfa") {
				aiAttackRange.x = 3f;
				aiAttackPercent = 30;
				aiAttackDelay = 10;
				aiBlockPercent = 40;
				
				hasGesture = true;
				hasSuper = true;
				
				aiHP = 180f;
				aiFallPoint = 200;
				aiList[0] = GameObj.AI_BERFA;
				displayName = "BIG BERFA";
				
				aiWakePercent = 60;
				aiComboDelay = 30;
				aiGestureDelay = 20;
				aiBallAttack = GameObj.S_COMBO;
				aiCreativeAttack = GameObj.S_GESTURE;
				
				aiGrabAnim = name + "charge";
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("BIG RUN");
				skillList[1] = I2.Loc.ScriptLocalization.Get("BIG SLAP");
				skillList[2] = I2.Loc.ScriptLocalization.Get("SPINNING BIRD KICK");
				skillList[3] = I2.Loc.ScriptLocalization.Get("THOUSAND FOOT SLAP");
				description = I2.Loc.ScriptLocalization.Get("A ruffian that recruits naughty girls and hangs out in dark alleys beating up boys just for fun");
			}
			
			// chareagle has 180 health and a combo delay of 10, and it borrows chargou's walk
			// clip.
			if (name == "chareagle") {
				hasSuper = true;
				
				aiHP = 180f;
				
				chargeSpeedX = 60f;
				
				aiAttackRange.x = 3f;
				aiAttackPercent = 35;
				aiAttackDelay = 10;
				aiBlockPercent = 40;
				aiComboDelay = 10;
				aiBallAttack = GameObj.S_COMBO;
				aiWakePercent = 60;
				aiAntiAir = GameObj.S_CHARGE;
				hasGesture = true;
				
				
				
				
				walkAnim = "chargouwalk";
				
				
				aiList[0] = GameObj.AI_EAGLE;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("FIREBALL");
				skillList[1] = I2.Loc.ScriptLocalization.Get("HURRICANE");
				skillList[2] = I2.Loc.ScriptLocalization.Get("BIG UPPERCUT");
				skillList[3] = I2.Loc.ScriptLocalization.Get("SUPER FIREBALL");
				description = I2.Loc.ScriptLocalization.Get("Makes a few quid from bounties when he can be bothered to get out of bed usually stays in playing LOL");
				
			}
			
			// charhanger_easy points its clips at the charhanger names. Its gesture flag keeps
			// S_GESTURE valid for the anti-air and counter selectors.
			if (name == "charhanger_easy") {
				
				aiAttackRange.x = 7f;
				aiAttackRange.z = 2f;
				aiAttackPercent = 12;
				aiAttackDelay = 10;
				aiBlockPercent = 25;
				
				walkSpeed = defaultWalkSpeed - 0.01f;
				
				hasGesture = true;
				aiBallAttack = GameObj.S_COMBO;
				aiAntiBall = GameObj.S_LOWATTACK;
				aiAntiAir = GameObj.S_GESTURE;
				aiCounterAttack = GameObj.S_GESTURE;
				
				aiGrabAnim = "charhangercharge";
				
				aiCreativeAttack = GameObj.S_LOWATTACK;
				
				attackAnim = "charhangerattack";
				jumpAnim = "charhangerjump";
				lowAttackAnim = "charhangerlowattack";
				comboAnim = "charhangercombo";
				chargeAnim = "charhangercharge";
				superAnim = "charhangersuper";
				
				aiHP = 120f;
				
				
				aiList[0] = GameObj.AI_MIDSHOOTER;
				
			}
			
			// charhanger has the widest reach of all blocks, 8 by 2. Its gravity is scaled from
			// the current value, so this line depends on the jumpGravY initializer of -0.009.
			if (name == "charhanger") {
				starCount = 2;	
				aiAttackRange.x = 8f;
				aiAttackRange.z = 2f;
				aiAttackPercent = 35;
				aiAttackDelay = 8;
				aiBlockPercent = 25;
				walkSpeed = defaultWalkSpeed - 0.01f;
				
				aiWakePercent = 60;
				
				hasSuper = true;
				hasAirSuper = true;
				
				hasGesture = true;
				aiBallAttack = GameObj.S_COMBO;
				aiAntiBall = GameObj.S_LOWATTACK;
				aiAntiAir = GameObj.S_GESTURE;
				aiCounterAttack = GameObj.S_GESTURE;
				
				aiGrabAnim = name + "charge";
				
				aiCreativeAttack = GameObj.AIJUMP;
				jumpGravY *= 0.83f;
				
				
				aiHP = 120f;
				
				aiList[0] = GameObj.AI_HANGER;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("EARTHQUAKE");
				skillList[1] = I2.Loc.ScriptLocalization.Get("SONIC BOOM");
				skillList[2] = I2.Loc.ScriptLocalization.Get("ROBO CHUCK");
				skillList[3] = I2.Loc.ScriptLocalization.Get("KAMIKAZE JET");
				
				
			}
			
			
			// charromario pairs the low charge x of 60 with the raised charge y of 2100, and it
			// uses a 60 percent attack chance.
			if (name == "charromario") {
				
				hasSuper = true;
				hasGesture = true;
				
				chargeSpeedX = 60f;
				chargeSpeedY = 2100f;
				aiAttackRange.x = 4f;
				aiAttackPercent = 60;
				aiAttackDelay = 5;
				aiWakePercent = 60;
				aiHP = 120f;
				walkSpeed = defaultWalkSpeed - 0.01f;
				aiAntiBall = GameObj.S_CHARGE;
				aiAntiAir = GameObj.S_LOWATTACK;
				
				aiList[0] = GameObj.AI_NAMELESS;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("BOUNCY BALL");
				skillList[1] = I2.Loc.ScriptLocalization.Get("STOMP");
				skillList[2] = I2.Loc.ScriptLocalization.Get("SWALLOW KICK");
				skillList[3] = I2.Loc.ScriptLocalization.Get("SUPER ROMARIO");
				
				description = I2.Loc.ScriptLocalization.Get("Once the king of Rhun many centuries ago, now a minion of Death");
			}
			
			// chardamien has the lowest chargeSpeedY set by any block, 1200, together with a
			// charge x of 240.
			if (name == "chardamien") {
				hasSuper = true;
				
				chargeSpeedX = 240f;
				chargeSpeedY = 1200f;
				
				aiAttackRange.x = 4f;
				aiAttackPercent = 30;
				
				aiWakePercent = 60;
				aiAttackDelay = 5;
				aiBlockPercent = 20;
				aiAntiAir = GameObj.S_LOWATTACK;
				aiBallAttack = GameObj.S_COMBO;
				aiCreativeAttack = GameObj.S_CHARGE;
				aiAntiBall = GameObj.S_CHARGE;
				
				aiHP = 120f;
				walkSpeed = defaultWalkSpeed - 0.01f;
				walkAnim = "chardamienwalk";
				
				aiList[0] = GameObj.AI_JACOB;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("VOODOO DUST");
				skillList[1] = I2.Loc.ScriptLocalization.Get("VOODOO HOOK");
				skillList[3] = I2.Loc.ScriptLocalization.Get("VOODOO NIGHTMARE");
				description = I2.Loc.ScriptLocalization.Get("Once the king of Rhun many centuries ago, now a minion of Death");
			}
			
			// charoldben keeps the default block chance of 30 and sets 130 health, using the
			// GameObj.AI_JACOB AI.
			if (name == "charoldben") {
				hasSuper = true;
				hasGesture = true;
				
				chargeSpeedX = 120f;
				chargeSpeedY = 1500f;
				
				aiAttackRange.x = 3f;
				aiAttackPercent = 50;
				
				aiAttackDelay = 5;
				
				aiHP = 130f;
				
				aiList[0] = GameObj.AI_JACOB;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("SABER CHUCK");
				skillList[1] = I2.Loc.ScriptLocalization.Get("FORCE PUSH");
				skillList[2] = I2.Loc.ScriptLocalization.Get("FORCE PULL");
				skillList[3] = I2.Loc.ScriptLocalization.Get("OLD BAILEY DEFENCE");
				description = I2.Loc.ScriptLocalization.Get("Once the king of Rhun many centuries ago, now a minion of Death");
			}
			
			// charbuffy uses fly-kick frame 30 and a jump attack offset of -3. It reaches 7 by 2
			// but attacks only 12 percent of the time.
			if (name == "charbuffy") {
				
				chargeSpeedX = 120f;
				chargeSpeedY = 1200f;
				hasSuper = true;
				
				aiAttackRange.x = 7f;
				aiAttackRange.z = 2f;
				aiAttackPercent = 12;
				aiAttackDelay = 5;
				flyKickFrame = 30;
				aiBlockPercent = 25;
				aiAntiBall = GameObj.S_LOWATTACK;
				jumpAttackOffsetY = -3f;
				
				aiAntiAir = GameObj.S_LOWATTACK;
				
				aiGrabAnim = name + "charge";
				
				aiCreativeAttack = GameObj.S_LOWATTACK;
				
				aiHP = 130f;
				walkSpeed = defaultWalkSpeed + 0.01f;
				
				aiList[0] = GameObj.AI_HANGER;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("GHOST BOLT");
				skillList[1] = I2.Loc.ScriptLocalization.Get("KISS OF DEATH");
				description = I2.Loc.ScriptLocalization.Get("Once the king of Rhun many centuries ago, now a minion of Death");
			}
			
			// charsmith uses a literal display name. Its aiWalkSpeed of 0.06 is used in place of
			// its walkSpeed of 0.09.
			if (name == "charsmith") {
				hasSuper = true;
				hasGesture = true;
				
				chargeSpeedX = 180f;
				displayName = "AGENT DICK";
				aiHP = 180f;
				
				aiAttackRange.x = 3f;
				aiAttackPercent = 50;
				aiAttackDelay = 20;
				walkSpeed = defaultWalkSpeed - 0.01f;
				aiWalkSpeed = 0.06f;
				aiBallAttack = GameObj.S_COMBO;
				aiCreativeAttack = GameObj.S_CHARGE;
				aiAntiAir = GameObj.S_CHARGE;
				
				walkAnim = "chargouwalk";
				aiWakePercent = 60;
				aiComboDelay = 15;
				aiList[0] = GameObj.AI_SMITH;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("PISTOL");
				skillList[1] = I2.Loc.ScriptLocalization.Get("ELBOW OF DOOM");
				skillList[2] = I2.Loc.ScriptLocalization.Get("CARTWHEEL");
				skillList[3] = I2.Loc.ScriptLocalization.Get("BOOTER NIGHTMARE");
				
			}
			
			// charabigail_easy points both comboAnim and chargeAnim at the jump clip and borrows
			// charbearwolf's low attack clip. It attacks at 80 and grabs at 70 percent.
			if (name == "charabigail_easy") {
				hasSuper = true;
				hasGesture = true;
				
				chargeSpeedX = 120f;
				
				aiAttackRange.x = 4f;
				aiAttackPercent = 80;
				aiGrabPercent = 70;
				aiBlockPercent = 50;
				aiAttackDelay = 5;
				aiHP = 130f;
				
				walkSpeed = defaultWalkSpeed - 0.01f;
				
				aiAntiAir = GameObj.S_GESTURE;
				aiAntiBall = GameObj.S_GESTURE;
				aiBallAttack = GameObj.S_COMBO;
				aiCreativeAttack = GameObj.AI_SHORTJUMP;
				
				attackAnim = "charabigailattack";
				jumpAnim = "charabigailjump";
				comboAnim = "charabigailjump";
				chargeAnim = "charabigailjump";
				gestureAnim = "charabigailgesture";
				superAnim = "charabigailsuper";
				
				aiList[0] = GameObj.AI_MIDBOSS;
				
				lowAttackAnim = "charbearwolflowattack";
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("SPINNING ARMS");
				skillList[1] = I2.Loc.ScriptLocalization.Get("BODY CHUCK");
				skillList[2] = I2.Loc.ScriptLocalization.Get("CHUCK ROCK");
				skillList[3] = I2.Loc.ScriptLocalization.Get("SCREW DRIVER");
				description = I2.Loc.ScriptLocalization.Get("Once the king of Rhun many centuries ago, now a minion of Death");
				
			}
			
			// charabigail matches the easy stats but adds a 60 wake chance and a charge x of 180,
			// and it uses the bear-wolf AI.
			if (name == "charabigail") {
				hasSuper = true;
				hasGesture = true;
				
				chargeSpeedX = 180f;
				
				aiAttackRange.x = 4f;
				aiAttackPercent = 80;
				aiGrabPercent = 70;
				aiBlockPercent = 50;
				aiWakePercent = 60;
				aiAttackDelay = 5;
				aiHP = 130f;
				
				walkSpeed = defaultWalkSpeed - 0.01f;
				
				aiAntiAir = GameObj.S_GESTURE;
				aiAntiBall = GameObj.S_GESTURE;
				aiBallAttack = GameObj.S_COMBO;
				aiCreativeAttack = GameObj.AI_SHORTJUMP;
				
				aiList[0] = GameObj.AI_BEARWOLF;
				
				lowAttackAnim = "charbearwolflowattack";
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("SPINNING ARMS");
				skillList[1] = I2.Loc.ScriptLocalization.Get("BODY CHUCK");
				skillList[2] = I2.Loc.ScriptLocalization.Get("CHUCK ROCK");
				skillList[3] = I2.Loc.ScriptLocalization.Get("SCREW DRIVER");
				description = I2.Loc.ScriptLocalization.Get("Once the king of Rhun many centuries ago, now a minion of Death");
			}
			
			// charcrushinator stores skill slot 1 as a literal string, not a lookup. It has both
			// the gesture and air combo flags.
			if (name == "charcrushinator") {
				hasSuper = true;
				hasGesture = true;
				hasAirCombo = true;
				
				chargeSpeedX = 60f;
				aiAttackRange.x = 4f;
				aiAttackPercent = 30;
				aiAttackDelay = 5;
				
				aiAntiAir = GameObj.S_CHARGE;
				aiBallAttack = GameObj.S_COMBO;
				aiAntiBall = GameObj.S_GESTURE;
				aiCreativeAttack = GameObj.S_GESTURE;
				aiWakePercent = 60;
				
				aiHP = 120f;
				
				aiList[0] = GameObj.AI_CRUSHINATOR;
				walkSpeed = defaultWalkSpeed - 0.01f;
				
				
				lowAttackAnim = "charbearwolflowattack";
				skillList[0] = I2.Loc.ScriptLocalization.Get("VULCAN CANNON");
				skillList[1] = "无线";
				skillList[2] = I2.Loc.ScriptLocalization.Get("ROBO TACKLE");
				skillList[3] = I2.Loc.ScriptLocalization.Get("MAXIMUM FIREPOWER");
				description = I2.Loc.ScriptLocalization.Get("Once the king of Rhun many centuries ago, now a minion of Death");
			}
			
			// charmessenger has the highest chargeSpeedY, 2400, and the highest rapid chance, 60.
			// It jumps as its anti-ball move.
			if (name == "charmessenger") {
				hasSuper = true;
				hasGesture = true;
				chargeSpeedX = 72f;
				chargeSpeedY = 2400f;
				aiAttackRange.x = 4f;
				aiAttackPercent = 30;
				aiAttackDelay = 5;
				aiAntiAir = GameObj.S_CHARGE;
				aiBallAttack = GameObj.S_COMBO;
				aiWakePercent = 60;
				aiGestureDelay = 20;
				aiComboDelay = 10;
				aiAntiBall = GameObj.AIJUMP;
				aiCreativeAttack = GameObj.S_GESTURE;
				aiBlockPercent = 20;
				aiRapidPercent = 60;
				aiHP = 130f;
				walkSpeed = defaultWalkSpeed - 0.01f;
				
				walkAnim = "chargouwalk";
				
				aiList[0] = GameObj.AI_MESSENGER;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("DEVILS FIRE");
				skillList[1] = I2.Loc.ScriptLocalization.Get("DEVILS RISE");
				skillList[2] = I2.Loc.ScriptLocalization.Get("SCYTHE KICK");
				skillList[3] = I2.Loc.ScriptLocalization.Get("MULTIPLY");
				description = I2.Loc.ScriptLocalization.Get("Once the king of Rhun many centuries ago, now a minion of Death");
			}
			
			// charmessengerclone has 40 health (45 - 5) and points every clip except walk at the
			// charmessenger names.
			if (name == "charmessengerclone") {
				
				aiAttackRange.x = 3f;
				aiAttackPercent = 40;
				aiAttackDelay = 5;
				aiHP = trashHP-5;
				walkSpeed = defaultWalkSpeed - 0.01f;
				
				comboAnim = "charmessengercombo";
				chargeAnim = "charmessengercharge";
				walkAnim = "chargouwalk";
				jumpAnim = "charmessengerjump";
				attackAnim = "charmessengerattack";
				lowAttackAnim = "charmessengerlowattack";
				
			}
			
			// charbearwolf blocks 80 percent of the time. Its grab chance is written twice, first
			// 60 and then 35, and the later 35 is the final value.
			if (name == "charbearwolf") {
				
				hasGesture = true;
				hasSuper = true;
				
				aiBlockPercent = 80;
				aiGrabPercent = 60;
				
				aiAttackRange.x = 3.5f;
				aiAttackRange.z = 1.8f;
				aiAttackPercent = 70;
				aiAttackDelay = 12;
				walkSpeed = defaultWalkSpeed - 0.01f;
				
				walkAnim = "charbearwolfwalk";
				
				aiHP = 140f;
				
				aiAntiAir = GameObj.S_COMBO;
				aiAntiBall = GameObj.S_COMBO;
				
				aiGrabAnim = name + "charge";
				aiGrabPercent = 35;
				
				aiCreativeAttack = GameObj.S_GESTURE;
				aiBallAttack = GameObj.S_COMBO;
				aiList[0] = GameObj.AI_BEARWOLF;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("BEAR HAND");
				skillList[1] = I2.Loc.ScriptLocalization.Get("BUTT CRACKER");
				skillList[2] = I2.Loc.ScriptLocalization.Get("BEARAGRUDGE");
				skillList[3] = I2.Loc.ScriptLocalization.Get("FALLING ROCKS");
			}
			
			// charenvoy jumps forward as its creative attack and borrows charmessenger's jump and
			// low attack clips.
			if (name == "charenvoy") {
				hasSuper = true;
				
				chargeSpeedX = 60f;
				
				
				aiAttackRange.x = 5f;
				aiAttackPercent = 20;
				aiAttackDelay = 5;
				aiBallAttack = GameObj.S_COMBO;
				aiAntiAir = GameObj.S_ATTACK;
				aiAntiBall = GameObj.S_CHARGE;
				aiCreativeAttack = GameObj.AIJUMPFORWARD;
				aiRapidPercent = 40;
				aiHP = 150f;
				walkSpeed = defaultWalkSpeed - 0.01f;
				aiWakePercent = 60;
				walkAnim = "chargouwalk";
				jumpAnim ="charmessengerjump";
				
				lowAttackAnim = "charmessengerlowattack";
				
				aiList[0] = GameObj.AI_ENVOY;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("SOUL BALL");
				skillList[1] = I2.Loc.ScriptLocalization.Get("SPINNING BLADE");
				skillList[3] = I2.Loc.ScriptLocalization.Get("DEATH STRIKE");
				description = I2.Loc.ScriptLocalization.Get("Once the king of Rhun many centuries ago, now a minion of Death");
				
			}
			
			// charlord walks at 0.11 and has 160 health. Its rapid chance of 30 and block chance
			// of 15 replace the defaults.
			if (name == "charlord") {
				hasSuper = true;
				hasGesture = true;
				
				chargeSpeedX = 240f;
				chargeSpeedY = 1500f;
				aiAttackRange.x = 4f;
				aiAttackPercent = 15;
				
				aiAttackDelay = 7;
				aiAntiAir = GameObj.S_CHARGE;
				aiCreativeAttack = GameObj.S_GESTURE;
				aiAntiBall = GameObj.AIJUMPFORWARD;
				aiBallAttack = GameObj.S_COMBO;
				aiBlockPercent = 15;
				aiRapidPercent = 30;
				aiWakePercent = 60;
				aiHP = 160f;
				
				
				walkSpeed = defaultWalkSpeed + 0.01f;
				
				aiList[0] = GameObj.AI_LORD;
			
				skillList[0] = I2.Loc.ScriptLocalization.Get("HOOTIUS ROLL");
				skillList[1] = I2.Loc.ScriptLocalization.Get("HOOTERS RISE");
				skillList[2] = I2.Loc.ScriptLocalization.Get("G'HOOL ATTACK");
				skillList[3] = I2.Loc.ScriptLocalization.Get("CARPET BOMBING");
				description = I2.Loc.ScriptLocalization.Get("Once the king of Rhun many centuries ago, now a minion of Death");
			}
			
			// chargou owns the "chargouwalk" clip that several other blocks borrow. It uses
			// fly-kick frame 30.
			if (name == "chargou") {
				hasSuper = true;
				
				chargeSpeedX = 120f;
				
				aiAttackRange.x = 4f;
				aiAttackPercent = 20;
				aiBlockPercent = 20;
				aiAttackDelay = 8;
				flyKickFrame = 30;
				
				aiAntiAir = GameObj.S_ATTACK;
				aiBallAttack = GameObj.S_COMBO;
				aiAntiBall = GameObj.AIJUMPFORWARD;
				aiCreativeAttack = GameObj.S_ATTACK;
				aiWakePercent = 60;
				aiHP = 160f;
				walkSpeed = defaultWalkSpeed + 0.01f;
				
				aiList[0] = GameObj.AI_LORD;
				
				walkAnim = "chargouwalk";
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("RUNNING SLASH");
				skillList[1] = I2.Loc.ScriptLocalization.Get("TWIRLY ATTACK");
				skillList[3] = I2.Loc.ScriptLocalization.Get("NINJA CLONE");
				description = I2.Loc.ScriptLocalization.Get("Once the king of Rhun many centuries ago, now a minion of Death");
			}
			// charnameless counters with a gesture and has the gesture flag, so that selector
			// refers to a move the Item has.
			if (name == "charnameless") {
				hasSuper = true;
				hasGesture = true;
				
				chargeSpeedX = 60f;
				aiAttackRange.x = 4f;
				aiAttackPercent = 30;
				aiAttackDelay = 5;
				aiHP = 150f;
				
				walkAnim = "chargouwalk";
				lowAttackAnim = "charmessengerlowattack";
				aiWakePercent = 60;
				aiBlockPercent = 40;
				aiAntiAir = GameObj.S_ATTACK;
				aiAntiBall = GameObj.S_CHARGE;
				aiBallAttack = GameObj.S_COMBO;
				aiCreativeAttack = GameObj.S_CHARGE;
				aiCounterAttack = GameObj.S_GESTURE;
				
				aiList[0] = GameObj.AI_NAMELESS;
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("THE SKID");
				skillList[1] = I2.Loc.ScriptLocalization.Get("HEAD STOMP");
				skillList[2] = I2.Loc.ScriptLocalization.Get("DOUBLE BOOTER");
				skillList[3] = I2.Loc.ScriptLocalization.Get("HEAD SLAM");
				description = I2.Loc.ScriptLocalization.Get("Once the king of Rhun many centuries ago, now a minion of Death");
				
			}
			// chargouclone keeps starCount 3 and 40 health, uses a charge y of 1800, and points
			// its clips at the chargou names.
			if (name == "chargouclone") {
				
				chargeSpeedX = 120f;
				chargeSpeedY = 1800f;
				aiAttackRange.x = 3f;
				aiAttackPercent = 40;
				aiAttackDelay = 5;
				aiHP = 40f;
				walkSpeed = defaultWalkSpeed + 0.01f;
				aiCreativeAttack = GameObj.S_ATTACK;
				
				attackAnim = "chargouattack";
				walkAnim = "chargouwalk";
				lowAttackAnim = "chargoulowattack";
				jumpAnim = "chargoujump";
				comboAnim = "chargoucombo";
				chargeAnim = "chargoucharge";
				gestureAnim = "chargougesture";
				
			}
			// charjacob has the shortest non-zero attack delay, 3. Its creative and anti-ball
			// moves are both GameObj.AI_AIRCOMBO, and it borrows charhanger's grab and low attack
			// clips.
			if (name == "charjacob") {
				
				hasSuper = true;
				hasAirCombo = true;
				
				
				chargeSpeedX = 60f;
				
				aiAttackRange.x = 4.5f;
				aiAttackPercent = 30;
				
				
				aiAttackDelay = 3;
				aiAntiAir = GameObj.S_CHARGE;
				aiCreativeAttack = GameObj.AI_AIRCOMBO;
				aiBallAttack = GameObj.S_COMBO;
				aiAntiBall = GameObj.AI_AIRCOMBO;
				
				
				
				aiGrabAnim = "charhangercharge";
				aiWakePercent = 60;
				aiGrabPercent = 40;
				
				aiHP = 180f;
				
				
				walkSpeed = defaultWalkSpeed - 0.01f;
				
				walkAnim = "charjacobwalk";
				
				lowAttackAnim = "charhangerlowattack";
				aiList[0] = GameObj.AI_JACOB;
				
				
				skillList[0] = I2.Loc.ScriptLocalization.Get("BOOMERANG");
				skillList[1] = I2.Loc.ScriptLocalization.Get("HELL BLAST");
				skillList[3] = I2.Loc.ScriptLocalization.Get("INVISIBLE WALL");
				description = I2.Loc.ScriptLocalization.Get("Once the king of Rhun many centuries ago, now a minion of Death");
			}
			// charshmeenis builds its grab clip from the gesture suffix, giving
			// "charshmeenisgesture" instead of a charge clip.
			if (name == "charshmeenis") {
				hasSuper = true;
				hasGesture = true;
				
				chargeSpeedX = 180f;
				chargeSpeedY = 1500f;
				aiAttackRange.x = 4f;
				aiAttackPercent = 35;
				aiAttackDelay = 5;
				aiAntiAir = GameObj.S_CHARGE;
				aiAntiBall = GameObj.AIROLL;
				aiBallAttack = GameObj.S_COMBO;
				aiCreativeAttack = GameObj.S_GESTURE;
				
				
				aiBlockPercent = 40;
				aiWakePercent = 60;
				
				aiGrabAnim = name + "gesture";
				aiGrabPercent = 35;
				
				aiHP = 180f;
				walkSpeed = defaultWalkSpeed + 0.01f;
				
				
				aiList[0] = GameObj.AI_SHMEENIS;
				skillList[0] = I2.Loc.ScriptLocalization.Get("MACHINE GUN");
				skillList[1] = I2.Loc.ScriptLocalization.Get("GUN CLOBBER");
				skillList[2] = I2.Loc.ScriptLocalization.Get("GRAB OF DOOM");
				skillList[3] = I2.Loc.ScriptLocalization.Get("PLOUGHING THE FIELD");
				description = I2.Loc.ScriptLocalization.Get("Once the king of Rhun many centuries ago, now a minion of Death");
			}
			// charraven always has a block chance of 100, no attack delay and 200 health, the
			// highest set here.
			if (name == "charraven") {
				hasSuper = true;
				hasGesture = true;
				hasAirCombo = true;
				
				aiBlockPercent = 100;
				
				chargeSpeedX = 60f;
				aiAttackRange.x = 4f;
				aiAttackPercent = 80;
				aiAttackDelay = 0;
				
				aiHP = 200f;
				aiWakePercent = 60;
				aiAntiAir = GameObj.S_CHARGE;
				aiBallAttack = GameObj.S_COMBO;
				aiList[0] = GameObj.AI_RAVEN;
				
				
				
				aiGrabAnim = "charhangercharge";
				walkAnim = "chargouwalk";
				skillList[0] = I2.Loc.ScriptLocalization.Get("SHADOW FIRE");
				skillList[1] = I2.Loc.ScriptLocalization.Get("SHADOW KICK");
				skillList[2] = I2.Loc.ScriptLocalization.Get("DEMON FIST");
				skillList[3] = I2.Loc.ScriptLocalization.Get("NIGHTMARE");
				description = I2.Loc.ScriptLocalization.Get("Once the king of Rhun many centuries ago, now a minion of Death");
			}
			
			// Must run after every block, because blocks change walkSpeed. For charricky,
			// walkSpeed is 0.11 and aiWalkSpeed is still 0, so the AI also walks at 0.11.
			if (aiWalkSpeed == 0f) {
				aiWalkSpeed = walkSpeed;
			}
			
			// Only charzambarboneclone (aiHP 20) reaches this limit, so its block chance of 40
			// becomes 0. trashHP - 10 (35) stays above it.
			if (aiHP <= 20f) {
				aiBlockPercent = 0;
			}
			
			//remove gesture
			if (aiCreativeAttack == GameObj.S_GESTURE && !hasGesture) {
				// The aiCreativeAttack default is S_GESTURE. For example, charsimon has no gesture
				// and therefore ends with S_COMBO, while charcrushinator has hasGesture true and
				// keeps S_GESTURE.
				aiCreativeAttack = GameObj.S_COMBO;
				
			}
			
			//localisation
			displayName = displayName.ToUpper();
			// Keeps the upper-cased key, so the warning below can show what was looked up even
			// after displayName is replaced.
			string originalDisplayName = displayName;
			// The upper-cased display name is the lookup key, so "charricky" is looked up as
			// "RICKY" and a block literal is looked up as written, upper-cased.
			displayName = I2.Loc.ScriptLocalization.Get(displayName);
			
			// An empty result only logs a warning with the key. The Item is still built, and
			// displayName stays empty.
			if (displayName == string.Empty) {
				Debug.LogWarning("Name null " + originalDisplayName);
			}
		}
		
	private void Start() {
		
	}
}
