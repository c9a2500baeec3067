/*
 * Runs the match screen and two loading screens. UIGame looks up its scene widgets once, and
 * InitGame resets scores and panels before handing the enemy team to the GameController it owns.
 * The start button sets IsStart and starts the controller. PlusScore and the tween callbacks drive
 * the goal and turn banners during play. GameResult fills in the stats, posts the score, and
 * applies the server's reply to TeamManager in waitPVEEnd. UILoading fills its bar from the
 * download count, and UILoadingGame stays visible for at least three seconds after being shown,
 * even when it is asked to hide sooner.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;



public class UIGame : UIBase
{
    /// <summary>
    /// Used as the prefab name passed to LoadUI in Get and as the key passed to RemoveUI when
    /// hiding.
    /// </summary>
    private const string UIName = "UIGame";
    /// <summary>
    /// Added as a component in InitCom, so it stays null until InitCom has run and is destroyed
    /// together with this UI's GameObject.
    /// </summary>
    public GameController Game;

    #region 變數
    private float skillTime = 0.0f;
    public float GameTime = 0.0f;
    public float ResultTime = 0.0f;

    /// <summary>
    /// InitGame sets this back to 3 and shows it in labelGoal.
    /// </summary>
    public int MaxScore = 3; //結束比數
    /// <summary>
    /// Set by PlusScore, where it picks the side of the screen for the goal banner.
    /// </summary>
    private int goalTeam = -1;  //進球暫存
    public bool IsStart = false;

    private int reloadGame = 0;

    public int[] StarFlag = new int[GameConst.Max_StageStar]; //三顆星條件
    /// <summary>
    /// Index 0 is the player's own team (flag and name come from TeamManager.Team) and index 1 is
    /// the enemy; GameResult compares the two to choose the result text.
    /// </summary>
    public int[] Scores = new int[2];   //兩隊比分

    private Dictionary<int, GameObject> playerTouchs = new Dictionary<int, GameObject>();


    #endregion


    #region 遊戲UI


    #region 獨立

    //場景
    GameObject UIGameTeam;
    GameObject UIResultGame;
    GameObject UIGameStart;
    GameObject UIGameInformation;
    public GameObject UIControllerPlayer;
    public GameObject UIBallOwner;

    //按鈕
    UISprite ButtonPause;
    GameObject ButtonNextStage;

    //UI 小圖形
    public GameObject[] UITurn = new GameObject[2];

    private bool initTouchPlayer = false;

    TweenPosition tweenUseSkill;

    /// <summary>
    /// Paired by index with spriteAwardItems, so waitPVEEnd can show at most three reward items.
    /// </summary>
    public GameObject[] UIAwardItems = new GameObject[3];
    public UISprite[] spriteAwardItems = new UISprite[3];

    /// <summary>
    /// Found at the paths "UIGame/Hint/0Check" to "3Check"; InitText gives them the texts S(251) to
    /// S(254).
    /// </summary>
    public GameObject[] UIGameHintsCheck = new GameObject[4];

    #endregion



    GameObject UITopInfo;
    GameObject UIPlayerHint;
    GameObject UIUseSkill;


    #region 進球
    GameObject UIGoal;

    public UILabel labelGameInformation;

    public TweenScale[] tweenTurn = new TweenScale[2];


    TweenScale tweenGoalScale;

    GameObject UIMoney;

    GameObject UIDiamond;

    #endregion

    #region Text
    /// <summary>
    /// Slots 0-4 are the left stats column and slots 5-9 the right one; GameResult writes slot i
    /// and slot i+5 together.
    /// </summary>
    private UILabel[] LabelRecords = new UILabel[10];   //玩家數據
    private UILabel[] LabelScores = new UILabel[2]; //兩隊比分
    private UILabel[] labelTeamNames = new UILabel[2];
    private UISprite[] spriteFlags = new UISprite[2];

    UILabel labelTitle;
    UILabel labelGameHint;
    UILabel labelUseSkill;
    UILabel labelGameResult;
    UILabel labelNextGame;
    UILabel labelAwardMoney;
    UILabel labelAwardDiamond;
    UILabel labelGoal;
    UILabel labelRoomIn;
    #endregion

    #endregion

    #region UI初始化

    private static UIGame instance = null;
    /// <summary>
    /// Loads and caches the UI on first access, so reading Get creates the UI whenever no instance
    /// exists.
    /// </summary>
    public static UIGame Get
    {
        get
        {
            if (!instance)
                instance = UIBase.LoadUI(UIName) as UIGame;
            return instance;
        }
    }


    /// <summary>
    /// Unlike Get, this never loads the UI and returns false when there is no instance.
    /// </summary>
    public static bool Visible
    {
        get
        {
            if (instance)
            {
                return instance.gameObject.activeInHierarchy;
            }
            return false;
        }
    }

    /// <summary>
    /// Hiding removes the UI through RemoveUI instead of only deactivating it, while showing goes
    /// through Get and loads it if needed. Hiding with no instance does nothing.
    /// </summary>
    public static void UIShow(bool isShow)
    {
        if (instance)
        {
            if (!isShow)
            {
                RemoveUI(UIName);
            }

            else
                instance.Show(isShow);
        }
        else if (isShow)
        {
            Get.Show(isShow);
        }
    }

    /// <summary>
    /// 初始化元件
    /// </summary>
    protected override void InitCom()
    {
        // Every lookup is inside one try block, so the first path that is not found ends the
        // method, only a log entry is written, and the fields after that lookup stay unassigned.
        try
        {
            Game = gameObject.AddComponent<GameController>();

            UIGameTeam = GameObject.Find("UIGame/Team");
            UIResultGame = GameObject.Find("UIGame/UIGameResult");
            UIGameStart = GameObject.Find("UIGame/UIGameStart");
            UIGameInformation = GameObject.Find("UIGame/UIGameInformation");
            UIControllerPlayer = GameObject.Find("UIGame/BallTween");
            UIBallOwner = GameObject.Find("UIGame/SpriteBallOwner");

            UIUseSkill = GameObject.Find("UIGame/UseSkill");
            tweenUseSkill = UIUseSkill.GetComponent<TweenPosition>();

            UITopInfo = GameObject.Find("UIGame/TopInfo");
            ButtonPause = GameObject.Find("UIGame/Pause").GetComponent<UISprite>();


            UIMoney = GameObject.Find("UIGame/UIGameResult/Money");
            UIDiamond = GameObject.Find("UIGame/UIGameResult/Diamond");
            UIGoal = GameObject.Find("UIGame/Goal");



            ButtonNextStage = GameObject.Find("UIGame/UIGameResult/NextStage");

            tweenGoalScale = UIGoal.GetComponent<TweenScale>();
            // OnGoalFinish hides the goal banner once its scale tween ends.
            tweenGoalScale.onFinished.Add(new EventDelegate(new EventDelegate.Callback(OnGoalFinish)));


            for (int i = 0; i < UIAwardItems.Length; i++)
            {
                UIAwardItems[i] = GameObject.Find("UIGame/UIGameResult/ItemAward" + i.ToString());
                spriteAwardItems[i] = GameObject.Find("UIGame/UIGameResult/ItemAward" + i.ToString() + "/UISprite").GetComponent<UISprite>();

            }


            // Both turn tweens call the same OnTurnEnd, which hides both banners whichever one
            // finished.
            for (int i = 0; i < UITurn.Length; i++)
            {
                UITurn[i] = GameObject.Find("UIGame/Turn" + i.ToString());
                tweenTurn[i] = UITurn[i].GetComponent<TweenScale>();
                tweenTurn[i].onFinished.Add(new EventDelegate(new EventDelegate.Callback(this.OnTurnEnd)));
            }
            SetBtnFun("UIGame/AI", OnAI);
            SetBtnFun("UIGame/Pause", OnPauseGame);
            SetBtnFun("UIGame/RoomIn", OnRoomIn);
            SetBtnFun("UIGame/UIGameStart/Start", OnStartGame);
            SetBtnFun("UIGame/UIGameResult/Exit", OnExitGame);
            SetBtnFun("UIGame/UIGameResult/NextStage", OnNextStage);
            SetBtnFun("UIGame/UIGameInformation/Exit", OnExitGame);
            // The team buttons are named "0" to "4"; OnClickPlayer parses that name back into the
            // player index.
            for (int i = 0; i < 5; i++)
            {
                SetBtnFun("UIGame/Team/" + i.ToString(), OnClickPlayer);
            }
            spriteFlags[0] = GameObject.Find("UIGame/TopInfo/Score0/Flag").GetComponent<UISprite>(); ;
            spriteFlags[1] = GameObject.Find("UIGame/TopInfo/Score1/Flag").GetComponent<UISprite>(); ;
            LabelScores[0] = GameObject.Find("UIGame/TopInfo/Score0/Score").GetComponent<UILabel>(); ;
            LabelScores[1] = GameObject.Find("UIGame/TopInfo/Score1/Score").GetComponent<UILabel>();
            labelTeamNames[0] = GameObject.Find("UIGame/TopInfo/Score0/TeamName").GetComponent<UILabel>(); ;
            labelTeamNames[1] = GameObject.Find("UIGame/TopInfo/Score1/TeamName").GetComponent<UILabel>();



            labelTitle = GameObject.Find("UIGame/UIGameStart/Header/Title").GetComponent<UILabel>();
            labelGameHint = GameObject.Find("UIGame/UIGameStart/GameHint").GetComponent<UILabel>();
            labelUseSkill = GameObject.Find("UIGame/UseSkill/SkillText").GetComponent<UILabel>();
            labelGameInformation = GameObject.Find("UIGame/UIGameInformation/GameHint").GetComponent<UILabel>();
            labelGameResult = GameObject.Find("UIGame/UIGameResult/GameResultText").GetComponent<UILabel>();
            labelNextGame = GameObject.Find("UIGame/UIGameResult/NextGame").GetComponent<UILabel>();
            labelAwardMoney = GameObject.Find("UIGame/UIGameResult/Money/Label").GetComponent<UILabel>();
            labelAwardDiamond = GameObject.Find("UIGame/UIGameResult/Diamond/Label").GetComponent<UILabel>();
            labelGoal = GameObject.Find("UIGame/TopInfo/Goal/Score").GetComponent<UILabel>();
            labelRoomIn = GameObject.Find("UIGame/RoomIn/Label").GetComponent<UILabel>();



            for (int i = 0; i < UIGameHintsCheck.Length; i++)
            {

                UIGameHintsCheck[i] = GameObject.Find("UIGame/Hint/" + i.ToString() + "Check");
            }


            LabelRecords[0] = GameObject.Find("UIGame/UIGameResult/Records1/Record1").GetComponent<UILabel>();
            LabelRecords[1] = GameObject.Find("UIGame/UIGameResult/Records1/Record2").GetComponent<UILabel>();
            LabelRecords[2] = GameObject.Find("UIGame/UIGameResult/Records1/Record3").GetComponent<UILabel>();
            LabelRecords[3] = GameObject.Find("UIGame/UIGameResult/Records1/Record4").GetComponent<UILabel>();
            LabelRecords[4] = GameObject.Find("UIGame/UIGameResult/Records1/Record5").GetComponent<UILabel>();

            LabelRecords[5] = GameObject.Find("UIGame/UIGameResult/Records2/Record11").GetComponent<UILabel>();
            LabelRecords[6] = GameObject.Find("UIGame/UIGameResult/Records2/Record12").GetComponent<UILabel>();
            LabelRecords[7] = GameObject.Find("UIGame/UIGameResult/Records2/Record13").GetComponent<UILabel>();
            LabelRecords[8] = GameObject.Find("UIGame/UIGameResult/Records2/Record14").GetComponent<UILabel>();
            LabelRecords[9] = GameObject.Find("UIGame/UIGameResult/Records2/Record15").GetComponent<UILabel>();

        }
        catch (Exception ex)
        {
            Debug.Log(ex.ToString());
        }
    }
    protected override void InitText()
    {
        SetLabel("UIGame/UIGameResult/Title", TextConst.S(212));
        SetLabel("UIGame/UIGameStart/Start/UILabel", TextConst.S(165));





        SetLabel("UIGame/Turn0/Text", TextConst.S(45));
        SetLabel("UIGame/Turn1/Text", TextConst.S(44));

        // Hint i gets text 251 + i, e.g. hint 3 gets S(254).
        for (int i = 0; i < UIGameHintsCheck.Length; i++)
        {
            SetLabel("UIGame/Hint/" + i.ToString() + "Check/Label", TextConst.S(251 + i));
        }
    }
    #endregion

    /// <summary>
    /// Resets the match state, hides the lobby and loading screens, shows this UI, and puts every
    /// panel back to its pre-match state. Game.InitGame is called last, so the controller starts
    /// from a screen that is already reset.
    /// </summary>
    public void InitGame(ref TTeam enemyTeam)
    {
        // IsStart stays false until OnStartGame, so a GameResult before kickoff does not post a
        // score.
        IsStart = false;
        MaxScore = 3;
        for (int i = 0; i < 2; i++)
        {
            Scores[i] = 0;

        }



        // 隱藏 UI
        UILoadingGame.UIShow(false);
        UIMain.UIShow(false);

        UIShow(true);


        UIResultGame.SetActive(false);
        UIGameInformation.SetActive(false);
        UIControllerPlayer.SetActive(false);
        UIUseSkill.SetActive(false);

        UITopInfo.SetActive(true);
        UIGameStart.SetActive(true);
        UIBallOwner.SetActive(false);

        UIGoal.SetActive(false);




        Get.UITurn[0].SetActive(false);
        Get.UITurn[1].SetActive(false);

        ButtonNextStage.SetActive(false);


        spriteFlags[0].spriteName = TeamManager.CountryFlag(TeamManager.Team.Country);
        spriteFlags[1].spriteName = TeamManager.CountryFlag(enemyTeam.Country);

        labelTitle.text = TeamManager.GetPVETitle(TeamManager.Team.FightCount);

        labelNextGame.text = string.Empty;
        // Only an exact empty string uses the default names S(103) and S(104); a null name is not
        // equal to string.Empty and is assigned as it is.
        if (TeamManager.Team.TeamName == string.Empty)
            labelTeamNames[0].text = TextConst.S(103);
        else
            labelTeamNames[0].text = TeamManager.Team.TeamName;
        if (enemyTeam.TeamName == string.Empty)
            labelTeamNames[1].text = TextConst.S(104);
        else
            labelTeamNames[1].text = enemyTeam.TeamName;
        // This text also stores the camera state that OnRoomIn toggles; "Room\nIn" means the full
        // view is active.
        labelRoomIn.text = "Room\nIn";

        labelGoal.text = MaxScore.ToString();

        LabelScores[0].text = "0";
        LabelScores[1].text = "0";


        // The reward widgets start hidden; waitPVEEnd shows only the rewards the server actually
        // granted.
        UIMoney.SetActive(false);
        UIDiamond.SetActive(false);
        for (int i = 0; i < UIAwardItems.Length; i++)
        {
            UIAwardItems[i].SetActive(false);
        }
        for (int i = 0; i < UIGameHintsCheck.Length; i++)
        {
            UIGameHintsCheck[i].SetActive(false);
        }

        labelGameHint.text = TextConst.S(211);

        // This runs after the UI reset above.
        Game.InitGame(ref enemyTeam);

    }

    /// <summary>
    /// Always returns true, so SendGameResult always takes the PVE branch and OnNextStage only
    /// checks CheckPVEPower.
    /// </summary>
    public bool IsPVE()
    {

        return true;

    }




    /// <summary>
    /// 開賽
    /// </summary>
    public void OnStartGame()
    {
        // For a beginner, all four hint checkmarks are shown unticked and the tutorial opens.
        // IsStart is set before Game.StartGame, so a GameResult raised during the start will post
        // the score.
        UIGameStart.SetActive(false);

        if (TeamManager.IsBeginner())
        {
            for (int i = 0; i < UIGameHintsCheck.Length; i++)
            {
                UIGameHintsCheck[i].SetActive(true);
                UIGameHintsCheck[i].GetComponent<UIToggle>().value = false;

            }

            UITutorial.Get.ShowTutorial(4, 1, true);
        }



        IsStart = true;

        Game.StartGame();
    }



    /// <summary>
    /// Closes any open tutorial first. A button name that is not an integer makes int.Parse throw a
    /// FormatException.
    /// </summary>
    public void OnClickPlayer()
    {
        UITutorial.UIShow(false);
        if (UIButton.current)
        {
            int cIdx = int.Parse(UIButton.current.name);
            Game.clickPlayer(0, cIdx);
        }
    }

    public void OnAI()
    {
    }


    /// <summary>
    /// Ignored while paused. Otherwise it switches between Game.FullView and Game.RoomIn, using the
    /// label text as the current state.
    /// </summary>
    public void OnRoomIn()
    {

        if (Game.IsPause == false)
        {
            if (labelRoomIn.text != "Room\nIn")
            {
                Game.FullView();
                labelRoomIn.text = "Room\nIn";
            }
            else
            {
                Game.RoomIn();
                labelRoomIn.text = "Room\nOut";
            }
        }
    }
    /// <summary>
    /// Shows the next-stage button only when TeamManager.GetPVETeam returns true, and sets the next
    /// match title from the current FightCount.
    /// </summary>
    public void SetNextStageBtn()
    {
        if (TeamManager.GetPVETeam())
        {
            ButtonNextStage.SetActive(true);
        }
        else
        {
            ButtonNextStage.SetActive(false);
        }
        labelNextGame.text = TeamManager.GetPVETitle(TeamManager.Team.FightCount);
    }

    /// <summary>
    /// Asks for the next PVE stage only if CheckPVEPower allows it; otherwise the tap does nothing.
    /// </summary>
    public void OnNextStage()
    {
        if (IsPVE() && TeamManager.CheckPVEPower())
            UIStage.Get.SendPVE();
    }

    public void OnTheSameStage()
    {
    }

    /// <summary>
    /// ay needs at least 10 entries and ownTime at least 2. The score is posted only while IsStart
    /// is true, and IsStart is cleared at the end, so a second call does not post again.
    /// </summary>
    public void GameResult(bool finish, ref float[] ay, ref float[] ownTime)
    {
        if (IsStart)
        {
            SendGameResult();
        }
        for (int i = 0; i < 5; i++)
        {
            LabelRecords[i].text = ay[i].ToString();
            LabelRecords[i + 5].text = ay[i + 5].ToString();
        }
        // Slots 3 and 8 are overwritten with possession shares, e.g. ownTime {30, 10} gives 75.0%
        // and 25.0%. With a total of 0 the raw ay values stay in those slots.
        float totalOwnTime = ownTime[0] + ownTime[1];
        if (totalOwnTime > 0)
        {
            LabelRecords[3].text = string.Format("{0:0.0}%", ownTime[0] * 100.0f / totalOwnTime);
            LabelRecords[8].text = string.Format("{0:0.0}%", ownTime[1] * 100.0f / totalOwnTime);
        }
        LabelRecords[4].text = string.Empty;
        LabelRecords[9].text = string.Empty;
        string str = string.Empty;
        // A higher own score gives S(76), a lower one S(77), and a tie S(78).
        if (Scores[0] > Scores[1])
            str = TextConst.S(76);
        else if (Scores[0] < Scores[1])
            str = TextConst.S(77);
        else
            str = TextConst.S(78);
        labelGameResult.text = str;

        UIResultGame.SetActive(true);

        IsStart = false;
    }


    #region 網路訊息

    /// <summary>
    /// Handles the server's reply to the posted score. When the reply is empty or the request
    /// failed, nothing is applied, but the loading screen is still hidden at the end.
    /// </summary>
    private void waitPVEEnd(bool ok, WWW www)
    {
        if (ok && !string.IsNullOrEmpty(www.text))
        {
            try
            {


                TStageResult stageResult = (TStageResult)Newtonsoft.Json.JsonConvert.DeserializeObject(www.text, typeof(TStageResult));

                TeamManager.SetTeamLv(stageResult.Lv);
                TeamManager.Team.Exp = stageResult.Exp;
                TeamManager.Team.CupWin = stageResult.CupWin;
                // A null list in the reply keeps the team's current PVETeams or PVECup instead of
                // clearing it.
                if (stageResult.PVETeams != null)
                {
                    TeamManager.Team.PVETeams = stageResult.PVETeams;
                }
                if (stageResult.PVECup != null)
                {
                    TeamManager.Team.PVECup = stageResult.PVECup;
                }


                // The reward amount is the difference from the old total, so it must be computed
                // before SetTeamMoney or SetTeamDiamond writes the new value. E.g. 100 going to
                // 150 shows 50. When the total did not grow, nothing is shown.
                if (stageResult.Money > TeamManager.Team.Money)
                {
                    labelAwardMoney.text = (stageResult.Money - TeamManager.Team.Money).ToString();
                    UIMoney.SetActive(true);
                }
                if (stageResult.Diamond > TeamManager.Team.Diamond)
                {
                    labelAwardDiamond.text = (stageResult.Diamond - TeamManager.Team.Diamond).ToString();
                    UIDiamond.SetActive(true);
                }
                TeamManager.SetTeamMoney(stageResult.Money);
                TeamManager.SetTeamDiamond(stageResult.Diamond);

                if (stageResult.ItemIDs != null && stageResult.ItemIDs.Length > 0)
                {
                    // Only three award slots exist, so for 5 item IDs only the first 3 are shown.
                    int shownCount = Mathf.Min(3, stageResult.ItemIDs.Length);
                    for (int i = 0; i < shownCount; i++)
                    {
                        TextureManager.SetItemPic(spriteAwardItems[i], stageResult.ItemIDs[i]);

                        UIAwardItems[i].SetActive(true);
                    }
                }
                if (stageResult.Items != null)
                {
                    TeamManager.Team.Items = stageResult.Items;
                }

                if (stageResult.PlayerLvs != null)
                {
                    for (int i = 0; i < stageResult.PlayerLvs.Length; i++)
                    {
                        // An entry whose Index is outside the Players array is skipped instead of
                        // throwing.
                        if (stageResult.PlayerLvs[i].Index >= 0 && stageResult.PlayerLvs[i].Index < TeamManager.Team.Players.Length)
                        {
                            TeamManager.Team.Players[stageResult.PlayerLvs[i].Index].Lv = stageResult.PlayerLvs[i].Lv;
                            TeamManager.Team.Players[stageResult.PlayerLvs[i].Index].Exp = stageResult.PlayerLvs[i].Exp;
                        }
                    }
                }

                // Runs after PVETeams is updated, so the next-stage button reflects the new stage
                // list.
                SetNextStageBtn();

            }
            catch (Exception ex)
            {
                // A parse or apply error is shown as a message, and whatever was applied before
                // the failing step stays applied.
                UIMessage.Get.ShowMessage(TextConst.S(106), ex.Message);
            }

        }
        UILoadingGame.UIShow(false);
    }



    /// <summary>
    /// 比賽結果送至Server
    /// </summary>
    public void SendGameResult()
    {
        // Posts both scores; the reply comes back through waitPVEEnd.
        try
        {
            WWWForm postForm = new WWWForm();
            postForm.AddField("Score1", Scores[0]);
            postForm.AddField("Score2", Scores[1]);


            if (IsPVE())
            {
                UIController.Get.SendHttp("http://game.example/pveend", waitPVEEnd, postForm);

            }
            else
            {
                string jResult = Newtonsoft.Json.JsonConvert.SerializeObject(TeamManager.Records);
            }


        }
        catch (Exception ex)
        {
            UIMessage.Get.ShowMessage(TextConst.S(106), ex.ToString());
        }
    }

    /// <summary>
    /// Adds each counter of one match record into the running total, field by field; the match
    /// record itself is not changed.
    /// </summary>
    void sumRecord(ref TGameRecord totalRecord, ref TGameRecord record)
    {
        totalRecord.Shoot += record.Shoot;
        totalRecord.ShootIn += record.ShootIn;
        totalRecord.Assists += record.Assists;
        totalRecord.Steal += record.Steal;
        totalRecord.Fall += record.Fall;
        totalRecord.RunDistance += record.RunDistance;
        totalRecord.DribbleDistance += record.DribbleDistance;
        totalRecord.PassDistance += record.PassDistance;
    }

    /// <summary>
    /// For each index in TeamStart that is inside the Players array, adds that player's match
    /// record from TeamManager.Records (same index) into the player's PVPRecord. Popularity is
    /// replaced with the server value.
    /// </summary>
    public void waitPVPEnd(bool ok, WWW www)
    {
        if (ok)
        {

            TStageResult stageResult = (TStageResult)Newtonsoft.Json.JsonConvert.DeserializeObject(www.text, typeof(TStageResult));

            TeamManager.Team.Popularity = stageResult.Popularity;

            if (TeamManager.Team.TeamStart != null)
            {
                for (int i = 0; i < TeamManager.Team.TeamStart.Length; i++)
                {
                    int idx = TeamManager.Team.TeamStart[i];
                    if (idx >= 0 && idx < TeamManager.Team.Players.Length)

                    {
                        sumRecord(ref TeamManager.Team.Players[idx].PVPRecord, ref TeamManager.Records[idx]);
                    }
                }
            }
        }
    }
    /// <summary>
    /// 離開比賽
    /// </summary>
    /// <param name="flag"></param>
    private void askExitGame(bool flag)
    {

        // Time.timeScale is set back to 1 first, because a paused match leaves it at 0. The game
        // is then torn down, the main UI and scene camera are restored, and unused assets are
        // freed.
        if (flag)
        {
            Time.timeScale = 1;
            Game.ExitGame();
            UIShow(false);
            UIMain.Get.InitMainUI();
            UIMain.Get.OnBackToMain();
            UIController.Get.InitSceneCamera();
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }
    public void OnExitGame()
    {

        // During a match the player must confirm first; the dialog result is passed to
        // askExitGame.
        if (IsStart)
        {
            UIDialog.Get.ShowDialog(TextConst.S(111), TextConst.S(131), askExitGame);
        }
        else
        {
            askExitGame(true);
        }
    }
    public void OnPauseGame()
    {
        // Only works during a match. Any scale other than 1 goes back to 1, and 1 goes to 0. The
        // info panel and Game.IsPause both follow the new scale.
        if (IsStart)
        {


            if (Time.timeScale != 1)
            {

                Time.timeScale = 1;
            }
            else
            {
                Time.timeScale = 0;
            }
            UIGameInformation.SetActive(Time.timeScale == 0);
            Game.IsPause = Time.timeScale == 0;
            labelGameInformation.text = string.Empty;

        }
    }

    #endregion



    /// <summary>
    /// 進球
    /// </summary>
    /// <param name="team"></param>
    public void PlusScore(int team)
    {
        // team must be 0 or 1, since it indexes Scores and LabelScores directly.
        goalTeam = team;
        Scores[team]++;

        LabelScores[team].text = Scores[team].ToString();


        // The banner is placed at x = 300 for team 0 and x = -300 for team 1, at height 190.
        int x = 300;
        if (goalTeam == 1)
            x = -300;

        UIGoal.SetActive(true);
        UIGoal.transform.localPosition = new Vector3(x, 190, 0);
        // Resetting before PlayForward lets the banner play again from the start on each goal,
        // even if the previous tween has not finished.
        tweenGoalScale.ResetToBeginning();
        tweenGoalScale.enabled = true;
        tweenGoalScale.PlayForward();
    }

    public void OnGoalFinish()
    {
        UIGoal.SetActive(false);
    }


    public void OnTurnEnd()
    {
        UITurn[0].SetActive(false);
        UITurn[1].SetActive(false);

    }

}



/// <summary>
/// A loading screen whose bar follows the file download progress; it is created lazily through Get
/// like UIGame.
/// </summary>
public class UILoading : UIBase
{
    private const string UIName = "UILoading";

    private static UILoading instance = null;

    public static bool Visible
    {
        get
        {
            if (instance)
            {
                return instance.gameObject.activeInHierarchy;
            }
            return false;
        }
    }

    /// <summary>
    /// Unlike UIGame, hiding here only deactivates the existing instance through Show(false) and
    /// does not remove it.
    /// </summary>
    public static void UIShow(bool isShow)
    {
        if (instance)
        {
            instance.Show(isShow);
        }
        else if (isShow)
        {
            Get.Show(isShow);
        }
    }
    public static UILoading Get
    {
        get
        {
            if (!instance)
                instance = UIBase.LoadUI(UIName) as UILoading;
            return instance;
        }
    }

    private UISlider UIProgress;

    protected override void InitCom()
    {

        UIProgress = GameObject.Find("UILoading/Window/Progress").GetComponent<UISlider>();
        UIProgress.value = 0;

        GameObject.Find("UILoading/Window/Version").GetComponent<UILabel>().text = "Futsal 1.4.0";

    }

    protected override void InitText()
    {
        GameObject.Find("UILoading/Window/LoadingHint").GetComponent<UILabel>().text = TextConst.S(141);

        UISprite sLogo = GameObject.Find("UILoading/Window/SpriteLogo").GetComponent<UISprite>();
        if (sLogo)
        {
            // A LanguageKind outside 0-4 leaves the logo sprite unchanged.
            switch (TeamManager.LanguageKind)
            {
                case 0: //繁體字
                    sLogo.spriteName = "ui_k_19"; break;
                case 1: //英文
                    sLogo.spriteName = "ui_k_20"; break;
                case 2: //簡體字
                    sLogo.spriteName = "ui_k_20"; break;
                case 3: //日文
                    sLogo.spriteName = "ui_k_19"; break;
                case 4: //泰文
                    sLogo.spriteName = "LogoThai"; break;
            }
        }
    }


    /// <summary>
    /// Progress counts every download plus one extra step for team setup, which counts as done once
    /// Identifier is non-empty. E.g. 4 files with 2 downloaded and the team set up gives (2 + 1) /
    /// 5 = 0.6. At 1, if visible, the loading screen is closed and the counter and bar are reset.
    /// </summary>
    public void UpdateProgress(string functionName)
    {
        float cMax = TeamManager.DownloadFiles.Length + 1;
        float cValue = TeamManager.DownloadedFileNumber;
        if (!string.IsNullOrEmpty(TeamManager.Team.Identifier)) //InitTeam完成
            cValue += 1;
        UIProgress.value = cValue / cMax;

        if (UIProgress.value >= 1 && Visible)
        {
            UIController.Get.OnCloseLoading();
            TeamManager.DownloadedFileNumber = 0;
            UIProgress.value = 0;
        }
    }


}


/// <summary>
/// The loading screen shown between the lobby and a match. A hide request only takes effect once at
/// least three seconds have passed since it was shown.
/// </summary>
public class UILoadingGame : UIBase
{
    private const string UIName = "UILoadingGame";

    private static bool closeUI = false;
    private static float openUITime = 0; //為了避免進入遊戲畫面快卻看到大廳畫面，必須在UIGame關閉下時間之後，才能關閉UILoadingGame

    private static UILoadingGame instance = null;
    /// <summary>
    /// Showing the screen starts the three-second timer. A hide request before the timer runs out
    /// only sets closeUI, and UpdateUI hides the screen later. E.g. a hide one second after showing
    /// takes effect about two seconds later.
    /// </summary>
    public static void UIShow(bool isShow)
    {
        closeUI = !isShow;
        if (isShow)
        {
            Get.Show(isShow);
            openUITime = 3;
        }
        else if (instance && openUITime <= 0)

        {
            instance.Show(isShow);
        }
    }

    public static UILoadingGame Get
    {
        get
        {
            if (!instance)
                instance = UIBase.LoadUI(UIName) as UILoadingGame;
            return instance;
        }
    }

    protected override void InitText()
    {

        GameObject.Find("UILoadingGame/Window/LoadingHint").GetComponent<UILabel>().text = TextConst.S(70);

        UISprite sLogo = GameObject.Find("UILoadingGame/Window/SpriteLogo").GetComponent<UISprite>();
        if (sLogo)
        {
            switch (TeamManager.LanguageKind)
            {
                case 0: //繁體字
                    sLogo.spriteName = "ui_k_19"; break;
                case 1: //英文
                    sLogo.spriteName = "ui_k_20"; break;
                case 2: //簡體字
                    sLogo.spriteName = "ui_k_20"; break;
                case 3: //日文
                    sLogo.spriteName = "ui_k_19"; break;
                case 4: //泰文
                    sLogo.spriteName = "LogoThai"; break;
            }
        }
    }


    /// <summary>
    /// The timer counts down only while the screen is active. Once it reaches zero with a pending
    /// hide, UIShow(false) passes its time check and hides the screen.
    /// </summary>
    protected override void UpdateUI()
    {
        if (gameObject.activeInHierarchy)
        {
            openUITime -= Time.deltaTime;
            if (closeUI && openUITime <= 0)
            {
                UIShow(false);
            }
        }
    }
}


/// <summary>
/// Holds a reference to one GameObject, stored in Module.
/// </summary>
public class TPlayerItem
{
    public GameObject Module;
}
