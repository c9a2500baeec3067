/*
 * Drives the stage screen as a lazily loaded singleton whose InitCom builds five player cards and
 * five award slots, wires the buttons, then hides all but the first of four tabs. Tab contents
 * come from TeamManager state through initTab0, initTab1 and initTab2 when a tab is opened.
 * Starting a match posts a request, swaps to a loading screen and removes this UI; the reply
 * updates the team's fight state, fills the shared enemyTeam and passes it to UIGame. A season
 * reset goes through a confirm dialog and a request, then redraws tabs 0 and 1 from the result.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class UIStage : UIBase
{
	private const string UIName = "UIStage";
	private UILabel labelStageTitle;
	private UILabel LabelTicket;
	private UILabel labelStagePower;
	private UILabel labelPower;
	private UILabel labelMyPower;
	private UILabel labelCountry;
	private UILabel labelMyCountry;
	private UISprite spriteCountry;
	private UISprite spriteMyCountry;
	private GameObject buttonStart;
	private GameObject buttonPass;
	private GameObject buttonReset;	
	
	/// <summary>
	/// Reused for every match: initEnemy overwrites its fields and the five Players slots allocated
	/// in InitCom, and it is handed to UIGame by ref.
	/// </summary>
	private TTeam enemyTeam = new TTeam(0);
	/// <summary>
	/// Index i in StagePlayers and StageItems lines up with index i of the player and item id
	/// arrays built in initTab0.
	/// </summary>
	private List<TStagePlayer> StagePlayers = new List<TStagePlayer>(5);
	private List<TStageItem> StageItems = new List<TStageItem>(5);
	/// <summary>
	/// One root per tab, Tab0 to Tab3; OnTab maps a button named "TabN" to slot N.
	/// </summary>
	private GameObject[] Tabs = new GameObject[4];
	private static UIStage instance = null;
	/// <summary>
	/// Loads the UI on first access; the "as" cast yields null if the loaded object is not a
	/// UIStage.
	/// </summary>
	public static UIStage Get {
		get {
			if (!instance) {
				instance = UIBase.LoadUI (UIName) as UIStage;
			}
			return instance;
		}
	}
	public static bool Visible {
		get {
			if (instance) {
				return instance.gameObject.activeInHierarchy;
			}
			return false;
		}
	}
	/// <summary>
	/// Hiding calls UIBase.RemoveUI rather than Show(false); showing with no instance loads one
	/// through Get; passing false with no instance does nothing.
	/// </summary>
	public static void UIShow(bool isShow) {
		if (instance) {
			if (!isShow) {
				UIBase.RemoveUI (UIName);
			}
			else {
				instance.Show (isShow);
			}
		}
		else if (isShow) {
			Get.Show(isShow);
		}
	}

	protected override void InitCom() {
		// Allocates the five player slots that initEnemy writes into.
		enemyTeam.Players = new TPlayerAttribute[5];
		SetBtnFun ("UIStage/Center/Exit/Button", UIMain.Get.OnBackToMain);
		SetBtnFun ("UIStage/Center/Tabs/Tab0/Button/Start", OnStage);
		SetBtnFun ("UIStage/Center/Tabs/Tab0/Button/Pass", OnPass);
		SetBtnFun ("UIStage/Center/Tabs/Tab0/Button/Reset", OnResetSeason);

		SetBtnFun ("UIStage/Center/Tabs/Tab1/Reset", OnResetSeason);

		// Every tab button calls OnTab, which reads the tab index from the clicked button's name.
		for (int i = 0; i < Tabs.Length; i ++) {
			SetBtnFun ("UIStage/Center/TopLine/Tabs/Tab" + i, OnTab);
		}
		//Tab0 1
		buttonStart = GameObject.Find("UIStage/Center/Tabs/Tab0/Button/Start");
		// These lookups run while every tab is still active; GameObject.Find skips inactive
		// objects, so they must come before the loop that hides the tabs.
		buttonPass = GameObject.Find("UIStage/Center/Tabs/Tab0/Button/Pass");
		buttonReset = GameObject.Find("UIStage/Center/Tabs/Tab0/Button/Reset");
		labelStageTitle = GameObject.Find("UIStage/Center/Tabs/Tab0/Title/Label").GetComponent<UILabel>();
		labelStagePower = GameObject.Find("UIStage/Center/Tabs/Tab0/Button/Power/Label").GetComponent<UILabel>();
		labelPower = GameObject.Find("UIStage/Center/Tabs/Tab0/Country/Power/Label").GetComponent<UILabel>();
		labelCountry = GameObject.Find("UIStage/Center/Tabs/Tab0/Country/Header/Title").GetComponent<UILabel>();
		spriteCountry = GameObject.Find("UIStage/Center/Tabs/Tab0/Country/Flag").GetComponent<UISprite>();
		labelMyPower = GameObject.Find("UIStage/Center/Tabs/Tab0/MyCountry/Power/Label").GetComponent<UILabel>();
		labelMyCountry = GameObject.Find("UIStage/Center/Tabs/Tab0/MyCountry/Header/Title").GetComponent<UILabel>();
		spriteMyCountry = GameObject.Find("UIStage/Center/Tabs/Tab0/MyCountry/Flag").GetComponent<UISprite>();
		//Items+Players
		GameObject root = GameObject.Find("UIStage/Center/Tabs/Tab0/Players");
		// One prefab is cloned five times, and cards sit 170 units apart, so card 3 is at x = 510.
		GameObject prefab = (GameObject) Resources.Load("Prefab/UIItems/ItemPlayer", typeof(GameObject));
		for (int i = 0; i < 5; i ++) {
			GameObject item = (GameObject) Instantiate(prefab, Vector3.zero, Quaternion.identity);
			// The clone is named by its index so the relative path lookups below, such as
			// "0/Header/Label", resolve into it; they run before it is moved under the Players
			// root.
			item.name = i.ToString();
			
			TStagePlayer player = new TStagePlayer();
			string prefix = i.ToString();
			player.Item = item;
			player.LabelName = GameObject.Find(prefix + "/Header/Label").GetComponent<UILabel>();
			player.LabelPower = GameObject.Find(prefix + "/Power/Label").GetComponent<UILabel>();
			player.SpriteColor = GameObject.Find(prefix + "/Color").GetComponent<UISprite>();
			player.Face = GameObject.Find(prefix + "/Face/SpriteFace");
			player.Hair = GameObject.Find(prefix + "/Face/SpriteHair");
			player.Jersey = GameObject.Find(prefix + "/Face/SpriteJersey");
			// Cards start blank; initTab0 fills them when the opponent country index is valid.
			player.LabelName.text = string.Empty;
			player.LabelPower.text = string.Empty;
			player.Face.GetComponent<UISprite>().spriteName = string.Empty;
			player.Hair.GetComponent<UISprite>().spriteName = string.Empty;
			player.Jersey.GetComponent<UISprite>().spriteName = string.Empty;

			player.Item.transform.parent = root.transform;
			player.Item.transform.localPosition = new Vector3(i * 170, 0, 0);
			player.Item.transform.localScale = Vector3.one;
			StagePlayers.Add(player);
		}
		root = GameObject.Find("UIStage/Center/Tabs/Tab0/Items");
		prefab = (GameObject) Resources.Load("Prefab/UIItems/ItemAward", typeof(GameObject));
		// Award slots use the same index naming, path lookups and 170-unit spacing as the player
		// cards.
		for (int i = 0; i < 5; i ++) {
			GameObject item = (GameObject) Instantiate(prefab, Vector3.zero, Quaternion.identity);
			item.name = i.ToString();
			
			TStageItem awardItem = new TStageItem();
			string prefix = i.ToString();
			awardItem.Item = item;
			awardItem.Picture = GameObject.Find(prefix + "/UISprite").GetComponent<UISprite>();
			awardItem.SpriteColor = GameObject.Find(prefix + "/Color").GetComponent<UISprite>();
			awardItem.Picture.spriteName = string.Empty;
			awardItem.SpriteColor.spriteName = string.Empty;

			awardItem.Item.transform.parent = root.transform;
			awardItem.Item.transform.localPosition = new Vector3(i * 170, 0, 0);
			awardItem.Item.transform.localScale = Vector3.one;
			StageItems.Add(awardItem);
		}
		// Runs before the tabs are hidden, so tab 0 already shows data when the screen first
		// appears.
		initTab0 ();

		// All tab roots are collected and hidden, then tab 0 is shown as the default.
		for (int i = 0; i < Tabs.Length; i ++) {
			Tabs[i] = GameObject.Find("UIStage/Center/Tabs/Tab" + i);
			Tabs[i].SetActive(false);
		}
		Tabs[0].SetActive (true);
	}

	protected override void InitText() {
		SetLabel ("UIStage/Center/Tabs/Tab0/Button/Pass/Label", TextConst.S(290));
		SetLabel ("UIStage/Center/Tabs/Tab0/Button/Reset/Label", TextConst.S(302));
		SetLabel ("UIStage/Center/Tabs/Tab1/Reset/Label", TextConst.S(302));

		SetLabel ("UIStage/Center/Tabs/Tab2/1UILabel", TextConst.S(300));
		SetLabel ("UIStage/Center/Tabs/Tab2/2UILabel", TextConst.S(299));
		// The same format text gets 4, 4, 8, 8, 16 and 16 for the six lower labels of the cup tab.
		SetLabel ("UIStage/Center/Tabs/Tab2/3UILabel", string.Format(TextConst.S(298), 4));
		SetLabel ("UIStage/Center/Tabs/Tab2/4UILabel", string.Format(TextConst.S(298), 4));
		SetLabel ("UIStage/Center/Tabs/Tab2/5UILabel", string.Format(TextConst.S(298), 8));
		SetLabel ("UIStage/Center/Tabs/Tab2/6UILabel", string.Format(TextConst.S(298), 8));
		SetLabel ("UIStage/Center/Tabs/Tab2/7UILabel", string.Format(TextConst.S(298), 16));
		SetLabel ("UIStage/Center/Tabs/Tab2/8UILabel", string.Format(TextConst.S(298), 16));

		for (int i = 0; i < 4; i ++) {
			// Tab titles use text ids 293 to 296 for tabs 0 to 3.
			SetLabel ("UIStage/Center/TopLine/Tabs/Tab" + i + "/Label", TextConst.S(293 + i));
		}
		for (int i = 0; i < 5; i ++) {
			// The five tutorial headers use text ids 314 to 318.
			SetLabel ("UIStage/Center/Tabs/Tab3/Tutorial" + i + "/Header/Title", TextConst.S(314 + i));
		}
	}

	/// <summary>
	/// Blanks tab 0, then fills it from TeamManager: own country, stage title, opponent country,
	/// and, when the opponent index is in range, the five opponent cards and award slots.
	/// </summary>
	private void initTab0() {
		buttonStart.SetActive(false);
		buttonPass.SetActive (false);
		buttonReset.SetActive (false);
		labelPower.text = "0";
		labelCountry.text = string.Empty;
		spriteCountry.spriteName = string.Empty;

		labelMyPower.text = "0";
		labelMyCountry.text = TeamManager.CountryName (TeamManager.Team.Country);
		spriteMyCountry.spriteName = TeamManager.CountryFlag(TeamManager.Team.Country);

		labelStagePower.text = "0";
		// With a PVE team available, the start button shows with the stage power cost as a
		// negative, e.g. StagePower 3 gives "-3"; otherwise only the reset button is offered.
		if (TeamManager.GetPVETeam ()) {
			buttonStart.SetActive(true);
			labelStagePower.text = "-" + TeamManager.StageLvs[TeamManager.Team.FightCount].StagePower.ToString();
		}
		else
			buttonReset.SetActive(true);
		
		labelStageTitle.text = TeamManager.GetPVETitle(TeamManager.Team.FightCount);
		labelCountry.text = TeamManager.CountryName (TeamManager.Team.FightCountry);
		spriteCountry.spriteName = TeamManager.CountryFlag(TeamManager.Team.FightCountry);

		if (TeamManager.Team.FightCountry >=0 && TeamManager.Team.FightCountry < TeamManager.Countrys.Length) {
			int[] playerIds = new int[5] {TeamManager.Countrys[TeamManager.Team.FightCountry].Id0, 
				TeamManager.Countrys[TeamManager.Team.FightCountry].Id1, 
				TeamManager.Countrys[TeamManager.Team.FightCountry].Id2, 
				TeamManager.Countrys[TeamManager.Team.FightCountry].Id3, 
				TeamManager.Countrys[TeamManager.Team.FightCountry].Id4};
			// The first award id is the opponent country index plus one; the other four come from
			// the current stage level's item ids.
			int[] itemIds = new int[5] {TeamManager.Team.FightCountry + 1, 
				TeamManager.StageLvs[TeamManager.Team.FightCount].ItemID1, 
				TeamManager.StageLvs[TeamManager.Team.FightCount].ItemID2, 
				TeamManager.StageLvs[TeamManager.Team.FightCount].ItemID3, 
				TeamManager.StageLvs[TeamManager.Team.FightCount].ItemID4};
			for (int i = 0; i < 5; i ++) {
				StagePlayers[i].LabelName.text = TeamManager.PlayerName(playerIds[i]);
				StagePlayers[i].SpriteColor.color = TeamManager.GetPlayerColor (0);
				TeamManager.SetFacePicture(StagePlayers[i].Face, StagePlayers[i].Hair, StagePlayers[i].Jersey, 
				                           TeamManager.Team.FightCountry + 1, playerIds[i]);
				// An award id missing from DItems hides its slot instead of drawing a picture.
				if (TeamManager.DItems.ContainsKey(itemIds[i])) {
					TextureManager.SetItemPic(StageItems[i].Picture, itemIds[i]);
				}
				else {
					StageItems[i].Item.SetActive(false);
				}
			}
		}
	}

	private void initTab1() {
		if (TeamManager.Team.PVETeams != null) {
			for (int i = 0; i < TeamManager.Team.PVETeams.Length; i ++) {
				// Teams fill groups of four: index 5 gives k = 2 and j = 2, so "Group2/2"; labels
				// that are not found are skipped.
				int j = i % 4 + 1;
				int k = i / 4 + 1;
				GameObject teamLabel = GameObject.Find(string.Format("UIStage/Center/Tabs/Tab1/Group{0}/{1}/UILabel", k, j));
				if (teamLabel) {
					teamLabel.GetComponent<UILabel>().text = TeamManager.CountryName(TeamManager.Team.PVETeams[i].No) + 
						TeamManager.Team.PVETeams[i].Score.ToString();
				}
			}
		}
	}

	private void initTab2() {
		// Clears the sixteen cup match slots named 49 to 64; flag objects are numbered 0 and 1,
		// while team and score labels are numbered 1 and 2.
		for (int i = 49; i <= 64; i ++) {
			for (int j = 0; j < 2; j ++) {
				GameObject.Find(string.Format("UIStage/Center/Tabs/Tab2/{0}/UILabelTeam{1}", i, j + 1)).GetComponent<UILabel>().text = string.Empty;
				GameObject.Find(string.Format("UIStage/Center/Tabs/Tab2/{0}/UILabelScore{1}", i, j + 1)).GetComponent<UILabel>().text = string.Empty;
				GameObject.Find(string.Format("UIStage/Center/Tabs/Tab2/{0}/SpriteFlag{1}", i, j)).GetComponent<UISprite>().spriteName = string.Empty;
			}
		}
		if (TeamManager.Team.PVECup != null) {
			for (int i = 0; i < TeamManager.Team.PVECup.Length; i ++) {
				// Cup entry i is drawn into slot 49 + i, so entry 0 goes to slot 49.
				SetCupTeam(i);
			}
		}
	}

	/// <summary>
	/// Draws one cup entry as its own country against the opponent of its first game, with both
	/// scores; an entry with no games leaves the cleared slot blank, and only UnityException is
	/// swallowed.
	/// </summary>
	private void SetCupTeam(int index) {
		if (TeamManager.Team.PVECup != null && index < TeamManager.Team.PVECup.Length &&
			TeamManager.Team.PVECup[index].Games != null && TeamManager.Team.PVECup[index].Games.Length > 0) {
			string prefix = "UIStage/Center/Tabs/Tab2/" + (49 + index).ToString() + "/";
			try {
				GameObject.Find (prefix + "SpriteFlag0").GetComponent<UISprite> ().spriteName = TeamManager.CountryFlag (TeamManager.Team.PVECup [index].No);
				GameObject.Find (prefix + "SpriteFlag1").GetComponent<UISprite> ().spriteName = TeamManager.CountryFlag (TeamManager.Team.PVECup [index].Games [0].No2);
				GameObject.Find (prefix + "UILabelTeam1").GetComponent<UILabel> ().text = TeamManager.CountryName (TeamManager.Team.PVECup [index].No);
				GameObject.Find (prefix + "UILabelTeam2").GetComponent<UILabel> ().text = TeamManager.CountryName (TeamManager.Team.PVECup [index].Games [0].No2);
				GameObject.Find (prefix + "UILabelScore1").GetComponent<UILabel> ().text = TeamManager.Team.PVECup [index].Games [0].Score1.ToString ();
				GameObject.Find (prefix + "UILabelScore2").GetComponent<UILabel> ().text = TeamManager.Team.PVECup [index].Games [0].Score2.ToString ();
			} catch (UnityException) {
			
			}
		}
	}

	/// <summary>
	/// Hides all tabs, then shows the one parsed from the clicked button's name, e.g. "Tab2" gives
	/// 2, and a failed parse leaves 0; tabs 0 to 2 are refreshed on each open, and tab 3 is only
	/// shown.
	/// </summary>
	public void OnTab() {
		for (int i = 0; i < Tabs.Length; i ++) {
			Tabs[i].SetActive(false);
		}
		int tab = 0;
		int.TryParse (UIButton.current.name.Substring (3), out tab);
		if (tab < Tabs.Length) {
			Tabs [tab].SetActive (true);
			switch (tab) {
			case 0:
				initTab0();
				break;
			case 1:
				initTab1();
				break;
			case 2:
				initTab2();
				break;
			}
		}
	}

	public void OnStage() {
		//前往比賽頁面
		if (TeamManager.CheckPVEPower()) {
			// The tutorial is hidden and the request sent only when CheckPVEPower passes.
			UITutorial.UIShow(false);
			SendPVE();
		}
	}

	public void OnPass() {

	}

	/// <summary>
	/// Handles the reset reply: it applies the new power, group teams and cup data, then redraws
	/// tabs 0 and 1, and tab 2 picks up the cup data the next time it is opened.
	/// </summary>
	void waitResetSeason(bool ok, WWW www) {
		if (ok) {
			TSeasonResult result = (TSeasonResult)JsonConvert.DeserializeObject (www.text, typeof(TSeasonResult));
			TeamManager.SetTeamPower(result.Power);
			TeamManager.Team.PVETeams = result.PVETeams;
			TeamManager.Team.PVECup = result.PVECup;
			initTab0 ();
			initTab1 ();
		}
	}

	/// <summary>
	/// Dialog callback; only a confirm sends the reset request, with no form data.
	/// </summary>
	void askResetSeason(bool flag) {
		if (flag) {
			UIController.Get.SendHttp("http://game-server.example/resetseason", new TBooleanWWWObj(waitResetSeason), null, false, false);
		}
	}

	public void OnResetSeason() {
		// A reset needs team power of at least 6; below that, e.g. at 5, a red hint with 6
		// formatted into it is shown and no dialog opens.
		if (TeamManager.Team.Power >= 6) {
			UIDialog.Get.ShowDialog (TextConst.S (303), TextConst.S(304), askResetSeason, 0, 0);
		}
		else {
			UIHint.Get.ShowHint(string.Format(TextConst.S(167), 6), Color.red);
		}
	}

	//================================================================================

	private void askPVE(bool flag) {
		if (flag) {
			SendPVE();
		}
	}

	/// <summary>
	/// Handles the SendPVE reply. On success it stores the fight count, opponent country and power,
	/// and starts the game only if initEnemy accepts the country. On failure it hides the loading
	/// screen and shows the main UI, because this screen was already removed.
	/// </summary>
	private void waitPVEStart(bool ok, WWW www) {
		if (ok) {
			TPveStartResult result = (TPveStartResult)JsonConvert.DeserializeObject(www.text, typeof(TPveStartResult));
			TeamManager.Team.FightCount = result.FightCount;
			TeamManager.Team.FightCountry = result.FightCountry;
            TeamManager.SetTeamPower(result.Power);
            if (initEnemy(result.FightCountry, result.FightCount)) {
                UIGame.Get.InitGame(ref enemyTeam);
            }
		}
		else {
			UILoadingGame.UIShow(false);
			UIMain.UIShow(true);
		}
	}

	/// <summary>
	/// Fills enemyTeam from the country's five player ids and returns false, changing nothing, when
	/// the country index is out of range.
	/// </summary>
	bool initEnemy(int country, int count) {
		if (country >= 0 && country < TeamManager.Countrys.Length) {
			int[] playerIds = new int[5] {TeamManager.Countrys[country].Id0, 
				TeamManager.Countrys[country].Id1, 
				TeamManager.Countrys[country].Id2, 
				TeamManager.Countrys[country].Id3, 
				TeamManager.Countrys[country].Id4};
			enemyTeam.Country = country;
			enemyTeam.Jersey = country;
			enemyTeam.TeamName = TeamManager.CountryName(country);
            enemyTeam.Lv = TeamManager.getStageLv(TeamManager.Team.CupWin, count);
			enemyTeam.TeamStart = new int[5];
            for (int i = 0; i < playerIds.Length; i++) {
                // Ids unknown to DPlayers get TeamStart -1; known players start in their own index
                // and position.
                if (TeamManager.DPlayers.ContainsKey(playerIds[i])) {
                    enemyTeam.TeamStart[i] = i;
                    enemyTeam.Players[i].ID = playerIds[i];
                    enemyTeam.Players[i].Lv = enemyTeam.Lv;
                    enemyTeam.Players[i].Position = i;
                    // The first getStarNum players get the raw star level and the rest get it
                    // raised to at least 0; with a star count of 2, players 0 and 1 take getStarLv
                    // as is, and players 2 to 4 take Max(0, getStarLv).
                    if (i < TeamManager.getStarNum(TeamManager.Team.CupWin, count)) {
                        enemyTeam.Players[i].Star = TeamManager.getStarLv(TeamManager.Team.CupWin, count);
                    }
                    else {
                        enemyTeam.Players[i].Star = Mathf.Max(0, TeamManager.getStarLv(TeamManager.Team.CupWin, count));
                    }
                }
                else {
                    enemyTeam.TeamStart[i] = -1;
                }
            }
            return true;
		}
		return false;
	}

	/// <summary>
	/// Posts the start request with PassCount 0, then shows the loading screen and removes this UI
	/// at once without waiting for the reply; waitPVEStart handles the outcome.
	/// </summary>
	public void SendPVE() {
		WWWForm form = new WWWForm();
		form.AddField("PassCount", 0);
		UIController.Get.SendHttp("http://game-server.example/pvestart", new TBooleanWWWObj(waitPVEStart), form, true, false);

		UILoadingGame.UIShow(true);
		UIShow(false);
	}
}
