/*
 * Runs the main lobby screen. The UI is a singleton loaded on first use, and its setup wires the
 * top-left stat buttons, four top-right function tabs and five bottom player slots. InitMainUI is
 * the entry sequence: it shows the screen, fills the team labels from TeamManager.Team, spawns an
 * animated 3D model per starting player under the shared PlayerModels root, then picks a tutorial
 * step and starts the music. Stat setters replay a scale tween only when the displayed text
 * changes. Button handlers call CloseMainUI to hide the other panels before opening the screen
 * they route to.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class UIMain : UIBase {
	
	private const string UIName = "UIMain";
	public GameObject PlayerTrain;
	private GameObject PlayerModels;
	private TweenScale tweenMoney;
	private TweenScale tweenPower;
	private TweenScale tweenDiamond;
	private TweenScale tweenLv;
	private UISprite SpriteCountry;
	public UILabel LabelTeamName;
	private UILabel LabelLv;
	private UILabel LabelMoney;
	private UILabel LabelPower;
	private UILabel LabelDiamond;
	/// <summary>
	/// Keyed by index into TeamManager.Team.Players, not by bottom slot. Entries are reused on
	/// later refreshes and only hidden, never removed, when a player no longer qualifies.
	/// </summary>
	public Dictionary<int, TPlayerItem> PlayerItems = new Dictionary<int, TPlayerItem>();
	/// <summary>
	/// LabelNames and UIPlayerSelects are indexed by bottom slot 0 to 4, and UIMainFunSelects by
	/// top-right tab 0 to 3.
	/// </summary>
	private UILabel[] LabelNames = new UILabel[5];
	private GameObject[] UIMainFunSelects = new GameObject[4];
	private GameObject[] UIPlayerSelects = new GameObject[5];
	
	private static UIMain instance = null;
	public static UIMain Get {
		get {
			// Unity's bool test is false for a destroyed object, so a destroyed screen is loaded
			// again on the next access.
			if (!instance) instance = LoadUI(UIName) as UIMain;
			return instance;
		}
	}
	/// <summary>
	/// Showing goes through Get so the UI is created if needed. Hiding acts only on an existing
	/// instance, and also hides the models and clears both sets of highlights.
	/// </summary>
	public static void UIShow(bool isShow) {
		if (isShow) {
			Get.Show(isShow);
			instance.ShowPlayerInfo(true);
		} else if (instance) {
			instance.Show(false);
						
			instance.PlayerModels.SetActive(false);
			instance.ClosePlayerInfo();
			instance.CloseMainFun();
		}
	}
	public void ShowPlayerInfo(bool isShow) {
		PlayerModels.SetActive(isShow);
	}
	
	public static bool Visible { get { return instance ? instance.gameObject.activeInHierarchy : false; } }
	
	/// <summary>
	/// If any lookup throws, the exception is only logged and the lookups after it are skipped.
	/// </summary>
	protected override void InitCom() {
		try {
			SetBtnFun("UIMain/TopLeft/TeamName", OnTeamName);
			SetBtnFun("UIMain/TopLeft/Setting", OnTeamManage);
			SetBtnFun("UIMain/TopLeft/Money", OnMoney);
			SetBtnFun("UIMain/TopLeft/Power", OnPower);
			SetBtnFun("UIMain/TopLeft/Diamond", OnDiamond);
			
			for (int i = 0; i < UIMainFunSelects.Length; i++) {
				// OnMainFun parses these button names "0" to "3" to pick the tab.
				SetBtnFun("UIMain/TopRight/" + i.ToString(), OnMainFun);
				UIMainFunSelects[i] = GameObject.Find("UIMain/TopRight/" + i.ToString() + "/Selected");
				UIMainFunSelects[i].SetActive(false);
			}
			
			for (int i = 0; i < 5; i++)
				SetBtnFun("UIMain/Bottom/" + i.ToString(), OnSelectPlayer);
			
			LabelTeamName = GameObject.Find("UIMain/TopLeft/TeamName/Label").GetComponent<UILabel>();
			LabelLv = GameObject.Find("UIMain/TopLeft/Lv/Label").GetComponent<UILabel>();
			LabelMoney = GameObject.Find("UIMain/TopLeft/Money/Label").GetComponent<UILabel>();
			LabelPower = GameObject.Find("UIMain/TopLeft/Power/Label").GetComponent<UILabel>();
			LabelDiamond = GameObject.Find("UIMain/TopLeft/Diamond/Label").GetComponent<UILabel>();
			SpriteCountry = GameObject.Find("UIMain/TopLeft/Country").GetComponent<UISprite>();
			
			// The tweens sit on the same objects as the stat labels, and each finish delegate puts
			// its label back to unit scale.
			tweenMoney = GameObject.Find("UIMain/TopLeft/Money/Label").GetComponent<TweenScale>();
			tweenMoney.onFinished.Add(new EventDelegate(OnMoneyTweenFinish));
			tweenPower = GameObject.Find("UIMain/TopLeft/Power/Label").GetComponent<TweenScale>();
			tweenPower.onFinished.Add(new EventDelegate(OnPowerTweenFinish));
			tweenDiamond = GameObject.Find("UIMain/TopLeft/Diamond/Label").GetComponent<TweenScale>();
			tweenDiamond.onFinished.Add(new EventDelegate(OnDiamondTweenFinish));
			tweenLv = GameObject.Find("UIMain/TopLeft/Lv/Label").GetComponent<TweenScale>();
			tweenLv.onFinished.Add(new EventDelegate(OnLvTweenFinish));
			
			for (int i = 0; i < LabelNames.Length; i++) {
				LabelNames[i] = GameObject.Find("UIMain/Bottom/" + i.ToString() + "/Name").GetComponent<UILabel>();
				LabelNames[i].text = string.Empty;
				UIPlayerSelects[i] = GameObject.Find("UIMain/Bottom/" + i.ToString() + "/Selected");
				UIPlayerSelects[i].SetActive(false);
			}
			
			PlayerTrain = (GameObject)Resources.Load("Prefab/SoccerPlayerTrain", typeof(GameObject));
			// Every player model is parented under this empty root, so one SetActive call shows or
			// hides them all.
			PlayerModels = new GameObject();
			PlayerModels.name = "PlayerModels";
		} catch (System.Exception e) {
			Debug.Log(e.ToString());
		}
	}
	
	protected override void InitText() {
		SetLabel("UIMain/TopRight/0/Label", TextConst.S(154));
		SetLabel("UIMain/TopRight/1/Label", TextConst.S(155));
		SetLabel("UIMain/TopRight/2/Label", TextConst.S(312));
		SetLabel("UIMain/TopRight/3/Label", TextConst.S(313));
	}
		
	//當主控台畫面出現後的流程，依順序
	#region UIMainStartInit()
	public void InitMainUI() {
		// Showing comes first because UIShow(true) loads the UI, and the label and model steps
		// need the fields that InitCom sets.
		UIShow(true);
		
		try {
			
			ResetTeamInformation();
			InitPlayerInformation();
			
			// A named team gets tutorial (2,1) only while it is a beginner, and an unnamed team
			// always gets tutorial (1,1).
			if ( !string.IsNullOrEmpty(TeamManager.Team.TeamName) ) {
				if ( TeamManager.IsBeginner() )
					UITutorial.Get.ShowTutorial(2,1,true);
			}
			else UITutorial.Get.ShowTutorial(1,1,true);
			
			SoundManage.PlayBGM(0);
		
		} catch (System.Exception e) {
			Debug.Log(e);
		}
	}
	#endregion
	
	//初始化3D場景
	#region InitPlayerInformation()
	public void InitPlayerInformation() {
		// The root is reactivated here because UIShow(false) or ShowPlayerInfo(false) may have
		// hidden it.
		PlayerModels.SetActive(true);
		if (TeamManager.Team.TeamStart != null)
		for (int i = 0; i < TeamManager.Team.TeamStart.Length; i++) {
			int playerIndex = TeamManager.Team.TeamStart[i];
			AddPlayerItem(playerIndex);
			
			if (i < LabelNames.Length)
			LabelNames[i].text = TextConst.S(305+i) + "\n" + TeamManager.PlayerName(TeamManager.Team.Players[playerIndex].ID);
		}
	}
	#endregion 
	
	//依照主控台的TEAM資訊，來設定各ITEM的旗幟跟屬性
	#region ResetTeamInformation()
	public void ResetFlag() {
		// ResetTeamInformation does not call this, so the flag is refreshed separately.
		SpriteCountry.spriteName = TeamManager.CountryFlag(TeamManager.Team.Country);
	}
	/// <summary>
	/// Money, level and diamonds are written straight to their labels with no tween. Power goes
	/// through SetTeamPower, which tweens when its text changes.
	/// </summary>
	public void ResetTeamInformation(){
		LabelTeamName.text = TeamManager.Team.TeamName;
		LabelLv.text = TeamManager.Team.Lv.ToString();
		LabelMoney.text = TeamManager.Team.Money.ToString();
		SetTeamPower();
		LabelDiamond.text = TeamManager.Team.Diamond.ToString();
	}
	#endregion
	
	//TEAM屬性更動監聽與觸發動畫
	#region Tween()
	public void SetTeamMoney(){
		string str = TeamManager.Team.Money.ToString();
		// The comparison is on text: with Money 1200 and the label already "1200" nothing happens,
		// while a label of "1000" is updated and the tween is replayed.
		if (str != LabelMoney.text) {
			LabelMoney.text = str;
			
			// The scale is reset before replaying, so a tween cut off mid-animation restarts from
			// normal size.
			LabelMoney.transform.localScale = Vector3.one;
			tweenMoney.ResetToBeginning();
			tweenMoney.PlayForward();	
		}
	}
	public void SetTeamPower() {
		// Shows current power over the cap, for example Power 30 with MaxPower 60 gives "30/60".
		string str = string.Format("{0}/{1}",TeamManager.Team.Power,TeamManager.MaxPower());
		if (str != LabelPower.text) {
			LabelPower.text = str;
			
			LabelPower.transform.localScale = Vector3.one;
			tweenPower.ResetToBeginning();
			tweenPower.PlayForward();	
		}
	}
	public void SetTeamDiamond(){
		string str = TeamManager.Team.Diamond.ToString();
		if (str != LabelDiamond.text) {
			LabelDiamond.text = str;
			
			LabelDiamond.transform.localScale = Vector3.one;
			tweenDiamond.ResetToBeginning();
			tweenDiamond.PlayForward();	
		}
	}
	public void SetTeamLv(){
		string str = TeamManager.Team.Lv.ToString();
		if (str != LabelLv.text) {
			LabelLv.text = str;
		
			LabelLv.transform.localScale = Vector3.one;
			tweenLv.ResetToBeginning();
			tweenLv.PlayForward();	
		}
	}
	/// <summary>
	/// Writes the name into the team data as well as the label, with no tween.
	/// </summary>
	public void SetTeamName(string name){
		TeamManager.Team.TeamName=name;
		LabelTeamName.text=name;
	}
	#endregion
	
	#region AllTweens()
	/// <summary>
	/// The model is shown only when the player's ID is in DPlayers and its CountryNo equals
	/// Team.Country plus one. An existing model just replays "dance3". A new one is placed at x -8
	/// and z 8.7 + Position*2, so Position 2 gives z 12.7, turned 270 degrees about Y and named
	/// after the index. The player look is reapplied on every call.
	/// </summary>
	private void AddPlayerItem(int i) {
		int pid = TeamManager.Team.Players[i].ID;
		if (TeamManager.DPlayers.ContainsKey(pid) && TeamManager.DPlayers[pid].CountryNo == TeamManager.Team.Country+1) {
			if (PlayerItems.ContainsKey(i)) {
				string trainName = "dance"+(3).ToString();
				PlayerItems[i].Module.GetComponent<Animation>().Play(trainName);
			} else {
				TPlayerItem playerItem = new TPlayerItem();
				playerItem.Module = (GameObject)Instantiate(PlayerTrain,new Vector3(-8.0f,0.05f,8.7f+TeamManager.DPlayers[pid].Position*2.0f),Quaternion.Euler(new Vector3(0.0f,270.0f,0.0f)));
				playerItem.Module.name = i.ToString();
				playerItem.Module.transform.parent = PlayerModels.transform;
				
				string trainName = "dance"+(3).ToString();
				playerItem.Module.GetComponent<Animation>().Play(trainName);
				
				PlayerItems.Add(i,playerItem);
			}
	
			PlayerItems[i].Module.SetActive(true);
			TeamManager.SetPlayerLook(TeamManager.Team.Country, 
									  TeamManager.Team.Players[i].ID, 
									  PlayerItems[i].Module);
		} else {
			// A player who does not qualify keeps its entry, and only its model is hidden.
			if (PlayerItems.ContainsKey(i)) {
				PlayerItems[i].Module.SetActive(false);
			}
		}
	}
	#endregion
	
	/// <summary>
	/// The reshow reactivates the models, and InitPlayerInformation then re-syncs the models and
	/// name labels with the current starting lineup. Team labels are not refreshed here.
	/// </summary>
	public void OnBackToMain() {
		CloseMainUI();
		UIShow(true);
		InitPlayerInformation();
	}
	
	/// <summary>
	/// Clears the tab highlights and hides the team-manage, stage and player screens. The main
	/// screen and the mall are left as they are.
	/// </summary>
	public void CloseMainUI() {
		CloseMainFun();
		UITeamManage.UIShow(false);
		UIStage.UIShow(false);
		UIPlayer.UIShow(false);
	}
	
	public void ClosePlayerInfo() {
		for (int i = 0; i < UIPlayerSelects.Length; i++) {
			UIPlayerSelects[i].SetActive(false);
		}
	}
	/// <summary>
	/// The slot comes from the button name and goes through TeamStart to a player index. The
	/// highlight and the player screen open only if PlayerItems has an entry for that index, which
	/// exists once a model was created, even if that model is now hidden.
	/// </summary>
	public void OnSelectPlayer() {
		ClosePlayerInfo();
		CloseMainUI();
		int slot = int.Parse(UIButton.current.name);
		int playerIndex = TeamManager.Team.TeamStart[slot];
		if (PlayerItems.ContainsKey(playerIndex)) {
			UIPlayerSelects[slot].SetActive(true);
			UIPlayer.UIShow(true);
			UIPlayer.Get.SelectPlayer(playerIndex);
		}
	}
	public void OnTeamName() {
		UITutorial.UIShow(false);
		UITeamName.UIShow(true);
		// The editor opens filled with the current name, and SetTeamName with that same name
		// re-syncs the label.
		UITeamName.Get.EditTeamName.value=TeamManager.Team.TeamName;
		SetTeamName(TeamManager.Team.TeamName);
	}
	
	public void OnTeamManage() {
		CloseMainUI();
		ShowPlayerInfo(false);
		UITeamManage.UIShow(true);
		UITeamManage.Get.TeamManagePage(0);
	}
	
	public void OnMoney() {
		UIMall.Get.OnOpenMall();
	}
	
	/// <summary>
	/// On success, the new diamond and power totals and the buy count from the server replace the
	/// local values, then every team label is refreshed. A failed request changes nothing.
	/// </summary>
	private void waitBuyPower(bool ok, WWW www) {
		if (ok) {
			TResultBuyPower result = (TResultBuyPower)JsonConvert.DeserializeObject(www.text, typeof(TResultBuyPower));
			TeamManager.SetTeamDiamond(result.Diamond);
			TeamManager.SetTeamPower(result.Power);
			TeamManager.Team.PowerBuyCount = result.PowerBuyCount;
			ResetTeamInformation();
		}
	}
	private void askBuyPower(bool flag) {
		// Runs only when the dialog returns true, and the request sends no form.
		if (flag) UIController.Get.SendHttp("http://game-server.example/buypower", 
												new TBooleanWWWObj(waitBuyPower),
												null);
	}
	public void OnPower() {
		
		// The price uses integer division: buy counts 0 and 1 cost 50, counts 2 and 3 cost 100,
		// and count 4 costs 150. Once the count reaches Max_BuyPowerCount, only the red hint
		// appears.
		if (TeamManager.Team.PowerBuyCount < GameConst.Max_BuyPowerCount)
			UIDialog.Get.ShowDialog(TextConst.S(278),
									string.Format(TextConst.S(279), (TeamManager.Team.PowerBuyCount+2)/2*50,GameConst.Value_BuyPower,TeamManager.Team.PowerBuyCount,GameConst.Max_BuyPowerCount),
									new HandleAsk(askBuyPower));
		else UIHint.Get.ShowHint(TextConst.S(280), Color.red);
	}
	
	public void OnDiamond() {
		UIMall.Get.OnOpenMall();
	}
	
	public void CloseMainFun(){ 
		for(int i=0;i<UIMainFunSelects.Length;i++) {
			UIMainFunSelects[i].SetActive(false);
		}			
	}
	public void OnMainFun() {
		CloseMainUI();
		int funIndex = -1;
		// int.TryParse sets funIndex to 0 when parsing fails, so a non-numeric name selects entry 0,
		// not -1.
		int.TryParse(UIButton.current.name, out funIndex);
		// Valid tabs light their highlight and then route: 0 to stages, 1 to the schedule, 2 to
		// the mall, 3 to the ranking.
		if (funIndex >= 0 && funIndex < UIMainFunSelects.Length) {
			UIMainFunSelects[funIndex].SetActive(true);
			switch (funIndex) {
			case 0: OnPVE(); break;
			case 1: OnPVP(); break;
			case 2: OnStore(); break;
			case 3: OnSocial(); break;
			}
		}
	}
	
	public void OnPVE() {
		// The models and any tutorial are hidden before the stage screen opens, and beginners then
		// get tutorial (3,1).
		ShowPlayerInfo(false);
		UITutorial.UIShow(false);
		UIStage.UIShow(true);
		if (TeamManager.IsBeginner()) UITutorial.Get.ShowTutorial(3,1,true);
	}
	
	public void OnPVP() {
		UISchedule.Get.LoadSchedule();
	}
	
	public void OnStore() {
		UIMall.Get.OnOpenMall();
	}
	
	public void OnSocial() {
		UIController.Get.OnRank();
	}
	
	/// <summary>
	/// Each tween-finish handler returns its label to unit scale, so every label comes to rest at
	/// normal size.
	/// </summary>
	public void OnMoneyTweenFinish(){
		LabelMoney.transform.localScale = Vector3.one;
	}
	public void OnPowerTweenFinish(){
		LabelPower.transform.localScale = Vector3.one;		
	}
	public void OnDiamondTweenFinish(){
		LabelDiamond.transform.localScale = Vector3.one;
	}
	public void OnLvTweenFinish(){
		LabelLv.transform.localScale = Vector3.one;
	}
}
