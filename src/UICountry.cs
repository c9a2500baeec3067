/*
 * Lets the player pick a starting country and create a team from it. InitCom fills a grid of nine
 * group columns, each with four country buttons whose names carry the country index.
 * OnSelectCountry reads that name back, hides the grid and fills the detail panel with the five
 * players of that country, and OnBackToCountry brings the grid back. selectCountry is shared
 * state: it is set on selection and posted by OnCreateTeam. The reply, handled in waitCreateRole,
 * replaces TeamManager.Team, builds the main UI and removes this screen.
 */
using UnityEngine;

public class UICountry : UIBase
{
    const string UIName = "UICountry";

    GameObject countryGroups;
    GameObject countryCountrys;
    GameObject countryDetail;
    UISprite countryPicture;
    UILabel labelCountryTitle;
    UILabel countryName;
    /// <summary>
    /// Index of the chosen country in TeamManager.Countrys, parsed from the clicked button's name;
    /// it stays -1 until a country button is clicked, and OnCreateTeam posts whatever value it
    /// holds.
    /// </summary>
    int selectCountry = -1;
    /// <summary>
    /// For each of the five player slots, the face, hair and jersey objects in that order, as
    /// passed to TeamManager.SetFacePicture.
    /// </summary>
    GameObject[,] countryPlayerPicture = new GameObject[5, 3];
    UILabel[] countryPlayerName = new UILabel[5];
    UILabel[] countryPlayerTitle = new UILabel[5];
    UILabel[] countryPlayerNo = new UILabel[5];
    UILabel[] countryPlayerType = new UILabel[5];
    /// <summary>
    /// Six attribute labels per slot, filled in the order Shoot, Speed, Steal, Power, Reaction,
    /// Control.
    /// </summary>
    UILabel[,] countryPlayerAttr = new UILabel[5, 6];

    static UICountry instance = null;
    public static UICountry Get
    {
        get
        {
            // The prefab is loaded on first access; later calls return the cached component until
            // that object is destroyed.
            if (!instance)
                instance = LoadUI(UIName) as UICountry;
            return instance;
        }
    }

    public static bool Visible
    {
        get
        {
            if (instance)
                return instance.gameObject.activeInHierarchy;
            return false;
        }
    }

    /// <summary>
    /// Hiding removes the UI through RemoveUI, so the next show goes through Get and loads it
    /// again; hiding while nothing is loaded does nothing.
    /// </summary>
    public static void UIShow(bool isShow)
    {
        if (instance)
        {
            if (isShow==false)
                RemoveUI(UIName);
            else
                instance.Show(isShow);
        }
        else if (isShow==true)
            Get.Show(isShow);
    }

    protected override void InitCom()
    {
        // All lookups use absolute scene paths, so they only succeed while the loaded root object
        // is named UICountry.
        countryGroups = GameObject.Find("UICountry/Window/Groups");
        countryCountrys = GameObject.Find("UICountry/Window/Countrys");
        countryDetail = GameObject.Find("UICountry/Window/Detail");
        countryPicture = GameObject.Find("UICountry/Window/Detail/CountryInfo/Picture").GetComponent<UISprite>();
        countryName = GameObject.Find("UICountry/Window/Detail/CountryInfo/Name").GetComponent<UILabel>();
        labelCountryTitle = GameObject.Find("UICountry/Window/Title").GetComponent<UILabel>();
        labelCountryTitle.text = string.Empty;

        SetBtnFun("UICountry/Window/Detail/Finish", OnCreateTeam);
        SetBtnFun("UICountry/Window/Detail/Back", OnBackToCountry);
        SetBtnFun("UICountry/Window/Detail/Help", OnCountryHelp);

        for (int k = 0; k < 5; k++)
        {
            countryPlayerPicture[k, 0] = GameObject.Find(string.Format("UICountry/Window/Detail/Players/Player{0}/Picture/SpriteFace", k));
            countryPlayerPicture[k, 1] = GameObject.Find(string.Format("UICountry/Window/Detail/Players/Player{0}/Picture/SpriteHair", k));
            countryPlayerPicture[k, 2] = GameObject.Find(string.Format("UICountry/Window/Detail/Players/Player{0}/Picture/SpriteJesrey", k));
            countryPlayerName[k] = GameObject.Find(string.Format("UICountry/Window/Detail/Players/Player{0}/Name", k)).GetComponent<UILabel>();
            countryPlayerTitle[k] = GameObject.Find(string.Format("UICountry/Window/Detail/Players/Player{0}/Title", k)).GetComponent<UILabel>();
            countryPlayerNo[k] = GameObject.Find(string.Format("UICountry/Window/Detail/Players/Player{0}/No", k)).GetComponent<UILabel>();
            countryPlayerType[k] = GameObject.Find(string.Format("UICountry/Window/Detail/Players/Player{0}/LabelType", k)).GetComponent<UILabel>();
            for (int j = 0; j < 6; j++)
                countryPlayerAttr[k, j] = GameObject.Find(string.Format("UICountry/Window/Detail/Players/Player{0}/{1}Attr", k, j)).GetComponent<UILabel>();
        }
        //Info
        GameObject objGroup = Resources.Load("Prefab/UIItems/ItemGroup", typeof(GameObject)) as GameObject;
        GameObject objCountry = Resources.Load("Prefab/UIItems/ItemCountry", typeof(GameObject)) as GameObject;
        // Builds nine group columns spaced 142 apart starting at x = -568, so column 8 lands at x
        // = 568; column j takes its label from text entry 145 + j.
        for (int j = 0; j < 9; j++)
        {
            GameObject obj = GameObject.Instantiate(objGroup, Vector3.zero, Quaternion.identity) as GameObject;
            obj.name = j.ToString();
            obj.GetComponent<UILabel>().text = TextConst.S(145+j);
            obj.transform.parent = countryGroups.transform;
            obj.transform.localPosition = new Vector3(-568 + j * 142,352,0);
            obj.transform.localScale = new Vector3(1, 1, 1);
            for (int k = 0; k < 4; k++)
            {
                GameObject countryButton = GameObject.Instantiate(objCountry, Vector3.zero, Quaternion.identity) as GameObject;
                // Countries are numbered column by column: column 2, row 1 gives index 9 and sits
                // at (-284, 70), since rows step down by 180 from y = 250.
                int countryIndex = j * 4 + k;
                // The button name is the only link back to the country; OnSelectCountry parses it.
                countryButton.name = countryIndex.ToString();
                SetBtnFun(countryButton.GetComponent<UIButton>(), OnSelectCountry);
                // GameObject.Find runs before the object is parented, so it finds the new root
                // named by countryIndex; a second root with the same numeric name would be found
                // instead.
                GameObject.Find(countryIndex.ToString() + "/Flag").GetComponent<UISprite>().spriteName = TeamManager.CountryFlag(countryIndex);
                countryButton.GetComponentInChildren<UILabel>().text = TeamManager.CountryName(countryIndex);
                countryButton.transform.parent = countryCountrys.transform;
                countryButton.transform.localPosition = new Vector3(-568 + j * 142, 250-k*180, 0);
                countryButton.transform.localScale = new Vector3(1, 1, 1);
            }
        }

        // The detail panel starts hidden and is shown only by OnSelectCountry.
        countryDetail.SetActive(false);
    }

    protected override void InitText()
    {
        GameObject.Find("UICountry/Window/Detail/Finish/UILabel").GetComponent<UILabel>().text = TextConst.S(271);
    }

    public void OnSelectCountry()
    {
        labelCountryTitle.text = TextConst.S(250);
        // UIButton.current is the button that raised the click, and InitCom set its name to its
        // country index.
        selectCountry = int.Parse(UIButton.current.name);
        // A button whose index has no entry in TeamManager.Countrys leaves the grid showing.
        if (selectCountry < TeamManager.Countrys.Length)
        {
            countryGroups.SetActive(false);
            countryCountrys.SetActive(false);
            countryDetail.SetActive(true);
            countryPicture.spriteName = TeamManager.CountryFlag(selectCountry);
            countryName.text = TeamManager.CountryName(selectCountry);
            // One attribute record is reused for all five slots; ID and Star are set before
            // GetAttribute fills Attr through ref.
            TPlayerAttribute info = new TPlayerAttribute();
            for (int j = 0; j < 5; j++)
            {
                int id = 0;
                // The country record stores its five player ids as separate fields, so the slot
                // number picks the field.
                switch (j)
                {
                    case 0: id = TeamManager.Countrys[selectCountry].Id0; break;
                    case 1: id = TeamManager.Countrys[selectCountry].Id1; break;
                    case 2: id = TeamManager.Countrys[selectCountry].Id2; break;
                    case 3: id = TeamManager.Countrys[selectCountry].Id3; break;
                    case 4: id = TeamManager.Countrys[selectCountry].Id4; break;
                }
                // A slot whose id is not in DPlayers is left unchanged.
                if (TeamManager.DPlayers.ContainsKey(id))
                {
                    // The country is passed as selectCountry + 1, so index 0 is passed as 1.
                    TeamManager.SetFacePicture(countryPlayerPicture[j, 0], 
                        countryPlayerPicture[j, 1], countryPlayerPicture[j, 2], selectCountry+1, id);
                    countryPlayerName[j].text = TeamManager.PlayerName(id);
                    countryPlayerTitle[j].text = TeamManager.PlayerTitle(id);
                    countryPlayerType[j].text = TeamManager.PlayerType(id);
                    countryPlayerNo[j].text = "No "+TeamManager.DPlayers[id].No.ToString();
                    info.ID = id;
                    info.Star = TeamManager.DPlayers[id].Star;
                    TeamManager.GetAttribute(ref info);
                    // Text entries 16 to 21 are each used as a format template for one attribute
                    // value.
                    countryPlayerAttr[j, 0].text = string.Format(TextConst.S(16), info.Attr.Shoot);
                    countryPlayerAttr[j, 1].text = string.Format(TextConst.S(17), info.Attr.Speed);
                    countryPlayerAttr[j, 2].text = string.Format(TextConst.S(18), info.Attr.Steal);
                    countryPlayerAttr[j, 3].text = string.Format(TextConst.S(19), info.Attr.Power);
                    countryPlayerAttr[j, 4].text = string.Format(TextConst.S(20), info.Attr.Reaction);
                    countryPlayerAttr[j, 5].text = string.Format(TextConst.S(21), info.Attr.Control);
                }
            }
        }
    }

    /// <summary>
    /// Undoes the panel switch made by OnSelectCountry and clears the title it set; selectCountry
    /// keeps its last value.
    /// </summary>
    public void OnBackToCountry()
    {
        countryGroups.SetActive(true);
        countryCountrys.SetActive(true);
        countryDetail.SetActive(false);
        labelCountryTitle.text = string.Empty;
    }

    /// <summary>
    /// Only writes the clicked button's name to the log.
    /// </summary>
    public void OnCountryHelp()
    {
        Debug.Log(UIButton.current.name);
    }

    public void OnCreateTeam()
    {
        WWWForm form = new WWWForm();
        // The selected index is sent as the form field No, and the reply goes to waitCreateRole.
        form.AddField("No", selectCountry);
        UIController.Get.SendHttp("http://api.game.example/createrole", new TBooleanWWWObj(waitCreateRole), form, true, false);
    }

    public void waitCreateRole(bool ok, WWW www)
    {
        // On failure nothing changes and this screen stays open.
        if (ok==true)
        {
            // The response body replaces the whole team, which is initialised before the scene
            // camera and main UI are set up; only then is this screen removed.
            TeamManager.Team = Newtonsoft.Json.JsonConvert.DeserializeObject<TTeam>(www.text);
            TeamManager.Team.Init();
            UIController.Get.InitSceneCamera();
            UIMain.Get.InitMainUI();
            UIShow(false);
        }
    }
}
