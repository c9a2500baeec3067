/*
 * Runs the game's front end from one MonoBehaviour: startup, every request to the game server,
 * Facebook linking, the ranking board, the store and the scene camera. Start sets the language and
 * builds the camera rig, then checks the version; that callback downloads game data and logs in by
 * device identifier. Closing the loading screen starts a polling request that re-sends itself
 * after each success. Each SendHttp response goes through checkResponse, which decides between
 * success, an automatic retry, a resend prompt or an error message before the TBooleanWWWObj
 * callback runs. Rank views fill the shared rankPlayers and rankItems lists, sort them and draw
 * one grid row per index, and purchase dialogs keep their amounts in fields until the confirm
 * callback reads them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIController : MonoBehaviour
{
public const string FBAppID = "YOUR_FB_APP_ID";
private const string FBScope = "email,publish_actions";
private const int Diamond_StoreMin = 50;
private const int Diamond_StoreMax = 600;

    /// <summary>
    /// Raw JSON text of the player's own Facebook profile, saved by OnFBSDKProfile and sent to the
    /// server as FBData by linkFB.
    /// </summary>
    private string mTextJsonMe = string.Empty;
    private string mTextJsonMeFriends = string.Empty;
    /// <summary>
    /// Cleared by OnLogout; the cookie actually attached to requests is the one in
    /// cookieDictionary.
    /// </summary>
    private Hashtable cookieHeaders = new Hashtable();
    /// <summary>
    /// Holds at most one entry, "COOKIE", copied from the last SET-COOKIE response header; SendHttp
    /// and OnDayGift pass it as the request headers.
    /// </summary>
    private Dictionary<string, string> cookieDictionary = new Dictionary<string, string>();
    /// <summary>
    /// Profile textures cached by Facebook ID, so each picture is requested once and later rank
    /// rows reuse it.
    /// </summary>
    private Dictionary<string, Texture2D> mImages = new Dictionary<string, Texture2D>();
    /// <summary>
    /// Facebook ID to display name and back, filled from the profile and friend list; the first
    /// name seen for a key is kept and later duplicates are ignored.
    /// </summary>
    private Dictionary<string, string> fbidToName = new Dictionary<string, string>();
    private Dictionary<string, string> nameToFBID = new Dictionary<string, string>();
    private FBProfile mProfile;
    private FBFriends mFriends;
    /// <summary>
    /// Sorted ranking entries; after a rank refresh, rankPlayers[i] is the data drawn by
    /// rankItems[i], and OnRankImageReady depends on that pairing.
    /// </summary>
    private List<TRankPlayer> rankPlayers = new List<TRankPlayer>();
    private List<TRankItem> rankItems = new List<TRankItem>();
    private List<TTeam> fbTeams = new List<TTeam>();
	private List<TStoreItem> storeItems = new List<TStoreItem>();
    /// <summary>
    /// Width and height, in pixels, asked for every Facebook profile picture.
    /// </summary>
    private int fbPicSize = 128;
    private int enemyTeamLeader = -1;
    /// <summary>
    /// Selected ranking tab, 1-based to match the digit that starts each rank button's name.
    /// </summary>
    private int rankKind = (int)TRankKind.PLAYER_RANK;
    /// <summary>
    /// Selected ranking column, 1-based; player ranks use 1 to 5 and team ranks 1 to 4.
    /// </summary>
    private int rankState = 1;
    /// <summary>
    /// Number of the stadium now loaded; -1 means none, so the first loadStadium call always loads.
    /// </summary>
    private int stadiumNo = -1;
    /// <summary>
    /// 1-based index of the store slot being bought; waitBuyPlayer marks slot storeIndex - 1 as
    /// owned.
    /// </summary>
    private int storeIndex = -1;
    /// <summary>
    /// Diamond amount picked in the store, moved in steps of Diamond_StoreMin between
    /// Diamond_StoreMin and Diamond_StoreMax.
    /// </summary>
    private int storeDiamond = Diamond_StoreMin;

    /// <summary>
    /// Read by checkResponse while the loading screen is up: false retries the version check, true
    /// retries the device login.
    /// </summary>
    public bool VersionChecked = false;

    /// <summary>
    /// Set once OnFBSDKConnected has run, so later Facebook actions skip FB.Init; FBLogout clears
    /// it.
    /// </summary>
    private bool isInitFB;
    private bool loadedStage = false;
    /// <summary>
    /// Becomes true on the first OnRank, so reopening the rank panel shows the last result without
    /// a new query.
    /// </summary>
    private bool rankUpdate = false;
    /// <summary>
    /// Seconds since this component started, summed from Time.deltaTime; updateCD measures its
    /// one-second interval against it.
    /// </summary>
    private float totalTime = 0f;
    private float hintCDTime = 0f;
    private float lastCDCheckTime = 0f;
    /// <summary>
    /// Money amount and its diamond cost, kept by handleBuyMoney because the dialog callback
    /// askBuyMoney only gets a bool.
    /// </summary>
    private int buyMoney;
    private int spendDiamond;
    private DateTime loseFocusTime = DateTime.MinValue;

    public GameObject Camera2D;
    public GameObject CameraTop;
    private GameObject baseStadium;
    private GameObject sceneStadium;
    private GameObject MobaCamera;
    private GameObject MobaCameraOffset;
    public Camera SceneCamera;
    private UIDraggableCamera RankCamera;
    private UIDraggableCamera StoreCamera;
    private UnibillDemo unibillDemo;
    public GameObject UIRank;
    public GameObject UITrainTotalTime;
    public GameObject UISocial;
    public GameObject UIStore;
    public GameObject UIRankGrid;
    public GameObject RankItem;
    public GameObject[] ButtonRankKind;
    public GameObject[] ButtonRankState;
    public GameObject[] ButtonLogos;
    public GameObject LabelSignup;
    public GameObject LabelFavoritePlayer;
    public GameObject LabelTotalTime;
    public GameObject LabelTrainOKDiamod;
    public GameObject LabelStoreRate;
    private UILabel labelTotalTime;
    private UILabel labelTrainOKDiamod;
    public GameObject LabelTeamStageRecord;
    public GameObject LabelTeamPVPRecord;
    public GameObject LabelMaxLogo;
    public GameObject LabelSkillExplain;
    private UILabel labelSkillExplain;
    public GameObject LabelMallInfo1;
    public GameObject LabelMallPrice1;
    public GameObject LabelMallInfo2;
    public GameObject LabelMallPrice2;
    public GameObject LabelMallInfo3;
    public GameObject LabelMallPrice3;
    private UILabel labelStageRecord;
    private UILabel labelPVPRecord;

    /// <summary>
    /// Hides the waiting, message, loading-game, tutorial, team, dialog and stage panels; OnLogout
    /// calls it before showing the loading screen again.
    /// </summary>
    private void hideAllUI()
    {
        UIWaitingHttp.UIShow(false);
        UIMessage.UIShow(false);
        UILoadingGame.UIShow(false);
        UITutorial.UIShow(false);
        UITeamManage.UIShow(false);
        UIDialog.UIShow(false);
        UIStage.UIShow(false);
    }

    /// <summary>
    /// Builds the scene camera rig and looks up its parts; Start calls this before any code uses
    /// MobaCamera, MobaCameraOffset or SceneCamera.
    /// </summary>
    private void initUIObj()
    {
        unibillDemo = gameObject.GetComponent<UnibillDemo>();
        GameObject prefab = null;
        prefab = (GameObject)Resources.Load("Prefab/Moba", typeof(GameObject));
        MobaCamera = (GameObject)Instantiate(prefab, new Vector3(0, 30, 0), Quaternion.identity);
        // Instantiate names the copy with a "(Clone)" suffix; renaming it to "Moba" is what lets
        // the two GameObject.Find paths below locate its children.
        MobaCamera.name = "Moba";
        MobaCameraOffset = GameObject.Find("Moba/MobaOffset");
        SceneCamera = GameObject.Find("Moba/MobaOffset/SceneCamera").GetComponent<Camera>();
    }

    /// <summary>
    /// Raises the UIRoot manual height on screens wider than 16:10, scaling a 1280-unit long side
    /// to the screen's aspect.
    /// </summary>
    private void checkResoulation()
    {
        try
        {
            UIRoot root = gameObject.GetComponent<UIRoot>();
            if (root != null)
            {
                float scWidth = 0f;
                float scHeight = 0f;
                // Takes the longer side as width, so portrait and landscape with the same size
                // give the same result.
                if (Screen.width > Screen.height)
                {
                    scWidth = Screen.width;
                    scHeight = Screen.height;
                }
                else
                {
                    scWidth = Screen.height;
                    scHeight = Screen.width;
                }
                // For 2048x1536 this is ceil(1280 * 1536 / 2048) = 960; for 1920x1080 it is 720.
                int manualHeight = Mathf.CeilToInt(1280.0f * scHeight / scWidth);
                // Only heights above 800 are written, so 1920x1080 (720) leaves the root as it is,
                // while 2048x1536 sets 960.
                if (manualHeight > 800)
                {
                    root.manualHeight = manualHeight;
                }
            }
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex.Message);
        }
    }

    /// <summary>
    /// Static handle to the single instance, set in Start; other UI code and askBuyPower reach this
    /// controller through it.
    /// </summary>
    public static UIController Get = null;
    private void Start()
    {
        Get = this.gameObject.GetComponent<UIController>();

        Camera2D = GameObject.Find("UI2D/2DCamera");
        CameraTop = GameObject.Find("UI2D/TopCamera");
        RankCamera = UIRank.transform.Find("RankCamera").GetComponent<UIDraggableCamera>();

        // Language codes: 0 for any language not listed, 1 English, 2 Japanese, 3 Chinese, 4 Thai.
        TeamManager.LanguageKind = 0;
        switch (Application.systemLanguage)
        {
            case SystemLanguage.English:
                TeamManager.LanguageKind = 1;
                break;
            case SystemLanguage.Japanese:
                TeamManager.LanguageKind = 2;
                break;
            case SystemLanguage.Chinese:
                TeamManager.LanguageKind = 3;
                break;
            case SystemLanguage.Thai:
                TeamManager.LanguageKind = 4;
                break;
        }

        // The camera rig comes first, then resolution and textures; the loading screen is shown
        // before CheckVersion so that checkResponse treats any failure as a startup retry.
        initUIObj();
        checkResoulation();
        TextureManager.InitResource();
        UILoading.UIShow(true);
        // Starts the startup chain: waitVersion, then DownloadGameData and SendLogin, then
        // waitDeviceLogin reporting progress to UILoading.
        CheckVersion();
    }

    /// <summary>
    /// Sends one request and hands its result to waitHttp on a coroutine. With no network it
    /// returns at once and waitHttp is never called. With waiting set, the request is saved in
    /// UIWaitingHttp so that panel can send it again.
    /// </summary>
    public void SendHttp(string url, TBooleanWWWObj waitHttp, WWWForm form = null, bool waiting = false, bool resend = false)
    {
        if (!checkNetwork())
        {
            return;
        }

        WWW www = null;
        // The version and polling URLs go out as plain requests, with no form, session ID or
        // cookie.
        if (url == "http://game-server.example/version" || url == "http://game-server.example/polling")
        {
            www = new WWW(url);
        }
        else
        {
            if (form == null)
            {
                form = new WWWForm();
            }

            // The session ID goes in only when the team has one and resend is false; a saved form
            // already has the field, because it is added before SaveProtocol gets the form.
            if (!resend && !string.IsNullOrEmpty(TeamManager.Team.sessionID))
            {
                form.AddField("sessionID", TeamManager.Team.sessionID);
            }

            // Sends the form body with the stored cookie as headers; passing a form body makes
            // this a POST.
            www = new WWW(url, form.data, cookieDictionary);
        }

        StartCoroutine(WaitForRequest(www, waitHttp));

        // Saved after the coroutine starts, with the form as it was sent, including any added
        // sessionID.
        if (waiting)
        {
            UIWaitingHttp.Get.SaveProtocol(url, waitHttp, form);
        }
    }

    /// <summary>
    /// Returns true for carrier data or local network; if no connection is reported, shows a
    /// message and returns false.
    /// </summary>
    private bool checkNetwork()
    {
        bool flag = false;
        switch (Application.internetReachability)
        {
            case NetworkReachability.NotReachable:
                flag = false;
                break;
            case NetworkReachability.ReachableViaCarrierDataNetwork:
                flag = true;
                break;
            case NetworkReachability.ReachableViaLocalAreaNetwork:
                flag = true;
                break;
        }

        if (!flag)
        {
            UIMessage.Get.ShowMessage(TextConst.S(106), TextConst.S(93));
        }

        return flag;
    }

    /// <summary>
    /// Yields until the download is finished, classifies it with checkResponse and calls back with
    /// the result. The WWW is disposed right after the callback returns, so callbacks must read
    /// text and headers before they return.
    /// </summary>
    IEnumerator WaitForRequest(WWW www, TBooleanWWWObj callback)
    {
        // Wait until download is done
        yield return www;
        if (checkResponse(www))
        {
            // A successful polling response leaves the waiting panel open, since polling runs in
            // the background while another request may be pending.
            if (UIWaitingHttp.Visible && www.url != "http://game-server.example/polling")
            {
                UIWaitingHttp.UIShow(false);
            }

            callback(true, www);
        }
        else
        {
            callback(false, www);
        }

        www.Dispose();
    }

    /// <summary>
    /// Returns true only when there is no transport error and the body does not contain "{err:".
    /// Every other path returns false after it has retried, offered a resend or shown a message.
    /// </summary>
    public bool checkResponse(WWW www)
    {
        if (string.IsNullOrEmpty(www.error))
        {
            if (www.text.Contains("{err:"))
            {
                // Removes the first six characters and the last one: for a 20-character body it
                // keeps 13 characters starting at index 6.
                string errMessage = www.text.Substring(6, www.text.Length - 7);
                Debug.Log(errMessage);
                // While the loading screen is up, any server error restarts the startup step right
                // away; this new request goes out before the failing callback is called with
                // false.
                if (UILoading.Visible)
                {
                    if (!VersionChecked)
                    {
                        CheckVersion();
                    }
                    else
                    {
                        SendLogin();
                    }

					return false;
                }
                else
                {
                   // Connection errors only offer a resend, and only when the waiting panel is
                   // open; with it closed the error is logged and nothing is shown.
                   if (errMessage.Contains("connect"))
                   {
                       if (UIWaitingHttp.Visible)
                       {
                           UIWaitingHttp.Get.ShowResend();
                       }
                    }
                    else if (errMessage == "Please login first.")
                    {
                        if (UIWaitingHttp.Visible)
                        {
                            // On a "Please login first." error, asks the server for a new session
                            // for this device; waitCheckSession stores the new session ID and
                            // cookie.
                            WWWForm form = new WWWForm();
                            form.AddField("Identifier", SystemInfo.deviceUniqueIdentifier);
                            SendHttp("http://game-server.example/checksession", new TBooleanWWWObj(waitCheckSession),form);

                            if (UIWaitingHttp.Visible)
                            {
                                UIWaitingHttp.Get.WaitForCheckSession();
                            }
                        }
                    }
					else if (errMessage == "You have not created.")
					{
						// This error is also handled by the resend prompt, not by a message box.
						if (UIWaitingHttp.Visible)
						{
                            UIWaitingHttp.Get.ShowResend();
						}
					}
					else
					{
						// Any other server error is shown to the player as it was sent.
						UIMessage.Get.ShowMessage(TextConst.S(121), errMessage);
					}
                }
            }
            else
            {
                return true;
            }
        }
        else
        {
            Debug.Log(www.error);
            // Transport errors: "couldn't connect to host" always gets a message, even on the
            // loading screen.
            if (www.error == "couldn't connect to host")
            {

                UIMessage.Get.ShowMessage(TextConst.S(121), TextConst.S(7));
            }
            else if (UILoading.Visible)
            {
                // On the loading screen every other transport error retries the version check or
                // the login, so startup keeps retrying until it succeeds.
                if (!VersionChecked)
                {
                    CheckVersion();
                }
                else
                {
                    SendLogin();
                }
            }
            else if (www.error.Contains("java") || www.error.Contains("key") || www.error.Contains("host") || www.error.Contains("time out") || www.error.Contains("failed to connect to")
                || www.error.Contains("failed to connect to") || www.error == "Empty reply from server")
            {
                // Timeouts, host and key errors, empty replies and similar errors get the resend
                // prompt when the waiting panel is open; otherwise they are ignored.
                if (UIWaitingHttp.Visible)
                {
                    UIWaitingHttp.Get.ShowResend();
                }
            }
            else
            {
                UIMessage.Get.ShowMessage(TextConst.S(121), www.error);
            }
        }
        return false;
    }

    /// <summary>
    /// Keeps the polling loop going: each success sends the next poll before parsing, and a failure
    /// ends the loop. A non-empty body reports the latest attack on the team and refreshes money
    /// and popularity.
    /// </summary>
    public void waitPolling(bool ok, WWW www)
    {
        if (ok)
        {
            SendHttp("http://game-server.example/polling", new TBooleanWWWObj(waitPolling));

            if (!string.IsNullOrEmpty(www.text))
            {
                TAttackInformation attackInfo = (TAttackInformation)Newtonsoft.Json.JsonConvert.DeserializeObject(www.text, typeof(TAttackInformation));
                // Only the first attack entry is reported, and only when it names an attacking
                // team.
                if (attackInfo.AttackInfo != null && attackInfo.AttackInfo.Length > 0 && !string.IsNullOrEmpty(attackInfo.AttackInfo[0].AttackTeam))
                {
                    string hintText = TextConst.S(39);
                    // Picks the result text from the two scores: lower Score1 uses
                    // TextConst.S(37), higher uses S(38), a tie keeps S(39).
                    if (attackInfo.AttackInfo[0].Score1 < attackInfo.AttackInfo[0].Score2)
                    {
                        hintText = TextConst.S(37);
                    }
                    else if (attackInfo.AttackInfo[0].Score1 > attackInfo.AttackInfo[0].Score2)
                    {
                        hintText = TextConst.S(38);
                    }

                    UIMessage.Get.ShowMessage(TextConst.S(106), string.Format(TextConst.S(36), attackInfo.AttackInfo[0].AttackTeam, hintText));
                }

                // Update Money 
                TeamManager.SetTeamMoney(attackInfo.Money);
                // Money and popularity are refreshed from every non-empty poll, even when no
                // attack is reported.
                TeamManager.Team.Popularity = attackInfo.Popularity;
                UIMain.Get.ResetTeamInformation();
            }
        }
    }

    /// <summary>
    /// Replaces TeamManager.Team with the team from the login response, saves the session cookie,
    /// asks for the linked Facebook picture if it is not cached, and reports this step to the
    /// loading screen. Parse errors are shown as a message.
    /// </summary>
    private void waitDeviceLogin(bool ok, WWW www)
    {
        if (ok)
        {
            try
            {
                TeamManager.Team = Newtonsoft.Json.JsonConvert.DeserializeObject<TTeam>(www.text);
                TeamManager.Team.Init();

                // The cookie dictionary is cleared first, so it keeps only the newest cookie.
                if (www.responseHeaders.ContainsKey("SET-COOKIE"))
                {
                    cookieDictionary.Clear();
                    cookieDictionary.Add("COOKIE", www.responseHeaders["SET-COOKIE"]);
                }

                if (!string.IsNullOrEmpty(TeamManager.Team.FBid) && !mImages.ContainsKey(TeamManager.Team.FBid))
                {
                    FBImageLoader.Get.RequestProfileImage(TeamManager.Team.FBid, fbPicSize, fbPicSize, OnImageReady); ;
                }

                // The loading screen is told this step is done only when nothing above threw.
                UILoading.Get.UpdateProgress("waitDeviceLogin");
            }
            catch (System.Exception ex)
            {
                UIMessage.Get.ShowMessage(TextConst.S(106), ex.ToString());
            }
        }
    }

    /// <summary>
    /// Stores the session ID and cookie given by the checksession request that checkResponse sends
    /// on a "Please login first." error.
    /// </summary>
    private void waitCheckSession(bool ok, WWW www)
    {
        if (ok)
        {
            TSessionResult result = (TSessionResult)Newtonsoft.Json.JsonConvert.DeserializeObject(www.text, typeof(TSessionResult));

            TeamManager.Team.sessionID = result.sessionID;
            UIMessage.Get.ShowMessage(TextConst.S(36), TextConst.S(39));

            if (www.responseHeaders.ContainsKey("SET-COOKIE"))
            {
                cookieDictionary.Clear();
                cookieDictionary.Add("COOKIE", www.responseHeaders["SET-COOKIE"]);
            }
        }
    }

    /// <summary>
    /// Startup step after CheckVersion: the body must be exactly "Futsal 1.4.0" to go on to the
    /// data download and login; an empty body and any other text each show their own message.
    /// </summary>
    private void waitVersion(bool ok, WWW www)
    {
        if (ok)
        {
            if (www.text == "Futsal 1.4.0")
            {
                TeamManager.DownloadGameData();
                SendLogin();
            }
            else if (string.IsNullOrEmpty(www.text))
            {
                UIMessage.Get.ShowMessage(TextConst.S(108), TextConst.S(93));
            }
            else
            {
                UIMessage.Get.ShowMessage(TextConst.S(108), TextConst.S(14));
            }
        }
    }

    /// <summary>
    /// The version request is saved in the waiting panel (waiting = true) so it can be resent.
    /// </summary>
    public void CheckVersion()
    {
        SendHttp("http://game-server.example/version", new TBooleanWWWObj(waitVersion), null, true);
    }

    /// <summary>
    /// Logs in with the device's unique identifier; the response goes to waitDeviceLogin.
    /// </summary>
    public void SendLogin()
    {
        WWWForm form = new WWWForm();
        form.AddField("Identifier", SystemInfo.deviceUniqueIdentifier);
        SendHttp("http://game-server.example/devicelogin", new TBooleanWWWObj(waitDeviceLogin), form, true);
    }


    /// <summary>
    /// Coroutine form of the version check: polls isDone each frame, then applies checkResponse and
    /// the same three outcomes as the callback form.
    /// </summary>
    private System.Collections.IEnumerator waitVersion(WWW www)
    {
        while (!www.isDone)
        {
            yield return null;
        }

        if (checkResponse(www))
        {
            if (www.text == "Futsal 1.4.0")
            {
                TeamManager.DownloadGameData();
                SendLogin();
            }
            else if (string.IsNullOrEmpty(www.text))
            {
                UIMessage.Get.ShowMessage(TextConst.S(108), TextConst.S(93));
            }
            else
            {
                UIMessage.Get.ShowMessage(TextConst.S(108), TextConst.S(14));
            }
        }
    }

    /// <summary>
    /// Asks the server for regenerated power when the main UI is visible, the team exists and power
    /// is below the maximum, and more than 600 seconds have passed since PowerCD.
    /// </summary>
    private void checkPowerCD()
    {
        if (UIMain.Visible && TeamManager.Team.Lv > 0 && TeamManager.Team.Power < TeamManager.MaxPower())
        {
            // Both times are compared in UTC; computeCD gives whole seconds since PowerCD minus
            // one, and it is negative while PowerCD is in the future.
            int leftSec = computeCD(DateTime.UtcNow, TeamManager.Team.PowerCD.ToUniversalTime());
            if (leftSec > 600)
            {
                WWWForm form = new WWWForm();
                SendHttp("http://game-server.example/gainpower", new TBooleanWWWObj(waitGainPower), form, false);
            }
        }
    }

    /// <summary>
    /// Runs the power check at most about once per second of totalTime, not every frame.
    /// </summary>
    private void updateCD()
    {
        if (totalTime > lastCDCheckTime + 1f)
        {
            if (TeamManager.Team.Lv > 0)
            {
                checkPowerCD();
            }

            lastCDCheckTime = totalTime;
        }
    }

    /// <summary>
    /// Applies the new power value and its next regeneration time; an empty body leaves everything
    /// as it was.
    /// </summary>
    private void waitGainPower(bool ok, WWW www)
    {
        if (ok && !string.IsNullOrEmpty(www.text))
        {
            TGainResult result = (TGainResult)Newtonsoft.Json.JsonConvert.DeserializeObject(www.text, typeof(TGainResult));
            TeamManager.Team.PowerCD = result.PowerCD;
            TeamManager.SetTeamPower(result.Power);
            UIMain.Get.ResetTeamInformation();
        }
    }

    /// <summary>
    /// Applies the server's diamond, power and purchase count after buying power; the main UI is
    /// refreshed only when it is visible.
    /// </summary>
    private void waitBuyPower(bool ok, WWW www)
    {
        if (ok)
        {
            TResultBuyPower result = (TResultBuyPower)Newtonsoft.Json.JsonConvert.DeserializeObject(www.text, typeof(TResultBuyPower));
            TeamManager.SetTeamDiamond(result.Diamond);
            TeamManager.SetTeamPower(result.Power);
            TeamManager.Team.PowerBuyCount = result.PowerBuyCount;
            if (UIMain.Visible)
            {
                UIMain.Get.ResetTeamInformation();
            }
        }
    }

    /// <summary>
    /// Dialog callback for OnPower; a confirm sends the buy request with the waiting panel, and a
    /// cancel does nothing.
    /// </summary>
    private void askBuyPower(bool flag)
    {
        if (flag)
        {
            Get.SendHttp("http://game-server.example/buypower", new TBooleanWWWObj(waitBuyPower), null, true);
        }
    }

    /// <summary>
    /// Offers to buy power while purchases remain under GameConst.Max_BuyPowerCount; at the cap it
    /// shows a red hint.
    /// </summary>
    public void OnPower()
    {
        if (TeamManager.Team.PowerBuyCount < GameConst.Max_BuyPowerCount)
        {
            // Price rises by Diamond_StoreMin every second purchase: buy counts 0 and 1 cost 50, 2
            // and 3 cost 100, 4 costs 150, from (count + 2) / 2 * 50 with integer division.
            string strMessage = string.Format(TextConst.S(279), ((TeamManager.Team.PowerBuyCount + 2) / 2 * Diamond_StoreMin), GameConst.Value_BuyPower, TeamManager.Team.PowerBuyCount, GameConst.Max_BuyPowerCount);
            UIDialog.Get.ShowDialog(TextConst.S(278), strMessage, askBuyPower);
        }
        else
        {
            UIHint.Get.ShowHint(TextConst.S(280), Color.red);
        }
    }

    private void OnApplicationFocus(bool focusStatus)
    {
    }

    void OnApplicationPause(bool pause)
    {
    }

    /// <summary>
    /// Advances the frame clock that updateCD uses for its one-second check.
    /// </summary>
    private void Update()
    {
        totalTime += Time.deltaTime;
        updateCD();
    }

    // ===============================================       Rank       =============================================================

    private string getLvText(TPlayerAttribute player)
    {
        // Position abbreviation followed by the level, with no separator, e.g. the position text
        // then "12".
        return string.Format("{0}{1}", TextConst.PositionEN(player.Position), player.Lv);
    }

    /// <summary>
    /// Asks the player to confirm linking Facebook; handleLinkFB receives the answer.
    /// </summary>
    public void OnAskFBConnect()
    {
        UIDialog.Get.ShowDialog(TextConst.S(109), TextConst.S(84), handleLinkFB);
    }

    /// <summary>
    /// On a successful login, fetches the player's profile; errors and a cancelled login each show
    /// a message asking to log in again.
    /// </summary>
    void LoginCallback(FBResult result)
    {
        if (result.Error != null)
        {
            UIMessage.Get.ShowMessage(TextConst.S(107), string.Format("Facebook login fail : {0} , please login again.", result.Error));
        }
        else if (!FB.IsLoggedIn)
        {
            UIMessage.Get.ShowMessage(TextConst.S(107), "Login cancelled by player, please login again.");
        }
        else
        {
            FB.API("/me", Facebook.HttpMethod.GET, OnFBSDKProfile);
        }
    }

    /// <summary>
    /// Logs in with the email and publish_actions permissions; LoginCallback gets the result.
    /// </summary>
    public void OnFBSDKLogin()
    {
        FB.Login(FBScope, LoginCallback);
    }

    void OnHideUnity(bool isGameShown)
    {
    }

    /// <summary>
    /// Called by FB.Init when the SDK is ready. Fetches the profile if a user ID is known, starts a
    /// login if not logged in, and otherwise fetches the friend list.
    /// </summary>
    public void OnFBSDKConnected()
    {
        // Publish Install to facebook
        FB.PublishInstall(null);

        // The profile path continues into HandleFBProfile, which links the account or loads
        // friends.
        if (!string.IsNullOrEmpty(FB.UserId))
        {
            FB.API("/me", Facebook.HttpMethod.GET, OnFBSDKProfile);
        }
        else if (!FB.IsLoggedIn)
        {
            OnFBSDKLogin();
        }
        else
        {
            FB.API("/me/friends", Facebook.HttpMethod.GET, OnFBSDKFriends);
        }

        // Marks the SDK as set up so OnRankKind does not call FB.Init again.
        isInitFB = true;
    }

    /// <summary>
    /// Starts Facebook setup; OnFBSDKConnected continues once the SDK is ready.
    /// </summary>
    public void ConnectFB()
    {
        FB.Init(OnFBSDKConnected, OnHideUnity);
    }

    /// <summary>
    /// Keeps the first texture received for each ID; a later texture for the same ID is ignored.
    /// </summary>
    private void OnImageReady(string id, int width, int height, Texture2D image)
    {
        if (!mImages.ContainsKey(id))
        {
            mImages[id] = image;
        }
    }

    /// <summary>
    /// Caches the picture and then sets it on the one rank row that shows this Facebook ID, using
    /// the rule that row i draws rankPlayers[i].
    /// </summary>
    private void OnRankImageReady(string id, int width, int height, Texture2D image)
    {
        if (!mImages.ContainsKey(id))
        {
            mImages[id] = image;
        }

        // Stops at the first matching entry, so if two rows share an ID only the higher-ranked row
        // gets the picture here.
        for (int i=0; i<rankPlayers.Count; i++)
        {
            if (rankPlayers[i].FBid == id)
            {
                if (i<rankItems.Count && rankItems[i].Picture != null)
                {
                    rankItems[i].Picture.mainTexture = image;
                }

                return;
            }
        }
    }

    /// <summary>
    /// Unlike OnImageReady, this replaces any cached texture for the ID.
    /// </summary>
    private void OnImageReadyEnemy(string id, int width, int height, Texture2D image)
    {
        mImages[id] = image;
    }

    /// <summary>
    /// Handles the server's reply to linking a Facebook account. A reply of "1" restarts the
    /// session: it returns to the loading screen, reloads game data and logs in again by device.
    /// Any other reply goes on to load friends and takes the team name from the Facebook profile.
    /// </summary>
    private void waitLinkFB(bool ok, WWW www)
    {
        if (ok)
        {
            if (www.text == "1")
            {
                OnLogout();
                TeamManager.DownloadGameData();

                WWWForm form = new WWWForm();
                form.AddField("Identifier", SystemInfo.deviceUniqueIdentifier);
                SendHttp("http://game-server.example/devicelogin", new TBooleanWWWObj(waitDeviceLogin), form, true);
            }
            else
            {
                // The friend list comes back to HandleFBFriends, which may start the Facebook
                // ranking query.
                FB.API("/me/friends", Facebook.HttpMethod.GET, OnFBSDKFriends);

                UIWaitingHttp.UIShow(true);
				if (mProfile != null) {
					TeamManager.Team.Name = mProfile.name;
				}
            }
        }
    }

    /// <summary>
    /// Sends the Facebook ID, the name if it is known and the raw profile JSON to the server.
    /// </summary>
    private void linkFB(string fbid)
    {
        WWWForm form = new WWWForm();
        form.AddField("FBid", fbid);
        // The name is sent only when the ID is in fbidToName with a non-empty name.
        if (fbidToName.ContainsKey(fbid) && !string.IsNullOrEmpty(fbidToName[fbid]))
        {
            form.AddField("FBName", fbidToName[fbid]);
        }
        if (!string.IsNullOrEmpty(mTextJsonMe))
        {
            form.AddField("FBData", mTextJsonMe);
        }
        SendHttp("http://game-server.example/linkfb", new TBooleanWWWObj(waitLinkFB), form, true);
        // The team's FBid changes locally at once, before the server has replied.
        TeamManager.Team.FBid = fbid;
    }

    /// <summary>
    /// Confirm handler for OnAskFBConnect: closes the dialog and the social panel, then starts
    /// Facebook setup.
    /// </summary>
    private void handleLinkFB(bool flag)
    {
        if (flag)
        {
            UIDialog.UIShow(false);
            UISocial.SetActive(false);

            ConnectFB();
        }
    }

    /// <summary>
    /// Turns the stored profile JSON into mProfile, records its name and ID, and asks for the
    /// picture if it is not cached. Then it links the account if the team holds a different
    /// Facebook ID, or loads friends if it is the same.
    /// </summary>
    private void HandleFBProfile(string jsonMe)
    {
        // Decodes the mTextJsonMe field; OnFBSDKProfile sets that field to the same text just
        // before this call.
        object obj = FBJsonSerializer.Decode(mTextJsonMe);
        Hashtable dict = obj as Hashtable;
        if (dict != null)
        {
            mProfile = new FBProfile(dict);

            // Maps are first-seen-wins, so an ID or name already recorded keeps its earlier
            // pairing.
            if (!fbidToName.ContainsKey(mProfile.id))
            {
                fbidToName.Add(mProfile.id, mProfile.name);
            }
            if (!nameToFBID.ContainsKey(mProfile.name))
            {
                nameToFBID.Add(mProfile.name, mProfile.id);
            }
            
            if (!mImages.ContainsKey(mProfile.id))
            {
                FBImageLoader.Get.RequestProfileImage(mProfile.id, fbPicSize, fbPicSize, OnImageReady); ;
            }

            // A differing ID, including a team with no FBid yet, goes through linkFB, whose reply
            // goes to waitLinkFB.
            if (TeamManager.Team.FBid != mProfile.id)
            {
                linkFB(mProfile.id);
            }
            else
            {
                FB.API("/me/friends", Facebook.HttpMethod.GET, OnFBSDKFriends);
            }
        }
    }

    /// <summary>
    /// Keeps the raw profile text for linkFB, then parses it.
    /// </summary>
    private void OnFBSDKProfile(FBResult response)
    {
        mTextJsonMe = response.Text;
        HandleFBProfile(mTextJsonMe);
    }

    /// <summary>
    /// Rebuilds mFriends from the "data" array of the friend list, adds each id and name to the
    /// lookup maps, and starts the Facebook ranking query if that tab is open.
    /// </summary>
    private void HandleFBFriends(string jsonFriends)
    {
        object obj = FBJsonSerializer.Decode(jsonFriends);
        Hashtable dict = obj as Hashtable;
        if (dict != null)
        {
            // Each entry is read as a table with string "id" and "name" values.
            ArrayList datas = dict["data"] as ArrayList;
            List<FBProfile> list = new List<FBProfile>();
            foreach (object entry in datas)
            {
                Hashtable profile = entry as Hashtable;
                string id = profile["id"] as String;
                string name = profile["name"] as String;
                if (!fbidToName.ContainsKey(id))
                {
                    fbidToName.Add(id, name);
                }
                if (!nameToFBID.ContainsKey(name))
                {
                    nameToFBID.Add(name, id);
                }
                FBProfile newProfile = new FBProfile(id, name);
                list.Add(newProfile);
            }
            mFriends = new FBFriends(list);

            // Covers the case where the Facebook tab was chosen before friends had loaded;
            // sendFBRankQuery does nothing while mFriends is null or empty.
            if (UIRank.activeInHierarchy && rankKind == (int)TRankKind.FB_RANK)
            {
                sendFBRankQuery();
            }
        }
    }

    /// <summary>
    /// Keeps the raw friend text; OnRankKind tests it for emptiness to decide whether to fetch
    /// friends again.
    /// </summary>
    private void OnFBSDKFriends(FBResult result)
    {
        mTextJsonMeFriends = result.Text;
        Debug.Log(result.Text);
        HandleFBFriends(mTextJsonMeFriends);
    }

    /// <summary>
    /// Logs out of Facebook only if setup ran, and clears isInitFB so the next Facebook action
    /// starts setup again.
    /// </summary>
    public void FBLogout()
    {
        if (isInitFB)
        {
            isInitFB = false;
            FB.Logout();
        }
    }

    /// <summary>
    /// Goes back to the loading screen with every other panel hidden, then forces a garbage
    /// collection.
    /// </summary>
    public void OnLogout()
    {
        cookieHeaders.Clear();
        hideAllUI();
        UILoading.UIShow(true);

        System.GC.Collect();
    }

    /// <summary>
    /// Swaps in stadium prefab number no unless that number is already loaded. A missing prefab
    /// falls back to Stadium_0; the old stadium is destroyed only once a replacement prefab is
    /// found.
    /// </summary>
    private void loadStadium(int no)
    {
        // stadiumNo is updated before loading, so asking again for the same number does nothing
        // even if its prefab was missing.
        if (no != stadiumNo)
        {
            stadiumNo = no;

            string stadName = "Stadium_" + no.ToString();
            GameObject prefab = (GameObject)Resources.Load("Prefab/Stadiums/" + stadName, typeof(GameObject));
            if (prefab != null)
            {
                if (sceneStadium != null)
                {
                    Destroy(sceneStadium);
                    sceneStadium = null;
                }

                sceneStadium = Instantiate(prefab) as GameObject;
                sceneStadium.name = stadName;
                sceneStadium.SetActive(true);
            }
            else
            {
                // Fallback path: stadiumNo is set to 0 so later calls compare against what is
                // really shown.
                prefab = (GameObject)Resources.Load("Prefab/Stadiums/Stadium_0", typeof(GameObject));
                if (prefab != null)
                {
                    if (sceneStadium != null)
                    {
                        Destroy(sceneStadium);
                        sceneStadium = null;
                    }

                    sceneStadium = Instantiate(prefab) as GameObject;
                    sceneStadium.name = "Stadium_0";
                    stadiumNo = 0;
                }
            }
        }
    }

    /// <summary>
    /// Ends loading: creates the base stadium once, loads stadium 2, then starts either new-team
    /// setup or the main game.
    /// </summary>
    public void OnCloseLoading()
    {
        UILoading.UIShow(false);

        if (baseStadium == null)
        {
            GameObject prefab = (GameObject)Resources.Load("Prefab/Stadiums/Stadium", typeof(GameObject));
            baseStadium = Instantiate(prefab) as GameObject;
            baseStadium.name = "Stadium";
        }

        loadStadium(2);

        // Level 0 means a new team: the country picker is shown and the main UI is hidden.
        if (TeamManager.Team.Lv == 0)
        {
            UICountry.UIShow(true);
            UIMain.UIShow(false);
            UIHint.Get.ShowHint(TextConst.S(249), Color.blue);

            SoundManage.PlayBGM(1);
        }
        else
        {
            InitSceneCamera();
            UIMain.Get.InitMainUI();
            // Starts the polling loop; waitPolling sends each next poll itself.
            SendHttp("http://game-server.example/polling", new TBooleanWWWObj(waitPolling), null, false, false);
        } 
    }

    /// <summary>
    /// Whole seconds from time to now, minus one: for 10.5 seconds, 105,000,000 ticks / 10,000,000
    /// = 10, so 9 is returned.
    /// </summary>
    private int computeCD(DateTime now, DateTime time)
    {
        return Mathf.FloorToInt((now.Ticks - time.Ticks) / TimeSpan.TicksPerSecond) - 1;
    }

    /// <summary>
    /// Formats remaining seconds with the two largest units: 45 gives "45s", 90 gives "1m30s", 3700
    /// gives "1h1m", 90000 gives "1d1h"; zero or less gives an empty string.
    /// </summary>
    private string getCDString(int sec)
    {
        string strTime = string.Format("{0}s", sec.ToString());

        if (sec <= 0)
        {
            strTime = string.Empty;
        }
        else if (sec > 86400)
        {
            // The thresholds are strict, so exactly 86400 gives "24h0m", exactly 3600 gives
            // "60m0s" and exactly 60 gives "60s".
            strTime = string.Format("{0}d{1}h", (sec / (60 * 60 * 24)), (sec % (60 * 60 * 24) / 3600));
        }
        else if (sec > 3600)
        {
            strTime = string.Format("{0}h{1}m", sec / 3600, (sec % 3600) / 60);
        }
        else if (sec > 60)
        {
            strTime = string.Format("{0}m{1}s", sec / 60, sec % 60);
        }
        return strTime;
    }

    /// <summary>
    /// Comparison for a descending sort: a higher Value comes first and equal values compare as
    /// equal.
    /// </summary>
    private int compartPlayer(TRankPlayer a, TRankPlayer b)
    {
        if (a.Value > b.Value)
        {
            return -1;
        }
        else if (a.Value < b.Value)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Builds the global ranking from the server's team list. Entries become one row per player or
    /// per team, are sorted and drawn in up to 100 rows, reusing rows from earlier queries. Parse
    /// or build errors are logged, and the camera is reset afterwards either way.
    /// </summary>
    private void waitRank(bool ok, WWW www)
    {
        if (ok)
        {
            try
            {
                UIRankGrid.SetActive(true);

                List<TTeam> list = Newtonsoft.Json.JsonConvert.DeserializeObject<List<TTeam>>(www.text);
                // All rows are hidden first, so rows left over from a longer earlier ranking do
                // not stay visible.
                rankPlayers.Clear();
                for (int i = 0; i < rankItems.Count; i++)
                {
                    rankItems[i].Item.SetActive(false);
                }
                for (int i = 0; i < list.Count; i++)
                {
                    // Teams without a name are left out; TeamIndex still points into the full
                    // list, so names are looked up by that index.
                    if (!string.IsNullOrEmpty(list[i].TeamName))
                    {
                        if (rankKind == (int)TRankKind.PLAYER_RANK)
                        {
                            for (int j = 0; j < list[i].Players.Length; j++)
                            {
                                TRankPlayer rankPlayer = new TRankPlayer();
                                rankPlayer.TeamIndex = i;
                                rankPlayer.PlayerIndex = j;
                                // State 1 (score) ranks goals, 4 steals and 5 assists; 2 and 3 take the
                                // record's other two counts, shots and falls.
                                TGameRecord record = list[i].Players[j].PVPRecord;
                                rankPlayer.Value = new float[] { record.ShootIn, record.Shoot, record.Fall, record.Steal, record.Assists }[rankState - 1];
                                rankPlayers.Add(rankPlayer);
                            }
                        }
                        else if (rankKind == (int)TRankKind.TEAM_RANK)
                        {
                            TRankPlayer rankPlayer = new TRankPlayer();
                            rankPlayer.TeamIndex = i;
                            rankPlayer.PlayerIndex = -1;
                            // Team columns: 1 level, 2 popularity, 3 cup wins, 4 PVP wins; any
                            // other state leaves Value at its default.
                            if (rankState == (int)TRankState.TEAM_STATE_LV)
                            {
                                rankPlayer.Value = list[i].Lv;
                            }
                            else if (rankState == (int)TRankState.TEAM_STATE_POPULAR)
                            {
                                rankPlayer.Value = list[i].Popularity;
                            }
                            else if (rankState == 3)
                            {
                                rankPlayer.Value = list[i].CupWin;
                            }
                            else if (rankState == 4)
                            {
                                rankPlayer.Value = list[i].PVPWin;
                            }
                            rankPlayers.Add(rankPlayer);
                        }
                    }
                }
                rankPlayers.Sort(compartPlayer);
                // The board is capped at the first 100 sorted entries.
                int rankCount = Mathf.Min(100, rankPlayers.Count);
                for (int i = 0; i < rankCount; i++)
                {
                    // Since the list is sorted descending, every entry above zero comes before any
                    // zero or negative one, so the shown rows stay contiguous from the top.
                    if (rankPlayers[i].Value > 0)
                    {
                        TRankItem item = null;
                        // Rows are reused by index; a new row is made only when this index has
                        // never had one.
                        if (i < rankItems.Count)
                        {
                            item = rankItems[i];
                            item.Item.SetActive(true);
                            item.Picture.gameObject.SetActive(false);
                        }
                        else
                        {
                            item = new TRankItem();
                            item.Item = Instantiate(RankItem, new Vector3(0f, -16, 0), new Quaternion(0, 0, 0, 0)) as GameObject;
                            item.Item.name = i.ToString();
                            // The child lookups find the new row by its name, so they depend on
                            // the row having just been named with its index.
                            item.Picture = GameObject.Find(string.Format("{0}/Pic", i)).GetComponent<UITexture>();
                            item.Player = GameObject.Find(string.Format("{0}/Player", i)).GetComponent<UILabel>();
                            item.Record = GameObject.Find(string.Format("{0}/Record", i)).GetComponent<UILabel>();
                            item.Item.transform.parent = UIRankGrid.transform;
                            // Rows are 100 units apart inside the grid, going down from zero.
                            item.Item.transform.localPosition = new Vector3(0, -i * 100, 0);
                            item.Item.transform.localScale = new Vector3(1, 1, 1);
                            item.Item.GetComponent<UIDragCamera>().draggableCamera = RankCamera;
                            rankItems.Add(item);
                        }

                        // Player entries show the team name, a dot, then the player name.
                        var name = list[rankPlayers[i].TeamIndex].TeamName;
                        if (rankPlayers[i].PlayerIndex >= 0)
                        {
                            name = name + "." + TeamManager.PlayerName(list[rankPlayers[i].TeamIndex].Players[rankPlayers[i].PlayerIndex].ID);
                        }
                        item.Player.text = string.Format("No.{0} {1}", i + 1, name);

                        // The player's own team is tinted whatever its place; otherwise first and
                        // second get their own colors and everyone else shares one.
                        if (list[rankPlayers[i].TeamIndex].TeamName == TeamManager.Team.TeamName)
                        {
                            item.Player.effectColor = new Color32(27, 184, 80, 255);
                        }
                        else if (i == 0)
                        {
                            item.Player.effectColor = new Color32(255, 0, 220, 255);
                        }
                        else if (i == 1)
                        {
                            item.Player.effectColor = new Color32(12, 30, 212, 255);
                        }
                        else
                        {
                            item.Player.effectColor = new Color32(144, 127, 127, 255);
                        }

                        item.Record.text = rankPlayers[i].Value.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
            }

            RankCamera.transform.localPosition = new Vector3(-590778, 2102662, 0);
        }
    }

    /// <summary>
    /// Builds the friend ranking from fbTeams without a server call, so OnRankState can re-sort it
    /// right away. Unlike the global ranking, every team is shown with no 100 cap or zero filter,
    /// and rows show profile pictures.
    /// </summary>
    private void sortFBTeams()
    {
        if (UIRank.activeInHierarchy)
        {
            UIRankGrid.SetActive(true);
        }
        rankPlayers.Clear();
        for (int i = 0; i < rankItems.Count; i++)
        {
            rankItems[i].Item.SetActive(false);
        }
        // Every entry is a team (PlayerIndex -1) and carries its Facebook ID for the picture
        // lookup.
        for (int i = 0; i < fbTeams.Count; i++)
        {
            TRankPlayer rankPlayer = new TRankPlayer();
            rankPlayer.TeamIndex = i;
            rankPlayer.PlayerIndex = -1;
            rankPlayer.FBid = fbTeams[i].FBid;
            if (rankState == (int)TRankState.TEAM_STATE_LV)
            {
                rankPlayer.Value = fbTeams[i].Lv;
            }
            else if (rankState == (int)TRankState.TEAM_STATE_POPULAR)
            {
                rankPlayer.Value = fbTeams[i].Popularity;
            }
            else if (rankState == 3)
            {
                rankPlayer.Value = fbTeams[i].CupWin;
            }
            else if (rankState == 4)
            {
                rankPlayer.Value = fbTeams[i].PVPWin;
            }
            rankPlayers.Add(rankPlayer);
        }

        // The same column numbering as the team branch of waitRank applies before this descending
        // sort.
        rankPlayers.Sort(compartPlayer);
        // Creates or reuses one row per sorted entry, using the same index-based naming and layout
        // as waitRank.
        for (int i = 0; i < rankPlayers.Count; i++)
        {
            TRankItem item = null;
            if (i < rankItems.Count)
            {
                item = rankItems[i];
                item.Item.SetActive(true);
                item.Picture.gameObject.SetActive(true);
            }
            else
            {
                item = new TRankItem();
                item.Item = Instantiate(RankItem, new Vector3(0f, -16, 0), new Quaternion(0, 0, 0, 0)) as GameObject;
                item.Item.name = i.ToString();
                item.Picture = GameObject.Find(string.Format("{0}/Pic", i)).GetComponent<UITexture>();
                item.Player = GameObject.Find(string.Format("{0}/Player", i)).GetComponent<UILabel>();
                item.Record = GameObject.Find(string.Format("{0}/Record", i)).GetComponent<UILabel>();
                item.Item.transform.parent = UIRankGrid.transform;
                item.Item.transform.localPosition = new Vector3(0, -i * 100, 0);
                item.Item.transform.localScale = new Vector3(1, 1, 1);
                item.Item.GetComponent<UIDragCamera>().draggableCamera = RankCamera;
                rankItems.Add(item);
            }
            var name = fbTeams[rankPlayers[i].TeamIndex].TeamName;
            if (rankPlayers[i].PlayerIndex >= 0)
            {
                int playerId = fbTeams[rankPlayers[i].TeamIndex].Players[rankPlayers[i].PlayerIndex].ID;
                if (playerId <= 5)
                {
                    name = TextConst.S(29);
                }
                else if (TeamManager.DPlayers.ContainsKey(playerId))
                {
                    name = TeamManager.PlayerName(playerId);
                }
            }

            item.Player.text = string.Format("No.{0} {1}", i + 1, name);
            item.Record.text = rankPlayers[i].Value.ToString();

            // A cached picture is applied now; an uncached one is requested, and OnRankImageReady
            // fills the row when it arrives.
            if (rankPlayers[i].FBid != string.Empty)
            {
                if (!mImages.ContainsKey(rankPlayers[i].FBid))
                {
                    FBImageLoader.Get.RequestProfileImage(rankPlayers[i].FBid, fbPicSize, fbPicSize, OnRankImageReady); ;
                }
                else
                {
                    item.Picture.mainTexture = mImages[rankPlayers[i].FBid];
                }
            }
        }
    }

    /// <summary>
    /// Replaces fbTeams with the friends' teams from the server and draws the friend ranking. An
    /// empty reply leaves the list empty, and the rows are then all hidden.
    /// </summary>
    private void waitFBRank(bool ok, WWW www)
    {
        if (ok)
        {
            fbTeams.Clear();
            if (!string.IsNullOrEmpty(www.text))
            {
                try
                {
                    fbTeams = Newtonsoft.Json.JsonConvert.DeserializeObject<List<TTeam>>(www.text);
                    // The player's own team is appended so it is ranked among the friends.
                    fbTeams.Add(TeamManager.Team);
                }
                catch (Exception ex)
                {
                    Debug.Log(ex.Message);
                }
            }
            sortFBTeams();
        }
    }

    /// <summary>
    /// Asks the server for the ranking of the current tab and column; waitRank draws the result.
    /// </summary>
    private void sendRankQuery()
    {
        WWWForm form = new WWWForm();
        form.AddField("Kind", rankKind);
        form.AddField("State", rankState);
        SendHttp("http://game-server.example/rank", new TBooleanWWWObj(waitRank), form, true);
    }

    /// <summary>
    /// Does nothing until a non-empty friend list is loaded; otherwise it sends every friend ID as
    /// one JSON array in the FBids field.
    /// </summary>
    private void sendFBRankQuery()
    {
        if (mFriends != null && mFriends.GetFriendCount() > 0)
        {
            WWWForm form = new WWWForm();
            string[] ids = new string[mFriends.GetFriendCount()];
            for (int i = 0; i < mFriends.GetFriendCount(); i++)
            {
                ids[i] = mFriends.GetFriend(i).id;
            }
            string jsonIds = Newtonsoft.Json.JsonConvert.SerializeObject(ids);
            form.AddField("FBids", jsonIds);
            SendHttp("http://game-server.example/fbrank", new TBooleanWWWObj(waitFBRank), form, true);
        }
    }

    /// <summary>
    /// Handles a rank tab button. The tab number is the first character of the button's name, and
    /// the buttons are recolored. The column buttons are relabelled (five for player ranks, four
    /// otherwise), and Facebook readiness is checked. The ranking is queried again only when the
    /// tab really changes.
    /// </summary>
    public void OnRankKind()
    {
        // The first character must be a digit, or Int32.Parse throws.
        int kind = Int32.Parse(UIButton.current.name[0].ToString());
        for (int i=0; i<ButtonRankKind.Length; i++)
        {
            if (i == kind - 1)
            {
                ButtonRankKind[i].GetComponent<UIButton>().defaultColor = Color.yellow;
            }
            else
            {
                ButtonRankKind[i].GetComponent<UIButton>().defaultColor = new Color(0.5f, 0.5f, 0.5f, 1);
            }
        }
        // The fifth column button exists only for player ranks; team-style tabs hide it.
        if (kind == (int)TRankKind.PLAYER_RANK)
        {
            ButtonRankState[4].SetActive(true);
            for (int i = 0; i < 5; i++)
            {
                ButtonRankState[i].GetComponentInChildren<UILabel>().text = TextConst.S(50 + i);
            }
        }
        else
        {
            ButtonRankState[4].SetActive(false);
            for (int i = 0; i < 4; i++)
            {
                ButtonRankState[i].GetComponentInChildren<UILabel>().text = TextConst.S(85 + i);
            }
        }

        // The grid is hidden here; waitRank and sortFBTeams show it again when new rows are ready.
        UISocial.SetActive(false);
        UIRankGrid.SetActive(false);
        // The Facebook tab shows the social panel when no account is linked; otherwise it makes
        // sure setup, login and the friend list are in place.
        if (kind == (int)TRankKind.FB_RANK)
        {
            if (string.IsNullOrEmpty(TeamManager.Team.FBid))
            {
                UISocial.SetActive(true);
            }
            else
            {
                if (!isInitFB)
                {
                    ConnectFB();
                }
                else
                {
                    if (!FB.IsLoggedIn)
                    {
                        OnFBSDKConnected();
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(mTextJsonMeFriends))
                        {
                            FB.API("/me/friends", Facebook.HttpMethod.GET, OnFBSDKFriends);
                        }
                    }
                }
            }
        }

        if (kind > 0 && kind != rankKind)
        {
            rankKind = kind;

            // Leaving the player tab with column 5 selected falls back to the level column,
            // because team tabs have only four columns.
            if (rankKind > (int)TRankKind.PLAYER_RANK && rankState > 4)
            {
                rankState = (int)TRankState.TEAM_STATE_LV;
                for (int i = 0; i < ButtonRankState.Length; i++)
                {
                    if (i == rankState - 1)
                    {
                        ButtonRankState[i].GetComponent<UIButton>().defaultColor = Color.yellow;
                    }
                    else
                    {
                        ButtonRankState[i].GetComponent<UIButton>().defaultColor = new Color(0.5f, 0.5f, 0.5f, 1);
                    }
                }
            }
            if (kind == (int)TRankKind.FB_RANK)
            {
                sendFBRankQuery();
            }
            else
            {
                sendRankQuery();
            }
        }
    }

    /// <summary>
    /// Handles a rank column button named with its 1-based number; the Facebook tab re-sorts
    /// locally and other tabs query the server again.
    /// </summary>
    public void OnRankState()
    {
        int state = Int32.Parse(UIButton.current.name[0].ToString());
        for (int i = 0; i < ButtonRankState.Length; i++)
        {
            if (i == state - 1)
            {
                ButtonRankState[i].GetComponent<UIButton>().defaultColor = Color.yellow;
            }
            else
            {
                ButtonRankState[i].GetComponent<UIButton>().defaultColor = new Color(0.5f, 0.5f, 0.5f, 1);
            }
        }

        if (state > 0 && state != rankState)
        {
            rankState = state;
            if (rankKind == (int)TRankKind.FB_RANK)
            {
                sortFBTeams();
            }
            else
            {
                sendRankQuery();
            }
        }
    }

    /// <summary>
    /// Switches from the main UI to the rank panel; only the first opening queries the server.
    /// </summary>
    public void OnRank()
    {
        UIMain.UIShow(false);
        UIRank.SetActive(true);

        if (!rankUpdate)
        {
            rankUpdate = true;
            sendRankQuery();
        }
    }

    /// <summary>
    /// Coroutine that waits for the daily gift reply, then applies the new diamond total and gift
    /// date and shows how many diamonds were added.
    /// </summary>
    private IEnumerator waitDayGift(WWW www)
    {
        while (!www.isDone)
        {
            yield return null;
        }

        if (checkResponse(www))
        {
            TDayGiftResult dayGift = Newtonsoft.Json.JsonConvert.DeserializeObject<TDayGiftResult>(www.text);
            // The difference must be taken before SetTeamDiamond overwrites the old total; e.g.
            // 120 returned over 100 held shows 20.
            int addDiamond = dayGift.Diamond - TeamManager.Team.Diamond;
            TeamManager.Team.GiftDate = dayGift.GiftDate;
            TeamManager.SetTeamDiamond(dayGift.Diamond);
            UIMain.Get.ResetTeamInformation();
            UIHint.Get.ShowHint(string.Format(TextConst.S(115), addDiamond), Color.blue);
        }
    }

	/// <summary>
	/// Sends the daily gift request directly, not through SendHttp, so it skips the network check
	/// and the waiting panel.
	/// </summary>
	public void OnDayGift()
	{
		WWWForm form = new WWWForm();
		form.AddField("sessionID", TeamManager.Team.sessionID);
		StartCoroutine(waitDayGift(new WWW("http://game-server.example/daygift", form.data, cookieDictionary)));
	}

	/// <summary>
	/// Raises the store amount by Diamond_StoreMin up to Diamond_StoreMax and shows it with its
	/// share of the maximum.
	/// </summary>
	public void OnIncrease()
	{
		if (storeDiamond < Diamond_StoreMax)
		{
			storeDiamond += Diamond_StoreMin;
			// The share uses integer division: 150 shows 25, 50 shows 8, 600 shows 100.
			LabelStoreRate.GetComponent<UILabel>().text = string.Format(TextConst.S(121), storeDiamond, storeDiamond * 100 / Diamond_StoreMax);
		}
	}

	/// <summary>
	/// Lowers the store amount by Diamond_StoreMin, never below Diamond_StoreMin, and refreshes the
	/// same label.
	/// </summary>
	public void OnDecrease()
	{
		if (storeDiamond > Diamond_StoreMin)
		{
			storeDiamond -= Diamond_StoreMin;
			LabelStoreRate.GetComponent<UILabel>().text = string.Format(TextConst.S(121), storeDiamond, storeDiamond * 100 / Diamond_StoreMax);
		}
	}

	/// <summary>
	/// Switches a store slot between its picture and its info panel, changing the button sprite to
	/// match.
	/// </summary>
	public void OnStorePlayerInfo()
	{
		// Button names are 1-based slot numbers, so button "1" controls storeItems[0].
		int index = Int32.Parse(UIButton.current.name) - 1;
		if (index < storeItems.Count)
		{
			if (storeItems[index].Picture.activeInHierarchy)
			{
				storeItems[index].Picture.SetActive(false);
				storeItems[index].Info.SetActive(true);
				storeItems[index].Button.spriteName = "ui_k_35";
			}
			else
			{
				storeItems[index].Picture.SetActive(true);
				storeItems[index].Info.SetActive(false);
				storeItems[index].Button.spriteName = "ui_k_40";
			}
		}
	}

	/// <summary>
	/// Applies a store purchase: the diamond total always, then either a new player or the updated
	/// item list. Parse errors are logged.
	/// </summary>
	private void waitBuyPlayer(bool ok, WWW www)
	{
		if (ok)
		{
			try
			{
				TBuyPlayerResult playerResult = (TBuyPlayerResult)Newtonsoft.Json.JsonConvert.DeserializeObject(www.text, typeof(TBuyPlayerResult));
				TeamManager.SetTeamDiamond(playerResult.Diamond);
				// A PlayerID found in TeamManager.DPlayers means a player was bought; anything
				// else is read as an item purchase.
				if (TeamManager.DPlayers.ContainsKey(playerResult.PlayerID))
				{
					TeamManager.Team.AddPlayer(playerResult.Player);
					UIHint.Get.ShowHint(string.Format(TextConst.S(125), TeamManager.PlayerName(playerResult.PlayerID)), Color.blue);
					// storeIndex is 1-based, so slot storeIndex - 1 is marked as owned.
					if (storeIndex > 0 && storeIndex < storeItems.Count)
					{
						storeItems[storeIndex - 1].Have.SetActive(true);
					}
				}
				else
				{
					TeamManager.Team.Items = playerResult.Items;
					UIHint.Get.ShowHint(string.Format(TextConst.S(126), TeamManager.ItemName(playerResult.ItemID), playerResult.ItemNum), Color.red);
				}
				UIMain.Get.ResetTeamInformation();
			}
			catch (Exception ex)
			{
				Debug.Log(ex.ToString());
			}
		}
	}

	/// <summary>
	/// Opens the store in place of the main UI's player info.
	/// </summary>
	public void OnOpenStore()
	{
		UIMain.Get.ShowPlayerInfo(false);
		UIStore.SetActive(true);
	}

	/// <summary>
	/// Closes the store and brings back and refreshes the player info it replaced.
	/// </summary>
	public void OnCloseStore()
	{
		UIStore.SetActive(false);
		UIMain.Get.ShowPlayerInfo(true);
		UIMain.Get.InitPlayerInformation();
	}

	/// <summary>
	/// Applies the diamond total from the server after a confirmed diamond purchase; an empty reply
	/// changes nothing.
	/// </summary>
	private void waitPurchased(bool ok, WWW www)
	{
		if (ok)
		{
			try
			{
				if (!string.IsNullOrEmpty(www.text))
				{
					// The reply is read with the daily gift result type, of which only Diamond is
					// used here.
					TDayGiftResult dayGift = (TDayGiftResult)Newtonsoft.Json.JsonConvert.DeserializeObject(www.text, typeof(TDayGiftResult));
					TeamManager.SetTeamDiamond(dayGift.Diamond);
					UIMain.Get.ResetTeamInformation();
				}
			}
			catch (Exception ex)
			{
				UIMessage.Get.ShowMessage(TextConst.S(106), ex.Message);
			}
		}
	}

	/// <summary>
	/// Purchase callback given to BuyItem: forwards the purchased product id to the server, and
	/// waitPurchased applies the result.
	/// </summary>
	private void handlePurchased(string id)
	{
		WWWForm form = new WWWForm();
		form.AddField("id", id);
		SendHttp("http://game-server.example/buydiamond", new TBooleanWWWObj(waitPurchased), form, true);
	}

	/// <summary>
	/// Store buttons named 0 to 4 start a diamond purchase; other names are ignored.
	/// </summary>
	public void OnBuyDiamond()
	{
		int index = Int32.Parse(UIButton.current.name);
		if (index >= 0 && index < 5)
		{
			unibillDemo.BuyItem(index, handlePurchased);
		}
	}

    private void askOpenMall(bool flag)
    { 
    }

    /// <summary>
    /// Applies the diamond and money totals after buying money; an empty reply changes nothing and
    /// parse errors are shown as a message.
    /// </summary>
    private void waitBuyMoney(bool ok, WWW www)
    {
        if (ok)
        {
            try
            {
                if (!string.IsNullOrEmpty(www.text))
                {
					TDayGiftResult result = (TDayGiftResult)Newtonsoft.Json.JsonConvert.DeserializeObject(www.text, typeof(TDayGiftResult));
					TeamManager.SetTeamDiamond(result.Diamond);
					TeamManager.SetTeamMoney(result.Money);
                    UIMain.Get.ResetTeamInformation();
                }
            }
            catch (Exception ex)
            {
                UIMessage.Get.ShowMessage(TextConst.S(106), ex.Message);
            }
        }
    }

    /// <summary>
    /// Confirm handler for handleBuyMoney. It checks the cost stored in spendDiamond against the
    /// diamonds held, sends the buy request or shows a second dialog, then closes the mall.
    /// </summary>
    private void askBuyMoney(bool flag)
    {
        if (flag)
        {
            // Only the money amount is sent; the server computes the cost itself.
            if (TeamManager.Team.Diamond >= spendDiamond)
            {
                WWWForm form = new WWWForm();
                form.AddField("Money", buyMoney);
                SendHttp("http://game-server.example/buymoney", new TBooleanWWWObj(waitBuyMoney), form, true);
            }
            else
            {
                UIDialog.Get.ShowDialog("", TextConst.S(128), askOpenMall);
            }

            // The mall closes on any confirm, whether or not the purchase went out.
            UIMall.UIShow(false);
            UIMain.Get.ShowPlayerInfo(true);
        }
    }

    /// <summary>
    /// Stores the amount and its diamond cost for askBuyMoney, then asks for confirmation; a cost
    /// of zero or less shows no dialog.
    /// </summary>
    private void handleBuyMoney(int money)
    {
        buyMoney = money;
        spendDiamond = TeamManager.ComputeMoneyDiamond(money);
        if (spendDiamond > 0)
        {
            UIDialog.Get.ShowDialog(TextConst.S(110), string.Format(TextConst.S(127), buyMoney), askBuyMoney, 1, spendDiamond);
        }
    }

    /// <summary>
    /// Closes the mall and shows the player info panel again.
    /// </summary>
    public void OnCloseMall()
    {
        UIMain.Get.ShowPlayerInfo(true);
        UIMall.UIShow(false);
    }

    /// <summary>
    /// Puts the camera rig back to its base pose, places the scene camera at a fixed spot facing
    /// along +X and tilted 5 degrees, and stops Moba_Camera so nothing moves it.
    /// </summary>
    public void InitSceneCamera()
    {
        MobaCamera.transform.localPosition = Vector3.zero;
        MobaCamera.transform.eulerAngles = Vector3.zero;
        MobaCameraOffset.transform.localPosition = Vector3.zero;
        MobaCameraOffset.transform.eulerAngles = Vector3.zero;

        SceneCamera.transform.localPosition = new Vector3(-13.6f, 2.8f, 12.75f);
        SceneCamera.transform.eulerAngles = new Vector3(5f, 90f, 0f);
        Moba_Camera moba = MobaCamera.GetComponent<Moba_Camera>();
        if (moba != null)
        {
            moba.Stop = true;
        }
    }
}
