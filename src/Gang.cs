/*
 * Describes an enemy gang as a display name plus four tiers of roster keys (boss, special, mid,
 * trash) and remembers which key leads it. One constructor builds a single-character gang from a
 * character key. The other fills the tiers from a fixed table indexed by gang ID 0 to 32. Both end
 * with bossName holding a raw key, while name may hold a display string. All fields are public and
 * nothing here copies or guards the arrays, so callers share them and can change them.
 */
using UnityEngine;

public class Gang {
	/// <summary>
	/// Display title. For a character gang it is replaced by the item's displayName, so it cannot
	/// be used as a lookup key.
	/// </summary>
	public string name;
	/// <summary>
	/// Roster keys per tier. Each gang built here has exactly one boss entry. A key can repeat
	/// within a tier (gang 13's specialList has "brown" twice) or across tiers (gang 1's boss
	/// "brock" is also in its specialList), and nothing removes the repeats.
	/// </summary>
	public string[] bossList;
	public string[] specialList;
	public string[] midList;
	public string[] trashList;
	
	/// <summary>
	/// The boss's raw key, not a display name, taken from bossList[0] or from the constructor
	/// argument.
	/// </summary>
	public string bossName;
	
	public int gangID;
	/// <summary>
	/// Neither constructor sets this, so it stays -1.
	/// </summary>
	public int outfitID = -1;
	
	/// <summary>
	/// Builds a one-member gang around a character key. The special, mid and trash tiers are empty,
	/// the key itself is the only boss, and the gang is filed under ID 10.
	/// </summary>
	public Gang(string charName){
		name = charName;
		gangID = 10;//the black hand
		trashList = new string[0];
		specialList = new string[0];
		midList = new string[0];
		
		// This must run before name is overwritten below, so that the list keeps the raw key
		// rather than the display string.
		bossList = new string[]{this.name};
		
		// The item is looked up by prefixing "char" to the key; for example, key "eagle" gives
		// item id "chareagle".
		Item item = new Item("char"+name);
		if(item != null)
			name = item.displayName;
		
		// Taken from the argument rather than from name, because name may now hold the item's
		// display text.
		bossName = charName;
	}
	
	/// <summary>
	/// Fills every field from a fixed table keyed by newGangID. The ifs test distinct values, so at
	/// most one branch runs. Callers must pass 0 to 32. Any other ID matches no branch and leaves
	/// the arrays null, so the bossList[0] read at the end throws NullReferenceException.
	/// </summary>
	public Gang (int newGangID){
		
		gangID = newGangID;
	
		if(gangID == 0){
			name = "The Punks";
			bossList = new string[]{"bvulcrux"};
			specialList = new string[]{"eagle", "brown"};
			midList = new string[]{"angelica", "toby"};
			trashList = new string[]{"ricky"};
		}
		
		if(gangID == 1){
			name = "Bash Street Boys";
			bossList = new string[]{"brock"};
			specialList = new string[]{"brock","jason"};
			midList = new string[]{"shishima", "jimothy_easy"};
			
			trashList = new string[]{"vest"};
		}
		
		if(gangID == 2){
			name = "The Big Sallies";
			bossList = new string[]{"berfa"};
			specialList = new string[]{"sphinx", "pauline"};
			midList = new string[]{"angelica", "clementine"};
			trashList = new string[]{"sally"};
		}
		
		if(gangID == 3){
			name = "Sarecens";
			bossList = new string[]{"eagle"};
			specialList = new string[]{"saberwuuf", "tom"};
			midList = new string[]{"macabre", "shishima"};
			trashList = new string[]{"ninja"};
		}
		
		
		if(gangID == 4){
			name = "The Naughty Girls";
			
			bossList = new string[]{"buffy"};
			specialList = new string[]{"oldben", "pauline"};
			midList = new string[]{"sphinx_easy", "stella"};
			trashList = new string[]{"louise"};
		}
			
		if(gangID == 5){
			name = "Subway Vigilantes";
			bossList = new string[]{"bvulcrux"};
			specialList = new string[]{"brock", "jason"};
			midList = new string[]{"macabre"};
			trashList = new string[]{"ricky", "simon"};
		}
		
		if(gangID == 6){
			name = "Beautypuffs";
			bossList = new string[]{"jennifer"};
			specialList = new string[]{"berfa","police"};
			midList = new string[]{"clementine", "stella"};
			
			trashList = new string[]{"pauline"};
		}
		
		if(gangID == 7){
			name = "The Guardians";
			bossList = new string[]{"oldben"};
			specialList = new string[]{"duberry", "clementine"};
			midList = new string[]{"frank_easy", "angelica"};
			trashList = new string[]{"police"};
		}

		
		if(gangID == 8){			
			name = "Roboys";
			
			bossList = new string[]{"hanger"};
			specialList = new string[]{"jennifer"};
			midList = new string[]{"angelica"};
			
			trashList = new string[]{"police"};
		}
		
		
		
		if(gangID == 9){
			name = "Laughing Boys";
			
			bossList = new string[]{"damien"};
			specialList = new string[]{"berfa"};
			midList = new string[]{"simon", "tom"};
			trashList = new string[]{"ricky"};
		}
		
		// ID 10 is also the ID the character constructor assigns, so character gangs share it with
		// this entry.
		if(gangID == 10){
			name = "The Black Hand";
			bossList = new string[]{"gou"};
			specialList = new string[]{"eagle", "brown"};
			midList = new string[]{"macabre", "shishima"};
			trashList = new string[]{"jason_easy"};
		}
		
		if(gangID == 11){
			name = "Team Maximus";
			bossList = new string[]{"frank"};
			specialList = new string[]{"brock", "zambarbone"};
			midList = new string[]{"julius", "bishop"};
			trashList = new string[]{"gillius"};
		}
		
		if(gangID == 12){
			name = "The Good Boys";
			bossList = new string[]{"duberry"};
			specialList = new string[]{"julius", "jimothy"};
			midList = new string[]{"toby"};
			trashList = new string[]{"clementine","pauline"};
		}
		
		if(gangID == 13){
			name = "The Alley Cats";
			
			bossList = new string[]{"bearwolf"};
			specialList = new string[]{"brown", "brown"};
			midList = new string[]{"saberwuuf", "clementine"};
			trashList = new string[]{"dindins"};
		}
		
		if(gangID == 14){
			name = "The Dealers";
			bossList = new string[]{"smith"};
			specialList = new string[]{"macabre"};
			midList = new string[]{"shishima"};
			trashList = new string[]{"brown", "fatthug"};
		}
		
		if(gangID == 15){
			name = "The Furball Furies";
			bossList = new string[]{"lord"};
			specialList = new string[]{"zambarbone"};
			midList = new string[]{"saberwuuf", "toby"};
			trashList = new string[]{"bitey"};
		}
		
		if(gangID == 16){
			name = "Punch Club";
			bossList = new string[]{"abigail"};
			specialList = new string[]{"duberry"};
			midList = new string[]{"toby"};
			trashList = new string[]{"jimothy_easy", "brown"};
		}
		
		if(gangID == 17){
			name = "Crusaders";
			bossList = new string[]{"nameless"};
			specialList = new string[]{"abigail"};
			midList = new string[]{"duberry_easy", "clementine"};
			trashList = new string[]{"zambarbone"};
		}
		
		if(gangID == 18){
			name = "The Woofers";
			bossList = new string[]{"saberwuuf"};
			specialList = new string[]{"macabre"};
			midList = new string[]{"jason"};
			trashList = new string[]{"simon", "cap"};
		} 
		
		if(gangID == 19){
			name = "The Bro Brothers";
			bossList = new string[]{"abigail"};
			specialList = new string[]{"brock"};
			midList = new string[]{"bvulcrux"};
			trashList = new string[]{"vest", "jacket"};
		}
		
		if(gangID == 20){
			name = "The Police";
			bossList = new string[]{"nameless"};
			specialList = new string[]{"frank"};
			midList = new string[]{"oldben", "angelica"};
			trashList = new string[]{"police"};
		}
		
		if(gangID == 21){
			name = "The Hurricanes";
			bossList = new string[]{"sphinx"};
			specialList = new string[]{"frank"};
			midList = new string[]{"eagle", "duberry_easy"};
			trashList = new string[]{"mask"};
		}
		
		if(gangID == 22){
			name = "Fire Tasters";
			bossList = new string[]{"messenger"};
			specialList = new string[]{"zambarbone"};
			midList = new string[]{"jason"};
			trashList = new string[]{"bitey"};
		}
		
		if(gangID == 23){
			name = "The Builders";
			bossList = new string[]{"romario"};
			specialList = new string[]{"frank"};
			midList = new string[]{"abigail", "frank_easy"};
			trashList = new string[]{"paul"};
		}
		
		if(gangID == 24){
			name = "The Warriors";
			bossList = new string[]{"raven"};
			specialList = new string[]{"sphinx"};
			midList = new string[]{"jimothy", "oldben"};
			trashList = new string[]{"simon"};
		}
				
		if(gangID == 25){
			name = "The Minions of Death";
			bossList = new string[]{"envoy"};
			specialList = new string[]{"bvulcrux"};
			midList = new string[]{"messenger", "saberwuuf"};
			trashList = new string[]{"zambarbone"};
		}
		
		if(gangID == 26){
			name = "The Hooters";
			bossList = new string[]{"lord"};
			specialList = new string[]{"zambarbone"};
			midList = new string[]{"eagle", "macabre"};
			trashList = new string[]{"tom"};
		}
		
		if(gangID == 27){
			name = "The Juggernauts";
			bossList = new string[]{"crushinator"};
			specialList = new string[]{"police"};
			midList = new string[]{"jennifer", "hanger"};
			trashList = new string[]{"bandit"};
		}
		
		if(gangID == 28){
			name = "The Posse";
			bossList = new string[]{"envoy"};
			specialList = new string[]{"crushinator"};
			midList = new string[]{"gou", "bearwolf"};
			trashList = new string[]{"dindins"};
		}
		
		if(gangID == 29){
			name = "The Alliance";
			bossList = new string[]{"jacob"};
			specialList = new string[]{"frank"};
			midList = new string[]{"oldben", "duberry_easy"};
			trashList = new string[]{"gillius"};
		}
		
		if(gangID == 30){
			name = "Satan Allstars";
			bossList = new string[]{"raven"};
			specialList = new string[]{"gou"};
			midList = new string[]{"bearwolf", "nameless"};
			trashList = new string[]{"oldben", "bitey"};
		}
		
		if(gangID == 31){
			name = "Gladiators";
			bossList = new string[]{"romario"};
			specialList = new string[]{"brock"};
			midList = new string[]{"abigail", "frank"};
			trashList = new string[]{"bvulcrux", "fatthug"};
		}
		
		// 32 is the highest ID handled; see the range rule on the constructor.
		if(gangID == 32){
			name = "The Moon Runners";
			bossList = new string[]{"shmeenis"};
			specialList = new string[]{"lord"};
			midList = new string[]{"brock", "damien"};
			trashList = new string[]{"brown"};
		}

		// Each table entry has a single boss, so this picks that key.
		bossName = bossList[0];
	}

	void Start () {
	}
}
