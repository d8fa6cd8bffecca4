/*
 * Runs a monthly sign-in calendar. Awake starts GetTime, which fetches the current time from a web
 * service (falling back to the device clock), lays out blank padding cells and 31 day cells, hides
 * the days the month lacks, and then calls updateSignIn to mark each day as signed, missed or
 * today. Progress is kept in PlayerPrefs: the last date seen, one flag per day and a monthly
 * make-up count. Clicking a day opens a tip panel whose Yes and No buttons lead to onWatchTheAds,
 * onNoWatchTheAds and SignIncallback. Those end in onGetAward, which pays the reward and marks the
 * day.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
public class SignInReward : MonoBehaviour {
	public GameObject ReplenishTip;
	public GameObject Contre;
	private bool isReplenish;
	private int week;
	private bool isCoroutine;
	/// <summary>
	/// Holds up to 6 leading blank cells plus 31 day cells, so 37 slots; day d (0-based) is always
	/// at index d+week.
	/// </summary>
	private GameObject[] AwardPre=new GameObject[37];
	/// <summary>
	/// 0-based day of the month being acted on; click handlers, onReplenish and the ad callbacks
	/// share it.
	/// </summary>
	private int current_index=-1;
	private int today_index=-1;
	private string todayDate=string.Empty;
	private bool isGet;
	private string tip=string.Empty;
	private const int DATE_DATE=0;
	private const int DATE_YEAR=1;
	private const int DATE_MONTH=2;
	private const int DATE_DAY=3;
	private const int DATE_YEAR_MONTH=4;
	void Awake(){
		init ();
	}
	void OnEnable(){
		GameSave.instance.isSignIn=true;
		// Awake's StartCoroutine runs GetTime up to its first yield, so isCoroutine is already
		// true here on first enable; GetTime calls updateSignIn itself once the cells exist.
		if(!isCoroutine){
			updateSignIn ();
		}
	}
	void Start(){
	}
	void Update(){
		// isDaily blocks Escape here so that it closes only one panel at a time.
		if (Input.GetKeyDown (KeyCode.Escape)&&GameSave.instance.isSignIn&&!GameSave.instance.isDaily) {
			onReturn ();
		}
	}
	private void init(){
		StartCoroutine (GetTime ());	
	}
	private IEnumerator GetTime(){
		isCoroutine = true;
		WWW www = new WWW (@"http://www.hko.gov.hk/cgi-bin/gts/time5a.pr?a=1");
		yield return www;
		// With an empty or non-numeric response the device clock decides the date.
		double milliseconds;
		// The number is parsed from the third character on, as milliseconds since 1970.
		if (www.text == string.Empty || www.text.Trim () == string.Empty || www.text.Length < 2 || !double.TryParse (www.text.Substring (2), out milliseconds)) {
			todayDate=DateTime.Now.ToString("yyyyMMdd");
		} else {
			DateTime dateTimeStart = DateTime.MinValue;
			// The 1970 epoch is converted to local time first, so the resulting date is local.
			dateTimeStart = System.TimeZone.CurrentTimeZone.ToLocalTime (new System.DateTime (1970, 1, 1)).AddMilliseconds (milliseconds);
			todayDate=dateTimeStart.ToString ("yyyyMMdd");
		}
		week = ForWeek (todayDate);
		// Blank cells come first, so day 1 lands in the weekday column that ForWeek computed.
		for(int j=0;j<week;j++){
			GameObject Prefab=(GameObject)UnityEngine.Object.Instantiate (Resources.Load ("AwardPre_null"),transform.position,transform.rotation);
			Prefab.transform.parent=Contre.transform;
			AwardPre[j]=Prefab;
		}
		for(int i=0;i<=30;i++){
			// Prefab is declared inside the loop, so each lambda below captures its own cell.
			GameObject Prefab=(GameObject)UnityEngine.Object.Instantiate (Resources.Load ("AwardPre"),transform.position,transform.rotation);
			Prefab.transform.parent=Contre.transform;
			Prefab.transform.Find ("HighLights").GetComponent<Button> ().onClick.AddListener (()=>{
				// The sibling index matches the AwardPre index only while Contre's children are
				// exactly these cells in creation order.
				current_index = Prefab.transform.GetSiblingIndex ()-week;
				isReplenish=false;
				// Days 14 and 31 are paid at once, with no double offer, unless their charStatus
				// entry is 2; every other day first offers a doubled reward.
				if(current_index==13&&GameSave.instance.charStatus[40] != 2||current_index==30&&GameSave.instance.charStatus[45] != 2){
					onGetAward(current_index+week,1);
				}else{
					OpenTip(4,true,string.Empty);
				}
			});
			Prefab.transform.Find ("NoGot").GetComponent<Button> ().onClick.AddListener (()=>{
				isReplenish=true;
				onReplenish(Prefab.transform.GetSiblingIndex ());
			});
			Prefab.transform.Find ("DayText").GetComponent<Text> ().text=(i+1)+string.Empty;
			// The overlapping blocks below set each cell's icon and amount, and later blocks
			// overwrite earlier ones. For example, i=27 first gets exp x200, then coin x500 at the
			// end. These labels must stay in step with the amounts in onGetAward.
			if(i==13||i==30){
				if(i==13){
					Sprite icon = Resources.Load("uicharsphinx", typeof(Sprite)) as Sprite;
					Prefab.transform.Find("Image").GetComponent<Image>().sprite = icon;
				}else{
					Sprite icon = Resources.Load("uicharsmith", typeof(Sprite)) as Sprite;
					// Day 31 sets overrideSprite while day 14 sets sprite. updateSignIn later
					// swaps both to a coin via overrideSprite, which takes precedence over sprite.
					Prefab.transform.Find("Image").GetComponent<Image>().overrideSprite = icon;
				}
				Prefab.transform.Find ("NumberText").GetComponent<Text> ().text="x1";
			}
			if(i==0||i==2||i==4||i<=5){
				if(i==0||i==2||i==4){
					Sprite icon = Resources.Load("coin", typeof(Sprite)) as Sprite;
					Prefab.transform.Find("Image").GetComponent<Image>().sprite = icon;
				}else{
					Sprite icon = Resources.Load("exp", typeof(Sprite)) as Sprite;
					Prefab.transform.Find("Image").GetComponent<Image>().sprite = icon;
				}
				Prefab.transform.Find ("NumberText").GetComponent<Text> ().text="x50";
			}
			if((i==7||i==9||i==11||i<=12)&&i>=7){
				if(i==7||i==9||i==11){
					Sprite icon = Resources.Load("coin", typeof(Sprite)) as Sprite;
					Prefab.transform.Find("Image").GetComponent<Image>().sprite = icon;
				}else{
					Sprite icon = Resources.Load("exp", typeof(Sprite)) as Sprite;
					Prefab.transform.Find("Image").GetComponent<Image>().sprite = icon;
				}
				Prefab.transform.Find ("NumberText").GetComponent<Text> ().text="x100";	
			}
			if(i==14||i==16||i==18||i<=19&&i>=14){
				if(i==14||i==16||i==18){
					Sprite icon = Resources.Load("coin", typeof(Sprite)) as Sprite;
					Prefab.transform.Find("Image").GetComponent<Image>().sprite = icon;
				}else{
					Sprite icon = Resources.Load("exp", typeof(Sprite)) as Sprite;
					Prefab.transform.Find("Image").GetComponent<Image>().sprite = icon;
				}
				Prefab.transform.Find ("NumberText").GetComponent<Text> ().text="x150";
			}
			if((i==21||i==23||i==25||i==6)||i>=21&&i<=27){
				if(i==21||i==23||i==25||i==6){
					Sprite icon = Resources.Load("coin", typeof(Sprite)) as Sprite;
					Prefab.transform.Find("Image").GetComponent<Image>().sprite = icon;
				}else{
					Sprite icon = Resources.Load("exp", typeof(Sprite)) as Sprite;
					Prefab.transform.Find("Image").GetComponent<Image>().sprite = icon;
				}
				Prefab.transform.Find ("NumberText").GetComponent<Text> ().text="x200";
			}
			if(i==28||i==29||i==20||i==28||i==20){
				if(i==28||i==20){
					Sprite icon = Resources.Load("coin", typeof(Sprite)) as Sprite;
					Prefab.transform.Find("Image").GetComponent<Image>().sprite = icon;
				}else{
					Sprite icon = Resources.Load("exp", typeof(Sprite)) as Sprite;
					Prefab.transform.Find("Image").GetComponent<Image>().sprite = icon;
				}
				Prefab.transform.Find ("NumberText").GetComponent<Text> ().text="x300";
			}
			if(i==27){
				Sprite icon = Resources.Load("coin", typeof(Sprite)) as Sprite;
				Prefab.transform.Find("Image").GetComponent<Image>().sprite = icon;
				Prefab.transform.Find ("NumberText").GetComponent<Text> ().text="x500";
			}
			AwardPre[i+week]=Prefab;
		}
		NumberOfMonth (todayDate);
		isCoroutine = false;
		updateSignIn ();
	}
	public string GetSignData(){
		// The key is spelled "SingInDate"; renaming it would lose stored progress. Without it,
		// DateTime.MinValue gives "00010101", which is always an earlier month.
		if (PlayerPrefs.HasKey( "SingInDate")) {
			return PlayerPrefs.GetString ("SingInDate");
		}
		return DateTime.MinValue.ToString ("yyyyMMdd");
	}
	public void SetSignData(string date){
		PlayerPrefs.SetString ("SingInDate", date);
	}
	public int GetReplenishNum(){
		if (PlayerPrefs.HasKey( "ReplenishNumber")) {
			return PlayerPrefs.GetInt ("ReplenishNumber");
		}
		return 0;
	}
	public void SetReplenishNum(int num){
		PlayerPrefs.SetInt ("ReplenishNumber",num);
	}
	public int GetIsSign(int data){
		// Per-day flags use keys "isSignIn0" to "isSignIn30"; 1 means signed and anything else,
		// including a missing key, means not.
		if (PlayerPrefs.HasKey( "isSignIn"+data)) {
			return PlayerPrefs.GetInt ("isSignIn"+data);
		}
		return 0;
	}
	public void SetIsSign(int date,int num){
		PlayerPrefs.SetInt ("isSignIn" + date, num);
	}
	/// <summary>
	/// Expects a "yyyyMMdd" string. A failed parse returns 0, and a string shorter than the
	/// requested slice makes Substring throw.
	/// </summary>
	public int StoI(string date,int type){
		int num = 0;
		switch(type){
		case DATE_DATE:
			int.TryParse(date,out num);
			break;
		case DATE_YEAR:
			int.TryParse(date.Substring(0,4),out num);
			break;
		case DATE_MONTH:
			int.TryParse(date.Substring(4,2),out num);
			break;
		case DATE_DAY:
			int.TryParse(date.Substring(6),out num);
			break;
		case DATE_YEAR_MONTH:
			int.TryParse(date.Substring(0,6),out num);
			break;
		}
		return num;
	}
	private void NumberOfMonth(string date){
		// All 31 cells are reshown first, since a previous month may have hidden some.
		for(int i=0;i<=30;i++){
			AwardPre [i+week].SetActive (true);
		}
		bool isLeap=false;
		string str = date.Substring (4, 2);
		int year=StoI(date,DATE_YEAR);		
		// A year divisible by 100 is leap only when it is also divisible by 400; otherwise
		// divisibility by 4 decides.
		if (year % 100 == 0) {
			if(year % 400 == 0){
				isLeap=true;
			}
		} else if(year % 4 == 0){
			isLeap=true;
		}
		switch(str){
		case "02":
			// February hides days 30 and 31 always, and day 29 unless the year is leap.
			for(int i=28;i<=30;i++){
				if (i == 28) {
					if (!isLeap) {
						AwardPre [i+week].SetActive (false);
					}
				} else {
					AwardPre [i+week].SetActive (false);
				}
			}
			break;
		case "04":
		case "06":
		case "09":
		case "11":
			AwardPre [30+week].SetActive (false);
			break;
		}
	}
	private int ForWeek(string date){
		int year = StoI(date,DATE_YEAR);
		int month = StoI(date,DATE_MONTH);
		int day = 1;
		// January and February count as months 13 and 14 of the previous year, as the weekday
		// formula requires.
		if (month == 1 || month == 2) {
			month += 12;
			year--;
		}
		// Gives the weekday of day 1 with 0 as Monday through 6 as Sunday; the remap below shifts
		// this to 0 as Sunday. For example, a raw 4 (Friday) becomes 5 blank cells and a raw 6
		// becomes 0.
		int week = (day + 2 * month + 3 * (month + 1) / 5 + year + year / 4 - year / 100 + year / 400) % 7; 
		if (week == 6) {
			week = 0;
		} else {
			week++;
		}
		return week;
	}
	private void updateSignIn(){
		// A stored date later than today wins, so setting the clock back cannot reopen days
		// already passed.
		if(StoI(todayDate,DATE_DATE)<StoI(GetSignData(),DATE_DATE)){
			todayDate=GetSignData();
		}
		// When the year-month differs from the stored one, all 31 day flags and the make-up count
		// are reset.
		if (GetSignData ().Substring(0,6) != todayDate.Substring(0,6)) {
			for (int i = 0; i <=30 ; i++) {
				SetIsSign(i,0);
			}
			SetReplenishNum (0);
		}
		// While day 14 or 31 is unsigned and its charStatus entry is 2, its cell shows the coin
		// reward that onGetAward will pay instead.
		if (GetIsSign (13) != 1&&GameSave.instance.charStatus[40] == 2) {
			Sprite icon = Resources.Load("coin", typeof(Sprite)) as Sprite;
			AwardPre [13+week].transform.Find ("Image").GetComponent<Image> ().overrideSprite = icon;
			AwardPre [13+week].transform.Find ("NumberText").GetComponent<Text>().text="x200";	
		}			
		if (GetIsSign (30) != 1&&GameSave.instance.charStatus[45] == 2 ) {
			Sprite icon = Resources.Load("coin", typeof(Sprite)) as Sprite;
			AwardPre [30+week].transform.Find ("Image").GetComponent<Image>().overrideSprite=icon;
			AwardPre [30+week].transform.Find ("NumberText").GetComponent<Text>().text="x300";	
		}
		if (GetSignData () != todayDate) {
			SetSignData (todayDate);
		}
		// For example, a date ending in "07" gives today_index 6. Days 0 to 5 are then marked as
		// signed or missed, and day 6 is highlighted unless it is signed.
		today_index = StoI (todayDate,DATE_DAY)-1;
		for(int i=0;i<=today_index;i++){
			if(GetIsSign(i)==1){
				AwardPre[i+week].transform.Find("NumberText").GetComponent<Text>().enabled=false;
				AwardPre[i+week].transform.Find("Image").GetComponent<Image>().enabled=false;
				AwardPre[i+week].transform.Find("Got").gameObject.SetActive(true);
			}else{
				if(i==today_index){
					AwardPre[i+week].transform.Find("HighLights").GetComponent<Image>().enabled=true;
				}else{
					AwardPre[i+week].transform.Find("NoGot").gameObject.SetActive(true);
				}
			}
		}
	}
	public void onReturn(){
		GameSave.instance.isSignIn = false;
		// Red dot 1 stays lit while today is unsigned.
		if (GetIsSign (today_index) == 1) {
			EnterReward.instance.redDot [1].GetComponent<Image> ().enabled = false;
		}else{
			EnterReward.instance.redDot [1].GetComponent<Image> ().enabled = true;
		}
		gameObject.SetActive (false);
	}
	private void IssueRewarke(int data,int type){
		switch(type){
		case 0:
			GameSave.instance.myCoin += data;
			// Tip texts start with a full-width comma because onGetAward prefixes a success word
			// to them.
			tip = string.Format ("，恭喜你，获得{0}金币", data);
			break;
		case 1:
			GameSave.instance.myXP += data;
			tip = string.Format ("，恭喜你，获得{0}经验", data);
			break;
		case 2:
			Purchaser.GetInstance().BuyProductID("bootclubsphinx");
			tip = "，恭喜你，获得二星斯宾克斯";
			break;
		case 3:
			Purchaser.GetInstance().BuyProductID("bootclubsmith");
			tip = "，恭喜你，获得三星迪克特工";
			break;
		}
	}
	/// <summary>
	/// index is the AwardPre slot, not the day, and isDouble multiplies coin and XP amounts. For
	/// example, day 3 (index 2) with isDouble 2 pays 100 coins.
	/// </summary>
	public void onGetAward(int index,int isDouble){
		current_index = index-week;
		if(current_index == 13||current_index==30){
			switch(current_index){
			case 13:
				if (GameSave.instance.charStatus [40] == 2) {
					IssueRewarke (200*isDouble, 0);
				}else{
					IssueRewarke (1, 2);
				}
				break;
			case 30:
				if (GameSave.instance.charStatus [45] == 2) {
					IssueRewarke (300*isDouble, 0);
				}else{
					IssueRewarke (1, 3);
				}
				break;
			}
		}else{
			switch(current_index){
			case 0:
			case 2:
			case 4:
				IssueRewarke (50*isDouble, 0);
				break;
			case 7:
			case 9:
			case 11:
				IssueRewarke (100*isDouble, 0);
				break;
			case 14:
			case 16:
			case 18:
				IssueRewarke (150*isDouble, 0);
				break;
			case 28:
			case 20:
				IssueRewarke (300*isDouble, 0);
				break;	
			case 21:
			case 23:
			case 25:
			case 6:
				IssueRewarke (200*isDouble, 0);
				break;
			case 27:
				IssueRewarke (500*isDouble, 0);
				break;
			case 1:
			case 3:
			case 5:
				IssueRewarke (50*isDouble, 1);
				break;
			case 8:
			case 10:
			case 12:
				IssueRewarke (100*isDouble, 1);
				break;
			case 15:
			case 17:
			case 19:
				IssueRewarke (150*isDouble, 1);
				break;
			case 22:
			case 24:
			case 26:
				IssueRewarke (200*isDouble, 1);
				break;
			case 29:
				IssueRewarke (300*isDouble, 1);
				break;
			}
		}
		// isReplenish is cleared here, so a later normal sign-in gets the plain prefix.
		if (isReplenish) {
			tip="补签成功"+tip;
			isReplenish=false;
		} else {
			tip="签到成功"+tip;
		}
		SetIsSign (current_index, 1);
		// The cell is redrawn immediately, without waiting for updateSignIn.
		AwardPre [index].transform.Find ("HighLights").GetComponent<Image> ().enabled = false;
		AwardPre [index].transform.Find ("NoGot").gameObject.SetActive (false);
		AwardPre [index].transform.Find ("NumberText").GetComponent<Text> ().enabled = false;
		AwardPre [index].transform.Find ("Image").GetComponent<Image> ().enabled = false;
		AwardPre [index].transform.Find ("Got").gameObject.SetActive (true);
		isGet = false;
		OpenTip(3,true,tip);
	}
	public void onReplenish(int index){
		// At 10 make-ups this month, the limit tip shows and CannotReplenish closes it after three
		// one-second waits.
		if (GetReplenishNum () >= 10) {
			OpenTip(2,true,string.Empty);
			StartCoroutine (CannotReplenish ());
		} else {
			current_index = index-week;
			OpenTip (1, true, string.Empty);
		}
	}
	//点击观看广告按钮执行
	public void onWatchTheAds(){
		OpenTip(1,false,string.Empty);
		// AndroidJavaClass is Unity's Android bridge, so this path works only in Android builds.
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		jo.Call("PlayVideoAd","11");

	}
	//点击不观看广告按钮执行
	public void onNoWatchTheAds(){
		if(isGet){
			// Declining the double offer still pays the single reward, while declining a make-up
			// offer just closes the tip.
			onGetAward(current_index+week,1);
		}else{
			OpenTip (1, false, string.Empty);
		}
	}
	public void SignIncallback(){
		// A make-up is counted only on the make-up offer's callback. That offer cleared isGet, so
		// the later double offer's callback (with isGet true) does not count it again.
		if (isReplenish&&!isGet) {
			SetReplenishNum(GetReplenishNum()+1);
		}
		if(isGet){
			onGetAward(current_index+week,2);
		}else if(current_index==13&&GameSave.instance.charStatus[40] != 2||current_index==30&&GameSave.instance.charStatus[45] != 2){
			onGetAward(current_index+week,1);
		}else{
			OpenTip(4,true,string.Empty);
		}
	}
	private IEnumerator CannotReplenish(){
		for (int i = 0; i <= 2; i++) {
			yield return new WaitForSeconds (1f);
		}
		OpenTip (2, false, string.Empty);
	}
	/// <summary>
	/// Type 1 is the make-up offer, 2 the limit notice, 3 the result with a confirm button and 4
	/// the double offer. When isOpen is false, the whole panel is hidden whatever the type.
	/// </summary>
	private void OpenTip(int type,bool isOpen,string text){
		if (isOpen) {
			switch (type) {
			case 1:
				ReplenishTip.transform.Find ("Tip").Find ("TipText").GetComponent<Text> ().text = "　　观看广告即可补签遗漏签到，每月补签上限10次，是否观看广告视频？";
				ReplenishTip.transform.Find ("Tip").Find ("BtnConfirm").gameObject.SetActive (false);
				ReplenishTip.transform.Find ("Tip").Find ("BtnYes").gameObject.SetActive (true);
				ReplenishTip.transform.Find ("Tip").Find ("BtnNo").gameObject.SetActive (true);
				// A make-up offer is no double offer, whatever an earlier one left.
				isGet = false;
				break;
			case 2:
				ReplenishTip.transform.Find ("Tip").Find ("TipText").GetComponent<Text> ().text ="　　本月补签次数已上限";
				ReplenishTip.transform.Find ("Tip").Find ("BtnConfirm").gameObject.SetActive (false);
				ReplenishTip.transform.Find ("Tip").Find ("BtnYes").gameObject.SetActive (false);
				ReplenishTip.transform.Find ("Tip").Find ("BtnNo").gameObject.SetActive (false);
				break;
			case 3:
				ReplenishTip.transform.Find ("Tip").Find ("TipText").GetComponent<Text> ().text = "　　"+text;
				ReplenishTip.transform.Find ("Tip").Find ("BtnConfirm").gameObject.SetActive (true);
				ReplenishTip.transform.Find ("Tip").Find ("BtnYes").gameObject.SetActive (false);
				ReplenishTip.transform.Find ("Tip").Find ("BtnNo").gameObject.SetActive (false);
				break;
			case 4:
				ReplenishTip.transform.Find ("Tip").Find ("TipText").GetComponent<Text> ().text = "　　观看广告即可获得双倍奖励，是否观看广告视频？";
				ReplenishTip.transform.Find ("Tip").Find ("BtnConfirm").gameObject.SetActive (false);
				ReplenishTip.transform.Find ("Tip").Find ("BtnYes").gameObject.SetActive (true);
				ReplenishTip.transform.Find ("Tip").Find ("BtnNo").gameObject.SetActive (true);
				// isGet stays set until onGetAward or a make-up offer clears it.
				isGet = true;
				break;
			}
			ReplenishTip.SetActive (true);
		} else {
			ReplenishTip.SetActive (false);
		}
	}
}
