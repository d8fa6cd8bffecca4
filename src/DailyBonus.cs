/*
 * Runs a seven-slot daily login reward panel whose progress is kept in PlayerPrefs under AgoDate,
 * LoginDay and isDayGot plus a slot index. Each time the panel is enabled it swaps the third and
 * seventh slots to coin rewards when their items are already owned, fetches today's date from a
 * web time service (falling back to the device clock), counts a new login day when that date
 * differs from the stored one, and marks unlocked slots as claimed or highlighted. onGetAward
 * stores the slot in current_number and pays slots 2 and 6 at once; any other slot opens an ad
 * offer. Declining that offer shows a confirmation prompt, and declining again pays the single
 * amount through onNoWatchTheAds, while Dailycallback pays double.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class DailyBonus : MonoBehaviour
{

	/// <summary>
	/// Slot objects indexed from 0; each needs children named Got, NumberText, Image and
	/// HighLights, because every refresh and payout looks them up by name.
	/// </summary>
	public GameObject[] AwardPre;

	/// <summary>
	/// Same object as slot index 2; its icon and label become coins once its item is owned.
	/// </summary>
	public GameObject thirdly_day;
	public GameObject seventh_day;

	/// <summary>
	/// True only while the give-up prompt (OpenTip type 3) is set up; onNoWatchTheAds uses it to
	/// tell a first decline, which shows that prompt, from a confirmed one, which pays out.
	/// </summary>
	private bool isGet = false;

	private string tip = string.Empty;

	/// <summary>
	/// Slot chosen in onGetAward and read later by the payout methods, so onGetAward must run
	/// before any of them; it is -1 until then.
	/// </summary>
	private int current_number = -1;

	public GameObject Tip;
	
	/// <summary>
	/// Set by GetTime as a yyyyMMdd string and empty until that request finishes.
	/// </summary>
	private string todayDate = string.Empty;

	// Use this for initialization
	void Start ()
	{


	}

	void OnEnable ()
	{ 
		// While this is true, Update sends Escape to onReturn, which clears it.
		GameSave.instance.isDaily = true;
		updateDailyBonus ();


	}

	// Update is called once per frame
	void Update ()
	{

		if (Input.GetKeyDown (KeyCode.Escape) && GameSave.instance.isDaily == true) {
			onReturn ();
		}
	}

	/// <summary>
	/// Without a stored value it returns DateTime.MinValue as "00010101", which never equals a real
	/// date, so the first check counts as a new day.
	/// </summary>
	public string GetAgoDate ()
	{
		if (PlayerPrefs.HasKey ("AgoDate")) {
			return PlayerPrefs.GetString ("AgoDate");
		} else {
			DateTime date = DateTime.MinValue;
			return date.ToString ("yyyyMMdd");
		}
		
	}

	/// <summary>
	/// Writes the todayDate field; the only caller passes that same field.
	/// </summary>
	public void SetAgoDate (string data)
	{
		PlayerPrefs.SetString ("AgoDate", todayDate);
	}

	/// <summary>
	/// Count of distinct login dates seen, 0 when unset; GetTime raises it only while it is below
	/// 7, so it never exceeds 7.
	/// </summary>
	public int GetLoginDay ()
	{
		if (PlayerPrefs.HasKey ("LoginDay")) {
			return PlayerPrefs.GetInt ("LoginDay");
		} else {
		
			return 0;
		}
		
	}

	public void SetLoginDay (int date)
	{
		PlayerPrefs.SetInt ("LoginDay", date);
	}

	/// <summary>
	/// Returns 1 for a claimed slot and 0 otherwise; the key is the prefix plus the index, such as
	/// "isDayGot3".
	/// </summary>
	public int GetIsGot (int date)
	{
		if (PlayerPrefs.HasKey ("isDayGot" + date)) {
		
			return PlayerPrefs.GetInt ("isDayGot" + date);
		} else {
		
			return 0;
		}
		
	}

	public void SetIsGot (int date)
	{
		PlayerPrefs.SetInt ("isDayGot" + date, 1);
	}


	/// <summary>
	/// The coin swap runs here so the icons are right while the time request is pending; GetTime
	/// runs the same checks again after the reply.
	/// </summary>
	void updateDailyBonus ()
	{

		// An unclaimed slot 2 shows 100 coins when hasOutfit[2] is already set, matching what
		// onGetAward pays in that case.
		if (GetIsGot (2) != 1 && GameSave.instance.hasOutfit [2] == true)
		{
			//凡希特装  换为金币
			Sprite sp = Resources.Load ("coin", typeof(Sprite)) as Sprite;
			
			thirdly_day.transform.Find ("Image").GetComponent<Image> ().sprite = sp;
			thirdly_day.transform.Find ("NumberText").GetComponent<Text> ().text = "100金币";
		}
		
		// An unclaimed slot 6 shows 300 coins when charStatus[3] is 2, matching onGetAward's coin
		// branch.
		if (GetIsGot (6) != 1 && (GameSave.instance.charStatus [3] == 2))
		{
			//W狗   换为金币
			Sprite sp = Resources.Load ("coin", typeof(Sprite)) as Sprite;
			
			seventh_day.transform.Find ("Image").GetComponent<Image> ().sprite = sp;
			seventh_day.transform.Find ("NumberText").GetComponent<Text> ().text = "300金币";
			
		}

		StartCoroutine (GetTime ());
	}

	IEnumerator GetTime ()
	{
		WWW www = new WWW ("http://www.hko.gov.hk/cgi-bin/gts/time5a.pr?a=1");
		// Resumes once the request has finished or failed.
		yield return www;
		            
		// An empty reply, such as after a network failure, or a non-numeric one, such as an error
		// page, falls back to the device clock, which the player can change.
		double milliseconds;
		// Length is checked before Substring(2), which would throw on text shorter than two
		// characters.
		if (www.text == string.Empty || www.text.Trim () == string.Empty || www.text.Length < 2 || !double.TryParse (www.text.Substring (2), out milliseconds)) {
			//出错的情况
			todayDate = DateTime.Now.ToString ("yyyyMMdd"); //为空则取本地时间
		} else { 

			//解析出正常时间
			DateTime time = DateTime.MinValue; 
			// The text after the first two characters is read as milliseconds since 1970; the
			// epoch is moved to local time before adding, so a reply of "0=1000" gives the local
			// epoch plus one second.
			time = TimeZone.CurrentTimeZone.ToLocalTime (new DateTime (1970, 1, 1)).AddMilliseconds (milliseconds);
			todayDate = time.ToString ("yyyyMMdd");

		}


		if (GetIsGot (2) != 1 && GameSave.instance.hasOutfit [2] == true) {
			//凡希特装  换为金币
			Sprite sp = Resources.Load ("coin", typeof(Sprite)) as Sprite;
			
			thirdly_day.transform.Find ("Image").GetComponent<Image> ().sprite = sp;
			thirdly_day.transform.Find ("NumberText").GetComponent<Text> ().text = "100金币";
		}
		

		if (GetIsGot (6) != 1 && (GameSave.instance.charStatus [3] == 2)) {
			//W狗   换为金币
			Sprite sp = Resources.Load ("coin", typeof(Sprite)) as Sprite;
			
			seventh_day.transform.Find ("Image").GetComponent<Image> ().sprite = sp;
			seventh_day.transform.Find ("NumberText").GetComponent<Text> ().text = "300金币";
			
		}
		
		// Any date that differs from the stored one counts, whether it is later or earlier, and
		// gaps do not reset the count: LoginDay 3 with a new date becomes 4, and reopening on the
		// same date leaves it at 4.
		if (GetLoginDay () < 7) {
			if (todayDate != GetAgoDate ()) {
				SetLoginDay (GetLoginDay () + 1);
				SetAgoDate (todayDate);
			}
		}

		// Only slots below LoginDay are touched, and slots at or above it keep their scene state.
		for (int i = 0; i< GetLoginDay(); i++) {
			
			if (GetIsGot (i) == 1) {
				AwardPre [i].transform.Find ("Got").GetComponent<Image> ().enabled = true;
				AwardPre [i].transform.Find ("NumberText").GetComponent<Text> ().enabled = false;
				AwardPre [i].transform.Find ("Image").GetComponent<Image> ().enabled = false;
				AwardPre [i].transform.Find ("HighLights").GetComponent<Image> ().enabled = false;
			
			} else {
				AwardPre [i].transform.Find ("HighLights").GetComponent<Image> ().enabled = true;
				AwardPre [i].transform.Find ("Got").GetComponent<Image> ().enabled = false;
			}
		}



		// Hides any dialog left open from an earlier visit.
		Tip.SetActive (false);
		
	}


	public void onGetAward (int index)
	{
	
		current_number = index;
		// Slots 2 and 6 pay immediately with no ad offer; every other index opens the offer and
		// keeps current_number for the later payout.
		if (index == 2 || index == 6) {
			switch (index) {

			case 2:
				//凡希特装 100金币
				if (GameSave.instance.hasOutfit [2] == true) {
					// Coins when the outfit is already owned, otherwise the outfit itself.
					GameSave.instance.myCoin += 100;
					tip = "恭喜你获得100金币";
				} else {
					GameSave.instance.hasOutfit [2] = true;
					tip = "恭喜你获得羽绒服";
				}
							
				break;

			case 6:
				//vip狗 300金币
				if (GameSave.instance.charStatus [3] == 2) {
					GameSave.instance.myCoin += 300;
					tip = "恭喜你获得300金币";
				} else {
				
					// The message is shown right after the purchase request, without waiting for
					// any result from it.
					Purchaser.GetInstance ().BuyProductID ("bootclubsimon");
					tip = "恭喜你获得二星狗头人西蒙";
				}

				break;
			}
		
			// The claim is stored before the view changes, so the next refresh shows Got for this
			// slot.
			SetIsGot (current_number);
			AwardPre [current_number].transform.Find ("NumberText").GetComponent<Text> ().enabled = false;
			AwardPre [current_number].transform.Find ("Image").GetComponent<Image> ().enabled = false;
			AwardPre [current_number].transform.Find ("HighLights").GetComponent<Image> ().enabled = false;
			AwardPre [current_number].transform.Find ("Got").GetComponent<Image> ().enabled = true;

			OpenTip (2, true, tip);

		} else {
		
			OpenTip (1, true, string.Empty);
		}


	}

	/// <summary>
	/// Clears the red dot on EnterReward.redDot[0] and then turns it back on if any unlocked slot
	/// is still unclaimed.
	/// </summary>
	public void onReturn ()
	{
		GameSave.instance.isDaily = false;

		EnterReward.instance.redDot [0].GetComponent<Image> ().enabled = false;

		for (int i = 0; i < 10; i++) {
			print ("fantanstic baby:pkq");
		}
		for (int i = 0; i< GetLoginDay(); i++) {
			if (GetIsGot (i) != 1) {
				EnterReward.instance.redDot [0].GetComponent<Image> ().enabled = true;

			}
		}
		this.gameObject.SetActive (false);
	}

	/// <summary>
	/// Closes the dialog and calls PlayVideoAd on the current Android activity through JNI, so it
	/// only works in an Android player; it pays nothing itself.
	/// </summary>
	public void onWatchTheAds ()
	{
		print ("去观看广告");

		OpenTip (1, false, string.Empty);

		AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity");
		jo.Call ("PlayVideoAd", "10");
	}

	/// <summary>
	/// OpenTip type 1 leaves isGet false, so the first call only hides the dialog and schedules the
	/// give-up prompt; in that prompt Yes calls this method again with isGet true, which pays the
	/// single amount.
	/// </summary>
	public void onNoWatchTheAds ()
	{
		print ("放弃观看广告");

		OpenTip (1, false, string.Empty);

		if (isGet == true) {
			// Slots 2 and 6 have no case here because onGetAward pays them without an ad offer.
			switch (current_number) {
			case 0:

				GameSave.instance.myCoin += 50;
				tip = "恭喜你获得50金币";
				
				break;
			case 1:

				GameSave.instance.myXP += 100;
				tip = "恭喜你获得100经验";
				
				break;
			case 3:

				GameSave.instance.myCoin += 100;
				tip = "恭喜你获得100金币";
				
				break;

			case 4:

				GameSave.instance.myXP += 150;
				tip = "恭喜你获得150经验";

				break;
			case 5:

				GameSave.instance.myCoin += 150;
				tip = "恭喜你获得150金币";

				break;
			}
	
			SetIsGot (current_number);
			AwardPre [current_number].transform.Find ("NumberText").GetComponent<Text> ().enabled = false;
			AwardPre [current_number].transform.Find ("Image").GetComponent<Image> ().enabled = false;
			AwardPre [current_number].transform.Find ("HighLights").GetComponent<Image> ().enabled = false;
			AwardPre [current_number].transform.Find ("Got").GetComponent<Image> ().enabled = true;
			
			OpenTip (2, true, tip);
			// Reset so a later offer starts again from the first decline.
			isGet = false;
		} else {

			// Invoke looks the method up by its name, so renaming delay breaks this call without a
			// compile error.
			Invoke ("delay", .1f);
				
		}
	}

	/// <summary>
	/// Pays twice the single amounts for the stored slot, so slot 0 gives 100 coins instead of 50,
	/// and it does not check isGet.
	/// </summary>
	public void Dailycallback ()
	{
		print ("领取双倍奖励");

		OpenTip (1, false, string.Empty);


	
		switch (current_number) {
			case 0:
				
				GameSave.instance.myCoin += 100;
				tip = "恭喜你获得100金币";
				
				break;
			case 1:
				
				GameSave.instance.myXP += 200;
				tip = "恭喜你获得200经验";
				
				break;
			case 3:
				
				GameSave.instance.myCoin += 200;
				tip = "恭喜你获得200金币";
				
				break;
				
			case 4:
				
				GameSave.instance.myXP += 300;
				tip = "恭喜你获得300经验";
				
				break;
			case 5:
				
				GameSave.instance.myCoin += 300;
				tip = "恭喜你获得300金币";
				
				break;
		}

		SetIsGot (current_number);
		AwardPre [current_number].transform.Find ("NumberText").GetComponent<Text> ().enabled = false;
		AwardPre [current_number].transform.Find ("Image").GetComponent<Image> ().enabled = false;
		AwardPre [current_number].transform.Find ("HighLights").GetComponent<Image> ().enabled = false;
		AwardPre [current_number].transform.Find ("Got").GetComponent<Image> ().enabled = true;
			
		OpenTip (2, true, tip);
	
	}

	void OpenTip (int type, bool isOpen, string text)
	{

		//tip　1为广告　2为奖励　３为放弃广告
		if (isOpen == true) {

			switch (type) {
			case 1:

				//观看广告奖励
				this.Tip.transform.Find ("Tip").Find ("TipText").GetComponent<Text> ().text = "　　观看广告即可获得双倍奖励，是否观看广告视频？";
				this.Tip.transform.Find ("Tip").Find ("BtnConfirm").gameObject.SetActive (false);
				this.Tip.transform.Find ("Tip").Find ("BtnYes").gameObject.SetActive (true);
				this.Tip.transform.Find ("Tip").Find ("BtnNo").gameObject.SetActive (true);

				// Listeners are cleared before adding, so each opening leaves one handler;
				// otherwise one click would run the handler once for every earlier opening.
				this.Tip.transform.Find ("Tip").Find ("BtnYes").GetComponent<Button> ().onClick.RemoveAllListeners ();
				this.Tip.transform.Find ("Tip").Find ("BtnYes").GetComponent<Button> ().onClick.AddListener (()=>{ 
					onWatchTheAds (); });

				this.Tip.transform.Find ("Tip").Find ("BtnNo").GetComponent<Button> ().onClick.RemoveAllListeners ();
				this.Tip.transform.Find ("Tip").Find ("BtnNo").GetComponent<Button> ().onClick.AddListener (()=>{ 
					onNoWatchTheAds (); });

				// A new offer has not shown the give-up prompt yet.
				isGet = false;
					
				break;
			case 2:
				//数据
				this.Tip.transform.Find ("Tip").Find ("TipText").GetComponent<Text> ().text = "　　　" + text;
				this.Tip.transform.Find ("Tip").Find ("BtnConfirm").gameObject.SetActive (true);
				this.Tip.transform.Find ("Tip").Find ("BtnYes").gameObject.SetActive (false);
				this.Tip.transform.Find ("Tip").Find ("BtnNo").gameObject.SetActive (false);
				break;
			
			case 3:
				
				//放弃广告奖励
				this.Tip.transform.Find ("Tip").Find ("TipText").GetComponent<Text> ().text = "　　是否确定放弃观看广告获得双倍奖励?";
				this.Tip.transform.Find ("Tip").Find ("BtnConfirm").gameObject.SetActive (false);

				this.Tip.transform.Find ("Tip").Find ("BtnYes").gameObject.SetActive (true);
				this.Tip.transform.Find ("Tip").Find ("BtnYes").GetComponent<Button> ().onClick.RemoveAllListeners ();
				// The buttons are reversed compared with type 1: Yes confirms giving up and No
				// goes back to watching the ad.
				this.Tip.transform.Find ("Tip").Find ("BtnYes").GetComponent<Button> ().onClick.AddListener (()=>{ 
					onNoWatchTheAds (); });

				this.Tip.transform.Find ("Tip").Find ("BtnNo").gameObject.SetActive (true);
				this.Tip.transform.Find ("Tip").Find ("BtnNo").GetComponent<Button> ().onClick.RemoveAllListeners ();
				this.Tip.transform.Find ("Tip").Find ("BtnNo").GetComponent<Button> ().onClick.AddListener (()=>{ 
					onWatchTheAds (); });
					
				// Makes the next onNoWatchTheAds call pay out instead of asking again.
				isGet = true;
				break;

			}
			
			Tip.SetActive (true);
		} else {
			Tip.SetActive (false);
			
		}
	}
	
	
	/// <summary>
	/// Target of the Invoke in onNoWatchTheAds, which reopens the dialog as the give-up prompt.
	/// </summary>
	void delay ()
	{
	
		OpenTip(3,true,string.Empty);
	}


}
