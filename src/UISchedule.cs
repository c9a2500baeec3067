/*
 * Drives a schedule screen with four pages and a per-day betting panel, built on the shared UI
 * base and reading match data from TeamManager.ScheduleData. LoadSchedule fetches and parses the
 * schedule once, builds the day tiles on page 1, then shows the window. A day tile opens the
 * betting panel for every match on that date; each match row keeps separate stakes for two bet
 * modes in betDiamonds. Placing a bet shows a confirmation dialog and, if confirmed, askBet posts
 * the chosen match, kind and stake, whose reply updates the team's bets and diamonds. Page 4 lists
 * those bets and can send a request that claims awards.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class UISchedule : UIBase
{
	const string UIName = "UISchedule";
	/// <summary>
	/// Cached singleton; it stays null until Get first loads the UI through LoadUI.
	/// </summary>
	static UISchedule instance = null;
	public static UISchedule Get
	{
		get
		{
			if(!instance)
			{
				instance = LoadUI(UIName) as UISchedule;
			}
			return instance;
		}
	}
	/// <summary>
	/// Reports false when the UI was never loaded, without creating it as Get would.
	/// </summary>
	public static bool Visible
	{
		get{
			if(instance)
			{
				return instance.gameObject.activeInHierarchy;
			}
			return false;
		}
	}

	/// <summary>
	/// Showing goes through Get and so may load the UI; hiding only touches an existing instance,
	/// so closing an unloaded screen creates nothing.
	/// </summary>
	public static void UIShow(bool isShow)
	{
		if(isShow)
		{
			Get.Show(isShow);
		}
		else
		{
			if(instance)
			{
				instance.Show(isShow);
			}
		}
	}
	//UI
	GameObject UISchedulePage1 = null;
	GameObject UISchedulePage2 = null;
	GameObject UISchedulePage3 = null;
	GameObject UISchedulePage4 = null;
	GameObject UIScheduleAward = null;
	GameObject UISchedulePageButton = null;
	GameObject UIScheduleWeek = null;
	GameObject UIScheduleGameEvent = null;
	GameObject UIScheduleTotalbet = null;
	GameObject UIScheduleHandicapbet = null;
	GameObject UISchedulePrve = null;
	GameObject SrollViewSchedule = null;
	UIDraggableCamera CameraSchedule = null;
	
	/// <summary>
	/// One panel per match row in the betting view, indexed 0 to MaxGames-1.
	/// </summary>
	GameObject[] UIScheduleGames;
	/// <summary>
	/// Second index 0 is the row's Event0 group (kinds 0 and 1, with flags, score and rate labels);
	/// index 1 is its Event1 group (kinds 2 to 4, with the Sum rate labels).
	/// </summary>
	GameObject[,] UIEvents;
	UILabel labelGameDate = null;
	UILabel labelGroupDate = null;
	UILabel labelGroupTeam1 = null;
	UILabel labelGroupTeam2 = null;
	UILabel labelGroupScore = null;
	UISprite[,] spriteTeamFlag = null;
	UILabel[] labelGameTeam = null;
	UILabel[] labelGameTime = null;
	UILabel[] labelBetHint = null;
	UILabel [,] labelHandicapbetScore = null;
	UILabel [,] labelTotalbetRate = null;
	UILabel [,] labelHandicapbetRate = null;
	List<UILabel> labelBetTeams = new List<UILabel>();
	List<UILabel> labelBetAwards = new List<UILabel>();
	/// <summary>
	/// Caps the rows in the betting view; every per-row array and both dimensions of betDiamonds
	/// are sized from it.
	/// </summary>
	const int MaxGames = 4;
	const int MaxBetDiamond = 8000;
	const int MinBetDiamond = 50;
	const int BaseBetDiamond = 50;
	/// <summary>
	/// Multiplier applied to stake times rate when OnBet previews the payout in the confirmation
	/// text.
	/// </summary>
	const float BetCost = 0.965f;
	bool loaded = false;
	/// <summary>
	/// Maps a visible row index to the ScheduleData index of the match shown there; OnGameEvent
	/// fills it and OnBet reads it.
	/// </summary>
	int [] scheduleNo = new int[UISchedule.MaxGames];
	/// <summary>
	/// Starts at 0, which matches no page button, so the first page click always switches pages.
	/// </summary>
	int pageSchedule = 0;
	/// <summary>
	/// Stake per bet mode and row, stepped in units of 50 between MinBetDiamond and MaxBetDiamond;
	/// it keeps its value between openings of the betting view and is reset only in InitCom.
	/// </summary>
	int [,] betDiamonds = new int[2,UISchedule.MaxGames];
	/// <summary>
	/// betIndex, betKind and betDiamond are set by OnBet before the dialog opens and read later by
	/// askBet, so a second OnBet before confirming overwrites what will be sent.
	/// </summary>
	int betIndex;
	int betKind;
	int betDiamond;
	/// <summary>
	/// Selects which Event group each row shows and which column of betDiamonds is used.
	/// </summary>
	int betMode = 0;                   //0:totalbet 1:Handicapbet
	/// <summary>
	/// Looks up every fixed child of the window by path, wires the buttons, fills static label
	/// texts, and leaves page 1 showing with the betting panel and back button hidden.
	/// </summary>
	protected override void  InitCom()
	{
		//Page
		UISchedulePage1 = GameObject.Find(UIName +"/Window/Page1");
		UISchedulePage2 = GameObject.Find(UIName +"/Window/Page2");
		UISchedulePage3 = GameObject.Find(UIName +"/Window/Page3");
		UISchedulePage4 = GameObject.Find(UIName +"/Window/Page4");
		UISchedulePageButton = GameObject.Find(UIName +"/Window/PageButton");
		UIScheduleWeek = GameObject.Find(UIName +"/Window/Page1/Week");		
		UISchedulePrve = GameObject.Find(UIName +"/Window/Prve");
		// The back button is only needed inside the betting panel, so it starts hidden and
		// OnGameEvent shows it.
		SetBtnFun(UISchedulePrve.GetComponent<UIButton>(), OnSchedulePrve);
		UISchedulePrve.SetActive(false);
		UIScheduleGameEvent = GameObject.Find(UIName +"/Window/GameEvent");
		UIScheduleTotalbet = GameObject.Find(UIName +"/Window/GameEvent/1.Totalbet");
		UIScheduleHandicapbet = GameObject.Find(UIName +"/Window/GameEvent/2.Handicapbet");

		//Page 2
		labelGameDate = GameObject.Find(UIName +"/Window/GameEvent/UILabelDate").GetComponent<UILabel>();
		GameObject.Find(UIName +"/Window/Page2/Date/UILabelTime").GetComponent<UILabel>().text = TextConst.S(216);
		GameObject.Find(UIName +"/Window/Page2/Date/UILabelTeam1").GetComponent<UILabel>().text = TextConst.S(217);
		GameObject.Find(UIName +"/Window/Page2/Date/UILabelTeam2").GetComponent<UILabel>().text = TextConst.S(219);
		GameObject.Find(UIName +"/Window/Page2/Date/UILabelScore").GetComponent<UILabel>().text = TextConst.S(218);
		labelGroupDate = GameObject.Find(UIName +"/Window/Page2/Date/LabelDate").GetComponent<UILabel>();
		labelGroupTeam1 = GameObject.Find(UIName +"/Window/Page2/Date/LabelTeam1").GetComponent<UILabel>();
		labelGroupTeam2 = GameObject.Find(UIName +"/Window/Page2/Date/LabelTeam2").GetComponent<UILabel>();
		labelGroupScore = GameObject.Find(UIName +"/Window/Page2/Date/LabelScore").GetComponent<UILabel>();
		labelGroupDate.text = string.Empty;
		labelGroupTeam1.text = string.Empty;
		labelGroupTeam2.text = string.Empty;
		labelGroupScore.text = string.Empty;
		// Eight group buttons with four team labels each; OnScheduleGroup later reads the digit
		// from the button name "GroupN".
		for(int i=1;i<=8;i++)
		{
			SetBtnFun(UIName +"/Window/Page2/Group"+i.ToString(),OnScheduleGroup);
			for(int j=1;j<=4;j++)
			{
				// Group i, slot j shows country index (i-1)*4+j-1, so group 2 holds indices 4 to
				// 7; OnScheduleGroup groups by the same division by 4.
				GameObject.Find(UIName +"/Window/Page2/Group"+i.ToString()+"/"+j.ToString()+"/UILabel").GetComponent<UILabel>().text = TeamManager.CountryName((i-1)*4+j-1);
			}
		}

		//Page 4
		SrollViewSchedule = GameObject.Find(UIName +"/Window/Page4/View/Anchor/Offset");
		GameObject dc = GameObject.Find(UIName +"/Window/Page4/View/ScheduleCamera");
		CameraSchedule = dc.GetComponent<UIDraggableCamera>();
		dc.GetComponent<UIViewport>().sourceCamera = UIController.Get.Camera2D.GetComponent<Camera>();
		
		SetBtnFun(UIName +"/Window/Close", OnScheduleClose);
		SetBtnFun(UIName +"/Window/PageButton/1", OnSchedulePage);
		SetBtnFun(UIName +"/Window/PageButton/2", OnSchedulePage);
		SetBtnFun(UIName +"/Window/PageButton/3", OnSchedulePage);
		SetBtnFun(UIName +"/Window/PageButton/4", OnSchedulePage);
		SetBtnFun(UIName +"/Window/GameEvent/PageButton/Page1", OnScheduleTotal);
		SetBtnFun(UIName +"/Window/GameEvent/PageButton/Page2", OnScheduleHandicap);
		GameObject.Find(UIName +"/Window/PageButton/1/Label").GetComponent<UILabel>().text = TextConst.S(169);
		GameObject.Find(UIName +"/Window/PageButton/2/Label").GetComponent<UILabel>().text = TextConst.S(170);
		GameObject.Find(UIName +"/Window/PageButton/3/Label").GetComponent<UILabel>().text = TextConst.S(171);
		GameObject.Find(UIName +"/Window/PageButton/4/Label").GetComponent<UILabel>().text = TextConst.S(137);
		GameObject.Find(UIName +"/Window/PageButton/Award/Label").GetComponent<UILabel>().text = TextConst.S(181);
		UIScheduleAward = GameObject.Find(UIName +"/Window/PageButton/Award");
		SetBtnFun(UIScheduleAward.GetComponent<UIButton>(), OnScheduleAward);
		UIScheduleAward.SetActive(false);
		GameObject.Find(UIName +"/Window/GameEvent/PageButton/Page1/Label").GetComponent<UILabel>().text = TextConst.S(173);
		GameObject.Find(UIName +"/Window/GameEvent/PageButton/Page2/Label").GetComponent<UILabel>().text = TextConst.S(174);
		GameObject.Find(UIName +"/Window/GameEvent/1.Totalbet/UILabelInfo").GetComponent<UILabel>().text = TextConst.S(220);
		GameObject.Find(UIName +"/Window/GameEvent/2.Handicapbet/UILabelInfo").GetComponent<UILabel>().text = TextConst.S(221);
		
		
		//--------------------------Bet diamond for 4 side-------------------------------
		SetBtnFun(UIName +"/Window/GameEvent/Game0/BetBar/0",OnAddBetDiamond);
		SetBtnFun(UIName +"/Window/GameEvent/Game0/BetBar/1",OnDecBetDiamond);
		SetBtnFun(UIName +"/Window/GameEvent/Game0/Event0/0",OnBet);
		SetBtnFun(UIName +"/Window/GameEvent/Game0/Event0/1",OnBet);
		SetBtnFun(UIName +"/Window/GameEvent/Game0/Event1/2",OnBet);
		SetBtnFun(UIName +"/Window/GameEvent/Game0/Event1/3",OnBet);
		SetBtnFun(UIName +"/Window/GameEvent/Game0/Event1/4",OnBet);
		
		SetBtnFun(UIName +"/Window/GameEvent/Game1/BetBar/10",OnAddBetDiamond);
		SetBtnFun(UIName +"/Window/GameEvent/Game1/BetBar/11",OnDecBetDiamond);
		SetBtnFun(UIName +"/Window/GameEvent/Game1/Event0/10",OnBet);
		SetBtnFun(UIName +"/Window/GameEvent/Game1/Event0/11",OnBet);
		SetBtnFun(UIName +"/Window/GameEvent/Game1/Event1/12",OnBet);
		SetBtnFun(UIName +"/Window/GameEvent/Game1/Event1/13",OnBet);
		SetBtnFun(UIName +"/Window/GameEvent/Game1/Event1/14",OnBet);
		
		SetBtnFun(UIName +"/Window/GameEvent/Game2/BetBar/20",OnAddBetDiamond);
		SetBtnFun(UIName +"/Window/GameEvent/Game2/BetBar/21",OnDecBetDiamond);
		SetBtnFun(UIName +"/Window/GameEvent/Game2/Event0/20",OnBet);
		SetBtnFun(UIName +"/Window/GameEvent/Game2/Event0/21",OnBet);
		SetBtnFun(UIName +"/Window/GameEvent/Game2/Event1/22",OnBet);
		SetBtnFun(UIName +"/Window/GameEvent/Game2/Event1/23",OnBet);
		SetBtnFun(UIName +"/Window/GameEvent/Game2/Event1/24",OnBet);
		
		SetBtnFun(UIName +"/Window/GameEvent/Game3/BetBar/30",OnAddBetDiamond);
		SetBtnFun(UIName +"/Window/GameEvent/Game3/BetBar/31",OnDecBetDiamond);
		SetBtnFun(UIName +"/Window/GameEvent/Game3/Event0/30",OnBet);
		SetBtnFun(UIName +"/Window/GameEvent/Game3/Event0/31",OnBet);
		SetBtnFun(UIName +"/Window/GameEvent/Game3/Event1/32",OnBet);
		SetBtnFun(UIName +"/Window/GameEvent/Game3/Event1/33",OnBet);
		SetBtnFun(UIName +"/Window/GameEvent/Game3/Event1/34",OnBet);
		// Both bet modes of every row start at the base stake.
		for(int k=0;k<2;k++)
		{
			for(int i=0;i<UISchedule.MaxGames;i++)
			{
				betDiamonds[k,i] = UISchedule.BaseBetDiamond;
			}
		}
		int count = UISchedule.MaxGames;
		UIScheduleGames = new GameObject[count];
		UIEvents = new GameObject[count,2];
		spriteTeamFlag = new UISprite[count,2];
		labelGameTime = new UILabel[count];
		labelGameTeam = new UILabel[count];
		labelBetHint = new UILabel[count];
		labelTotalbetRate = new UILabel[count,3];
		labelHandicapbetRate = new UILabel[count,2];
		labelHandicapbetScore = new UILabel[count,2];

		for(int i=0;i<count;i++)
		{
			string name = UIName +"/Window/GameEvent/Game"+i.ToString();
			UIScheduleGames[i] = GameObject.Find(name);
			for(int j=0;j<2;j++)
			{
				UIEvents[i,j] = GameObject.Find(name +"/Event"+j.ToString());
			}
			labelGameTeam[i] = GameObject.Find(name +"/UILabelGame").GetComponent<UILabel>();
			labelGameTime[i] = GameObject.Find(name +"/UILabelTime").GetComponent<UILabel>();
			labelBetHint[i] = GameObject.Find(name +"/BetBar/UILabelBet").GetComponent<UILabel>();
			labelBetHint[i].text = string.Format(TextConst.S(134),UISchedule.BaseBetDiamond);
			for(int j=0;j<3;j++)
			{
				// Total-bet rate labels sit under buttons numbered i*10+j+2, so row 1 uses
				// children "12", "13" and "14", matching kinds 2 to 4.
				labelTotalbetRate[i,j] = GameObject.Find(name +"/Event1/"+(i*10+j+2).ToString() +"/LabelRate").GetComponent<UILabel>();
			}
			

			for(int j=0;j<2;j++)
			{
				// Event0 buttons are i*10+j, so row 2 uses "20" and "21", each carrying a flag
				// sprite named SpriteFlag0 or SpriteFlag1.
				string path = name +"/Event0/"+(i*10+j).ToString();
				spriteTeamFlag[i,j] = GameObject.Find(path +"/SpriteFlag"+j.ToString()).GetComponent<UISprite>();
				labelHandicapbetRate[i,j] = GameObject.Find(path +"/LabelRate").GetComponent<UILabel>();
				labelHandicapbetScore[i,j] = GameObject.Find(path +"/Label").GetComponent<UILabel>();
			}
		}
		// Only page 1 is visible initially; pageSchedule stays 0, so pressing page 1 still runs
		// OnSchedulePage.
		UISchedulePage1.SetActive(true);
		UISchedulePage2.SetActive(false);
		UISchedulePage3.SetActive(false);
		UISchedulePage4.SetActive(false);
		UIScheduleGameEvent.SetActive(false);
	}
	
	protected override void InitText()
	{
	}

	/// <summary>
	/// Builds one clickable tile per match date under the Week container from the ItemSchedule
	/// prefab; it runs once, after the schedule is parsed, and does nothing if the prefab or
	/// schedule data is missing.
	/// </summary>
	void initScheduleWeek()
	{
		GameObject obj = (GameObject)Resources.Load ("Prefab/UIItems/ItemSchedule",typeof(GameObject));
		if(obj && TeamManager.ScheduleData!=null)
		{
			int end = TeamManager.ScheduleData.Length;
			// Entries below MaxGames are skipped, so the first tile comes from index MaxGames.
			for(int i= UISchedule.MaxGames;i<end;i++)
			{
				TScheduleData item =  TeamManager.ScheduleData[i];
				// A tile is made only where the date differs from the previous entry, so each run
				// of consecutive same-day entries gives one tile named after its first entry.
				if(i== UISchedule.MaxGames || TeamManager.ScheduleData[i-1].Date != item.Date)
				{
					GameObject game = (GameObject)GameObject.Instantiate(obj,Vector3.zero,Quaternion.identity);
					// OnGameEvent parses this name back into the schedule index, so it must stay a
					// plain integer.
					game.name = i.ToString();
					SetBtnFun(game.GetComponent<UIButton>(), OnGameEvent);
					// The label is found under the tile, by its index name and the child's name.
					GameObject.Find(i.ToString() + "/LabelTime").GetComponent<UILabel>().text = string.Format("{0}/{1} {2}:00",
					                                                      new object[]{item.Month,item.Date,item.Hour});

					// Team ids are 1-based while the flag and name lookups take 0-based indices,
					// hence the subtraction.
					GameObject.Find(i.ToString() + "/SpriteCountry0").GetComponent<UISprite>().spriteName = TeamManager.CountryFlag(item.Team0-1);
					GameObject.Find(i.ToString() + "/SpriteCountry1").GetComponent<UISprite>().spriteName = TeamManager.CountryFlag(item.Team1-1);

					DateTime dt = new DateTime(2014, item.Month, item.Date);
					// Column is the weekday number with Sunday as 0, and each column is 180 units
					// wide.
					int col = (int)dt.DayOfWeek % 7;
					// Rows are whole weeks counted from a fixed day of the year.
					int line = (dt.DayOfYear - 166) / 7;

					game.transform.parent = UIScheduleWeek.transform;
					// Column 3 on row 1 gives x = 3*180-538 = 2 and y = 100-110 = -10.
					game.transform.localPosition = new Vector3(col * 180 - 538, 100 - line*110, 0);
					game.transform.localScale = new Vector3(1,1,1);
				}
			}
		}
	}
	
	
	//--------AIScheduleGroup
	public void OnScheduleGroup()
	{
		// Character 5 of "GroupN" is the group digit, so this handles groups 1 to 9 only.
		int group = int.Parse(UIButton.current.name[5].ToString());
		labelGroupDate.text = string.Empty;
		labelGroupTeam1.text = string.Empty;
		labelGroupTeam2.text = string.Empty;
		labelGroupScore.text = string.Empty;
		for(int i=0;i<TeamManager.ScheduleData.Length;i++)
		{
			TScheduleData item = TeamManager.ScheduleData[i];
			// Takes entries passing the fixed month and date cutoff whose first team falls in this
			// group; team ids 1 to 4 give (id-1)/4 = 0, which is group 1.
			if(item.Month == 6 && item.Date<=27 && (item.Team0-1)/4==group-1)
			{
				labelGroupDate.text += string.Format("{0}/{1}  {2}:00\n",
				                           new object[]{item.Month,item.Date,item.Hour});
				// CountryName takes a 0-based index, which is why the 1-based team ids get 1
				// subtracted.
				labelGroupTeam1.text += TeamManager.CountryName(item.Team0-1) +"\n";
				labelGroupTeam2.text += TeamManager.CountryName(item.Team1-1) +"\n";
				// Unfinished matches show a placeholder score so all four label columns keep the
				// same line count.
				if(TeamManager.ScheduleData[i].Finished == 1)
				{
					labelGroupScore.text +=  string.Format("{0}:{1}\n",item.Result0,item.Result1);
				}
				else
				{
					labelGroupScore.text +=  "--:--\n";
				}
			}
		}
	}
	//AIScheduleEvent
	public void OnGameEvent()
	{
		// Swaps page 1 and the page buttons for the betting panel, always opening on the Total bet
		// tab even when betMode is 1.
		UISchedulePage1.SetActive(false);
		UISchedulePageButton.SetActive(false);
		UIScheduleGameEvent.SetActive(true);
		UISchedulePrve.SetActive(true);
		UIScheduleTotalbet.SetActive(true);
		UIScheduleHandicapbet.SetActive(false);
		// The tile name is the schedule index of the first match of that day, set in
		// initScheduleWeek.
		int buttonNo = int.Parse(UIButton.current.name);
		if(buttonNo < TeamManager.ScheduleData.Length)
		{
			labelGameDate.text = string.Format("{0}/{1}",TeamManager.ScheduleData[buttonNo].Month,TeamManager.ScheduleData[buttonNo].Date);
			for(int i =0;i<UISchedule.MaxGames;i++)
			{
				UIScheduleGames[i].SetActive(false);
			}
			int index = 0;
			// Every entry with the same month and date and a positive first team fills the next
			// row in schedule order; scheduleNo records which entry each row shows.
			for(int i=0;i<TeamManager.ScheduleData.Length;i++)
			{
				TScheduleData item = TeamManager.ScheduleData[i];
				if(TeamManager.ScheduleData[buttonNo].Month == item.Month
				   && TeamManager.ScheduleData[buttonNo].Date == item.Date
				   && item.Team0 > 0)
				{
					scheduleNo[index] = i;
					UIScheduleGames[index].SetActive(true);
					if(betMode==0)
					{
						UIEvents[index,0].SetActive(true);
						UIEvents[index,1].SetActive(false);
					}
					else
					{
						UIEvents[index,0].SetActive(false);
						UIEvents[index,1].SetActive(true);
					}
					labelGameTime[index].text = string.Format("{0}:00",item.Hour);
					if(item.Finished == 1)
					{
						labelGameTeam[index].text = string.Format("{0} {2} : {3} {1}",
						                                   TeamManager.CountryName(item.Team0-1),
						                                   TeamManager.CountryName(item.Team1-1),
						                                   item.Result0,
						                                   item.Result1);
					}
					else
					{
						labelGameTeam[index].text = string.Format("{0} vs {1}",TeamManager.CountryName(item.Team0-1),TeamManager.CountryName(item.Team1-1));
					}
			
					// The stake hint reads the current mode's stored stake for this row, so stakes
					// chosen earlier reappear.
					labelBetHint[index].text = string.Format(TextConst.S(134),betDiamonds[betMode,index]);
					labelHandicapbetScore[index,0].text= string.Format(TextConst.S(136),item.Score0);
					labelHandicapbetScore[index,1].text= string.Format(TextConst.S(136),item.Score1);

					labelHandicapbetRate[index,0].text= string.Format(TextConst.S(135),item.Rate0);
					labelHandicapbetRate[index,1].text= string.Format(TextConst.S(135),item.Rate1);
					
					labelTotalbetRate[index,0].text= string.Format(TextConst.S(135),item.Sum0);
					labelTotalbetRate[index,1].text= string.Format(TextConst.S(135),item.Sum1);
					labelTotalbetRate[index,2].text= string.Format(TextConst.S(135),item.Sum2);
					spriteTeamFlag[index,0].spriteName=TeamManager.CountryFlag(item.Team0-1);
					spriteTeamFlag[index,1].spriteName=TeamManager.CountryFlag(item.Team1-1);

					index++;
				}
			}
		}

	}
	/// <summary>
	/// Raises the row's stake in the current mode by 50 while it is below the cap and the team can
	/// cover the new total; with 100 staked and 120 diamonds the raise to 150 is refused with a
	/// hint.
	/// </summary>
	public void OnAddBetDiamond()
	{
		int buttonNo = int.Parse(UIButton.current.name);
		// The row comes from the tens digit of the button name, as in "10" or "11" for row 1.
		int eventId = buttonNo/10;
		if(eventId < UISchedule.MaxGames)
		{
			if(betDiamonds[betMode,eventId] < UISchedule.MaxBetDiamond)
			{
				// Checks affordability of the stake after the raise, not the current one.
				if(TeamManager.Team.Diamond >= (betDiamonds[betMode,eventId]+50))
				{
					betDiamonds[betMode,eventId] +=50;
					labelBetHint[eventId].text = string.Format(TextConst.S(134),betDiamonds[betMode,eventId].ToString());
				}
				else
				{
					UIHint.Get.ShowHint(TextConst.S(128),Color.red);
				}
			}
			else
			{
				UIHint.Get.ShowHint(string.Format(TextConst.S(175),MaxBetDiamond),Color.red);
			}
		}
	}
	/// <summary>
	/// Lowers the stake by 50 but never below the minimum; at exactly 50 nothing changes and no
	/// hint is shown.
	/// </summary>
	public void OnDecBetDiamond()
	{
		int buttonNo = int.Parse(UIButton.current.name);
		int eventId = buttonNo/10;
		if(eventId < UISchedule.MaxGames)
		{
			// Because stakes only move in steps of 50 from 50, the value stays a multiple of 50.
			if(betDiamonds[betMode,eventId] > UISchedule.MinBetDiamond)
			{
				betDiamonds[betMode,eventId] -=50;
				labelBetHint[eventId].text = string.Format(TextConst.S(134),betDiamonds[betMode,eventId].ToString());
			}
		}
	}
	/// <summary>
	/// Handles the bet reply: the returned bet list and diamond total replace the local ones before
	/// the hint and team panel refresh; a failed request leaves everything unchanged.
	/// </summary>
	void waitBet(bool ok,WWW www)
	{
		if(ok)
		{
			var result = JsonConvert.DeserializeObject <TBetResult>(www.text);
			TeamManager.Team.Bets = result.Bets;
			TeamManager.SetTeamDiamond(result.Diamond);

			UIHint.Get.ShowHint(TextConst.S(138),Color.blue);
			UIMain.Get.ResetTeamInformation();
		}

	}
	/// <summary>
	/// Dialog callback; only a confirmed dialog sends the form, built from the fields OnBet stored.
	/// </summary>
	void askBet(bool flag)
	{
		if(flag)
		{
			WWWForm form = new WWWForm();
			
			form.AddField("Index", betIndex);
			form.AddField("Kind", betKind);
			form.AddField("Diamond", betDiamond);
			UIController.Get.SendHttp("http://game.example/bet",new TBooleanWWWObj(waitBet),form,true,false);
		}
	}

	/// <summary>
	/// Validates a bet click and opens a confirmation dialog; it needs a kind from 0 to 4, a valid
	/// schedule index, enough diamonds, an unfinished match and a kick-off still in the future,
	/// otherwise it shows the matching red hint.
	/// </summary>
	public void OnBet()
	{
		int buttonNo = int.Parse(UIButton.current.name);
		// Ones digit is the bet kind, tens digit the row, so "32" means kind 2 on row 3.
		int kind = buttonNo%10;
		int eventId = buttonNo/10;
		string strTitle = TextConst.S(173);
		if(betMode == 1)
		{
			strTitle = TextConst.S(174);
		}
		betKind = kind;
		// The schedule index is the scheduleNo entry recorded for that row.
		betIndex = scheduleNo[eventId];
		betDiamond = betDiamonds[betMode,eventId];
		if(betKind>=0  && betKind < 5
		   && betIndex>=0 && betIndex<TeamManager.ScheduleData.Length)
		{
			// Compares the stored stake with the current diamond balance; the server reply later
			// sets the true balance.
			if(betDiamonds[betMode,eventId] <= TeamManager.Team.Diamond)
			{
				TScheduleData item = TeamManager.ScheduleData[betIndex];
				if(item.Finished == 0)
				{
					DateTime dtNow = DateTime.Now;
					DateTime dt = new DateTime(2014, item.Month, item.Date,item.Hour,0,0);
					// Kick-off is built from the entry's month, date and hour on a fixed year and
					// compared with the local device clock.
					if(dtNow.Ticks < dt.Ticks)
					{
						string strHint = string.Empty;
						switch(kind)
						{
						case 0:
							// Payout preview is floor(stake * rate * BetCost); a stake of 100 at
							// rate 1.8 gives floor(173.7) = 173.
							strHint = string.Format(TextConst.S(176),
							                        TeamManager.CountryName(item.Team0-1),
							                        TeamManager.CountryName(item.Team1-1),
							                        item.Score0,item.Rate0,Mathf.FloorToInt(betDiamond*item.Rate0*UISchedule.BetCost));
							break;
						case 1:
							// Kind 1 swaps the team order and uses the second side's score and
							// rate, so the bet side is always named first.
							strHint = string.Format(TextConst.S(176),
							                        TeamManager.CountryName(item.Team1-1),
							                        TeamManager.CountryName(item.Team0-1),
							                        item.Score1,item.Rate1,Mathf.FloorToInt(betDiamond*item.Rate1*UISchedule.BetCost));
							break;
						case 2:
							strHint = string.Format(TextConst.S(177),
							                        TeamManager.CountryName(item.Team0-1),
							                        TeamManager.CountryName(item.Team1-1),
							                        item.Sum0,Mathf.FloorToInt(betDiamond*item.Sum0*UISchedule.BetCost));
							break;
						case 3:
							strHint = string.Format(TextConst.S(178),
							                        TeamManager.CountryName(item.Team0-1),
							                        TeamManager.CountryName(item.Team1-1),
							                        item.Sum1,Mathf.FloorToInt(betDiamond*item.Sum1*UISchedule.BetCost));
							break;
						case 4:
							strHint = string.Format(TextConst.S(179),
							                        TeamManager.CountryName(item.Team0-1),
							                        TeamManager.CountryName(item.Team1-1),
							                        item.Sum2,Mathf.FloorToInt(betDiamond*item.Sum2*UISchedule.BetCost));
							break;
						}
						// The dialog receives the stake as well; askBet runs with the user's
						// choice.
						UIDialog.Get.ShowDialog(strTitle,strHint,askBet,1,betDiamonds[betMode,eventId]);
					}
					else
					{
						UIHint.Get.ShowHint(TextConst.S(180),Color.red);
					}
				}
				else
				{
					UIHint.Get.ShowHint(TextConst.S(139),Color.red);
				}
			}
			else
			{
				UIHint.Get.ShowHint(TextConst.S(64),Color.red);
			}
		}
	}
	/// <summary>
	/// Returns from the betting panel to page 1 and restores the page buttons.
	/// </summary>
	public void OnSchedulePrve()
	{

		UISchedulePage1.SetActive(true);
		UISchedulePageButton.SetActive(true);
		UIScheduleGameEvent.SetActive(false);
		UISchedulePrve.SetActive(false);
	}
	/// <summary>
	/// Fills page 4 with one row per bet: rows beyond those already built are created from the
	/// ItemBet prefab, while existing rows only get their match and result labels refreshed; bets
	/// whose index is outside the schedule are skipped.
	/// </summary>
	void initBetInfo()
	{
		if(TeamManager.Team.Bets != null)
		{
			GameObject objBet = null;
			// The prefab is loaded only when the bet list has grown past the rows already built.
			if(TeamManager.Team.Bets.Length > labelBetTeams.Count)
			{
				objBet = (GameObject)Resources.Load ("Prefab/UIItems/ItemBet",typeof(GameObject));
			}
			for(int i=0;i<TeamManager.Team.Bets.Length;i++)
			{
				if(TeamManager.Team.Bets[i].Index>=0 && TeamManager.Team.Bets[i].Index<TeamManager.ScheduleData.Length)
				{
					TScheduleData item = TeamManager.ScheduleData[TeamManager.Team.Bets[i].Index];
					string kind = string.Empty;
					// labelBetTeams.Count doubles as the number of rows already built, since each
					// new row adds one entry to it and to labelBetAwards.
					if(i>=labelBetTeams.Count)
					{
						GameObject bets = (GameObject)GameObject.Instantiate(objBet,Vector3.zero,Quaternion.identity);
						bets.name = i.ToString();
						kind = TextConst.S(173);
						// Kinds 0 and 1 get one title text and kinds 2 to 4 the other.
						if(TeamManager.Team.Bets[i].Kind > 1)
						{
							kind = TextConst.S(174);
						}
						GameObject.Find(i.ToString() + "/Label0").GetComponent<UILabel>().text = string.Format("{0}.{1}",(i+1),kind);
						GameObject.Find(i.ToString() + "/Label1").GetComponent<UILabel>().text = string.Format   (
							"{0}/{1}\n{2}:00",item.Month,item.Date,item.Hour);
						kind = string.Empty;
						int team = 0;
						int loseTeam=0;
						float score = 0.0f;
						switch(TeamManager.Team.Bets[i].Kind)
						{
						case 0:
						case 1:
							// For kinds 0 and 1 the side with a positive score decides which team
							// is named second; when neither score is positive loseTeam stays 0 and
							// the shorter text with one team is used.
							if(item.Score0 > 0)
							{
								loseTeam = item.Team1;
								score = item.Score0;
							}
							else if(item.Score1>0)
							{
								loseTeam = item.Team0;
								score = item.Score1;
							}
							if(TeamManager.Team.Bets[i].Kind==0)
							{
								team = item.Team0;
							}
							else
							{
								team = item.Team1;
							}
							// loseTeam 0 means no positive score was found.
							if(loseTeam==0)
							{
								kind = string.Format(TextConst.S(215),TeamManager.CountryName(team - 1));
							}
							else
							{
								kind = string.Format(TextConst.S(182),TeamManager.CountryName(team - 1),TeamManager.CountryName(loseTeam - 1),score);
							}
							break;
						case 2:
							kind = TextConst.S(183);
							break;
						case 3:
							kind = TextConst.S(184);
							break;
						case 4:
							kind = TextConst.S(185);
							break;
							
						}
						GameObject.Find(i.ToString() + "/Label2").GetComponent<UILabel>().text = kind;
						GameObject.Find(i.ToString() + "/Label3").GetComponent<UILabel>().text = 
							string.Format(TextConst.S(186),TeamManager.Team.Bets[i].Diamond);
						kind = string.Empty;
						if(item.Finished == 1)
						{
							kind = string.Format("{0} {2} : {3} {1}",
							                    TeamManager.CountryName(item.Team0-1),
							                    TeamManager.CountryName(item.Team1-1),
							                    item.Result0,
							                    item.Result1);
						}
						else
						{
							kind = string.Format("{0} vs {1}",TeamManager.CountryName(item.Team0-1),TeamManager.CountryName(item.Team1-1));
						}
						UILabel lb = GameObject.Find(i.ToString() + "/Label4").GetComponent<UILabel>();
						lb.text = kind;
						labelBetTeams.Add(lb);
						// Result codes 1, 2 and 3 each get their own text; any other code leaves
						// the label empty.
						int ret = TeamManager.GetBetResult(TeamManager.Team.Bets[i]);
						kind = string.Empty;
						if(ret == 1)
						{
							kind = TextConst.S(187);
						}
						else if(ret == 2)
						{
							kind = TextConst.S(188);
						}
						else if(ret == 3)
						{
							kind = TextConst.S(189);
						}
						lb = GameObject.Find(i.ToString() + "/Label5").GetComponent<UILabel>();
						lb.text = kind;

						labelBetAwards.Add(lb);
						GameObject.Find(i.ToString() + "/SpriteFlag0").GetComponent<UISprite>().spriteName=TeamManager.CountryFlag(item.Team0-1);
						GameObject.Find(i.ToString() + "/SpriteFlag1").GetComponent<UISprite>().spriteName=TeamManager.CountryFlag(item.Team1-1);

						bets.GetComponent<UIDragCamera>().draggableCamera = CameraSchedule;
						bets.transform.parent = SrollViewSchedule.transform;
						// Rows stack downward 158 units apart from -79, so row 2 sits at y = -395.
						bets.transform.localPosition = new Vector3(605, -79 - i*158, 0);
						bets.transform.localScale = new Vector3(1,1,1);
					}
					else
					{
						kind = string.Empty;
						if(item.Finished == 1)
						{
							kind = string.Format("{0} {2} : {3} {1}",
							                    TeamManager.CountryName(item.Team0-1),
							                    TeamManager.CountryName(item.Team1-1),
							                    item.Result0,
							                    item.Result1);
						}
						else
						{
							kind = string.Format("{0} vs {1}",TeamManager.CountryName(item.Team0-1),TeamManager.CountryName(item.Team1-1));
						}
						// Refresh path: only the match text and result text change, flags and
						// stake stay as first built.
						labelBetTeams[i].text = kind;
						int ret = TeamManager.GetBetResult(TeamManager.Team.Bets[i]);
						kind = string.Empty;
						if(ret == 1)
						{
							kind = TextConst.S(187);
						}
						else if(ret == 2)
						{
							kind = TextConst.S(188);
						}
						else if(ret == 3)
						{
							kind = TextConst.S(189);
						}
						labelBetAwards[i].text = kind;
					}

				}
			}
		}
	}
	/// <summary>
	/// Fills the bracket page for schedule entries 49 to 64, whose children are named by those
	/// numbers; it needs at least 64 entries and skips entries whose Cup value is not positive.
	/// </summary>
	void initCup()
	{
		if(TeamManager.ScheduleData.Length >= 64)
		{
			for(int i = 49;i<=64;i++)
			{
				// Child names are 1-based while the array is 0-based, so child "49" shows entry
				// 48.
				TScheduleData item = TeamManager.ScheduleData[i-1];
				if(item.Cup>0)
				{
					GameObject.Find("UI2D/UISchedule/Window/Page3/"+i.ToString() +"/UILabelTime").GetComponent<UILabel>().text =
						string.Format("{0}/{1} {2}:00",
					              item.Month,
					              item.Date,
					              item.Hour);		
					GameObject.Find("UI2D/UISchedule/Window/Page3/"+i.ToString()+"/SpriteFlag0").GetComponent<UISprite>().spriteName = TeamManager.CountryFlag(item.Team0-1);
					GameObject.Find("UI2D/UISchedule/Window/Page3/"+i.ToString()+"/SpriteFlag1").GetComponent<UISprite>().spriteName = TeamManager.CountryFlag(item.Team1-1);
					GameObject.Find("UI2D/UISchedule/Window/Page3/"+i.ToString() +"/UILabelTeam1").GetComponent<UILabel>().text =
						TeamManager.CountryName(item.Team0-1);
					GameObject.Find("UI2D/UISchedule/Window/Page3/"+i.ToString() +"/UILabelTeam2").GetComponent<UILabel>().text =
						TeamManager.CountryName(item.Team1-1);
					if(item.Finished == 1)
					{
						GameObject.Find("UI2D/UISchedule/Window/Page3/"+i.ToString() +"/UILabelScore1").GetComponent<UILabel>().text =
							item.Result0.ToString();
						GameObject.Find("UI2D/UISchedule/Window/Page3/"+i.ToString() +"/UILabelScore2").GetComponent<UILabel>().text =
							item.Result1.ToString();
					}
					else
					{
						GameObject.Find("UI2D/UISchedule/Window/Page3/"+i.ToString() +"/UILabelScore1").GetComponent<UILabel>().text ="--";
						GameObject.Find("UI2D/UISchedule/Window/Page3/"+i.ToString() +"/UILabelScore2").GetComponent<UILabel>().text ="--";
					}
				}
			}
		}
	}

	/// <summary>
	/// Switches to the page named by the button digit, ignoring a click on the page already
	/// showing; pages 3 and 4 rebuild their content each time they open.
	/// </summary>
	public void OnSchedulePage()
	{
		int aiPage = int.Parse(UIButton.current.name);
		// The award button is hidden on every switch and only page 4 may show it again.
		if(aiPage != pageSchedule)
		{
			pageSchedule = aiPage;
			UISchedulePage1.SetActive(false);
			UISchedulePage2.SetActive(false);
			UISchedulePage3.SetActive(false);
			UISchedulePage4.SetActive(false);
			UIScheduleAward.SetActive(false);
			switch(aiPage)
			{
			case 1:
				UISchedulePage1.SetActive(true);
				break;
			case 2:
				UISchedulePage2.SetActive(true);
				break;
			case 3:
				UISchedulePage3.SetActive(true);
				initCup();
				break;
			case 4:
				UISchedulePage4.SetActive(true);
				initBetInfo();
				// The award button appears when any bet's result label shows the text for result
				// code 2.
				bool hasAward = false;
				for(int i = 0;i<labelBetAwards.Count;i++)
				{
					if(labelBetAwards[i].text == TextConst.S(188))
					{
						hasAward = true;
						break;
					}
				}
				if(hasAward)
				{
					UIScheduleAward.SetActive(true);
				}
				else
				{
					UIScheduleAward.SetActive(hasAward);
				}
				break;
			}

		}
	}
	/// <summary>
	/// Handles the award reply: bets and diamonds are replaced, and the gain is shown only if the
	/// balance rose, so going from 300 to 450 reports 150.
	/// </summary>
	void waitBetAward(bool ok,WWW www)
	{
		if(ok)
		{
			int diamondBefore = TeamManager.Team.Diamond;			
			var result = JsonConvert.DeserializeObject <TBetResult>(www.text);
			TeamManager.Team.Bets = result.Bets;
			TeamManager.SetTeamDiamond(result.Diamond);
			// A reply that leaves the balance unchanged or lower shows nothing and skips the team
			// panel refresh.
			if(result.Diamond > diamondBefore)
			{
				UIHint.Get.ShowHint(string.Format(TextConst.S(190),TeamManager.Team.Diamond - diamondBefore),Color.blue);
				UIMain.Get.ResetTeamInformation();
			}
			
		}
		
	}
	/// <summary>
	/// Sends an award request with an empty form; the reply is handled by waitBetAward.
	/// </summary>
	public void OnScheduleAward()
	{
		WWWForm form = new WWWForm();
		
		UIController.Get.SendHttp("http://game.example/betaward",new TBooleanWWWObj(waitBetAward),form,true,false);
		// The button hides right away, before any reply arrives, whatever the outcome.
		UIScheduleAward.SetActive(false);
	}
	//AIScheduleClose
	public void OnScheduleClose()
	{
		// Hides this screen, which never creates it, and shows the main UI.
		UIShow(false);
		UIMain.UIShow(true);
	}	

	/// <summary>
	/// Switches every row to its Event0 group and shows mode 0's stored stakes; clicking the active
	/// tab does nothing.
	/// </summary>
	public void OnScheduleTotal()
	{
		if(betMode!=0)
		{
			UIScheduleTotalbet.SetActive(true);
			UIScheduleHandicapbet.SetActive(false);
			betMode = 0;
			for(int i=0;i<UISchedule.MaxGames;i++)
			{
				UIEvents[i,0].SetActive(true);
				UIEvents[i,1].SetActive(false);
				// Each mode keeps its own stakes, so switching tabs restores that mode's values
				// rather than carrying the other tab's over.
				labelBetHint[i].text = string.Format(TextConst.S(134),betDiamonds[betMode,i]);
			}
		}
	}

	public void OnScheduleHandicap()
	{
		if(betMode!=1)
		{
			UIScheduleTotalbet.SetActive(false);
			UIScheduleHandicapbet.SetActive(true);
			betMode = 1;
			for(int i=0;i<UISchedule.MaxGames;i++)
			{
				UIEvents[i,0].SetActive(false);
				UIEvents[i,1].SetActive(true);
				labelBetHint[i].text = string.Format(TextConst.S(134),betDiamonds[betMode,i]);
			}
		}
	}
	


	/// <summary>
	/// Callback for the schedule request: marks data as loaded so later opens skip the download,
	/// parses it into TeamManager, builds the day tiles once, then opens the screen.
	/// </summary>
	public void parseSchedule(string name,string text)
	{
		loaded = true;
		TeamManager.parseSchedule(text);
		UIWaitingHttp.UIShow (false);
		initScheduleWeek ();
		OpenUISchedule ();
	}

	/// <summary>
	/// The first call downloads and parses before showing, while later calls open at once; the week
	/// tiles are therefore built only once per instance.
	/// </summary>
	public void LoadSchedule()
	{
		if(!loaded)
		{
			DataLoader.Get.RequestData("schedule.json",parseSchedule);
		}
		else
		{
			OpenUISchedule();
		}
	}

	/// <summary>
	/// Hides the player info panel before showing this screen.
	/// </summary>
	public void OpenUISchedule()
	{
		UIMain.Get.ShowPlayerInfo(false);
		UIShow(true);
	}
}
