/*
 * Runs a four-page team management window: an item bag grid, a country roster list, a settings
 * page and a language picker, switched by the bottom page buttons. The window is a lazily loaded
 * singleton, and UIShow rebuilds the bag grid each time it is shown. InitCom wires the buttons and
 * builds one card per country; opening page 1 starts a coroutine that marks collected players and
 * re-stacks the cards. Item actions post forms over HTTP, and their callbacks patch
 * TeamManager.Team's item and player arrays from the deserialized reply before rebuilding the
 * grid. Buttons carry their index as their GameObject name, which handlers parse back through
 * UIButton.current.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

public class UITeamManage : UIBase
{
	private const string UIName = "UITeamManage";

	#region Instance
	private static UITeamManage instance = null;
	/// <summary>
	/// The check uses Unity's object truth test, so a destroyed instance counts as missing and is
	/// loaded again through UIBase.LoadUI; the `as` cast gives null if the loaded UI is not a
	/// UITeamManage.
	/// </summary>
	public static UITeamManage Get
	{
		get
		{
			if (!instance)
			{
				instance = UIBase.LoadUI(UIName) as UITeamManage;
			}
			return instance;
		}
	}

	public static bool Visible
	{
		get
		{
			// Returns false when the window was never loaded or has been destroyed, without
			// loading it.
			if (instance) return instance.gameObject.activeInHierarchy;
			return false;
		}
	}

	/// <summary>
	/// Showing goes through Get, so it may load the UI first, and then refreshes the bag from
	/// Team.Items. Hiding only touches an existing instance and never loads one.
	/// </summary>
	public static void UIShow(bool isShow)
	{
		if (isShow)
		{
			Get.Show(isShow);
			Get.initTeamItem();
		}
		else if (instance)
		{
			instance.Show(isShow);
		}
	}
	#endregion

	#region 介面物件
	public GameObject UITeamManageButton;

	// 主畫面
	private GameObject ButtonBackToTeam;
	private GameObject UITeamScrollView;
	private GameObject UIItemInfo;
	private GameObject UIItemOffset;
	private GameObject ViewItem;
	public GameObject Item;
	private GameObject ButtonUseItem;
	private GameObject UITeamOffset;
	private GameObject ViewTeam;
	private GameObject UILanguageSelected;
	#endregion

	//UI指定號碼
	private TTeamObject[] UICountryTeam;

	//大相機
	private UIDraggableCamera CameraTeam;
	private UIDraggableCamera CameraItem;

	private UILabel labelUseItem;
	private UILabel labelTeamStageRecord;
	private UILabel labelTeamPVPRecord;

	private UILabel LabelItemCount;
	private UILabel LabelItemName;
	private UILabel LabelItemExplain;
	private UISprite SpriteItemPicture;
	private UISprite SpriteItemColor;
	/// <summary>
	/// Starts at -1 so the first TeamManagePage call differs from it for any page and really opens
	/// that page.
	/// </summary>
	private int pageIndex = -1; //目前顯示頁號
	/// <summary>
	/// Set by OpenItemInfoUI and read by OnUseItem and sendUseItem as the bag slot to act on.
	/// </summary>
	public int itemIndex = -1; //目前物品操作索引號，選擇、道具、販賣、狀態
	/// <summary>
	/// OpenItemInfoUI resets this to -1, and OnUseItemToPlayer sets it just before calling
	/// OnUseItem; sendUseItem posts it as PlayerIndex.
	/// </summary>
	public int itemUseTarget = -1; //道具使用球員

	/// <summary>
	/// These lists group the countries that are not the team's own: fullCountries holds countries
	/// with all five players collected, partialCountries those with some, emptyCountries those with
	/// none. They are rebuilt on every initGetTeamPlayers run.
	/// </summary>
	private List<int> fullCountries = new List<int>();
	private List<int> partialCountries = new List<int>();
	private List<int> emptyCountries = new List<int>();
	private List<TItemObject> itemObjects = new List<TItemObject>();
	/// <summary>
	/// Holds Page0 to Page3, filled by name in InitCom; the same indices are the page button names.
	/// </summary>
	private GameObject[] teamManagePages = new GameObject[4];

	protected override void InitCom()
	{
		UITeamOffset = GameObject.Find("UITeamManage/Window/Page1/TeamInfoView/Anchor/TeamInfoOffset");
		ViewTeam = GameObject.Find("UITeamManage/Window/Page1/TeamInfoView/TeamInfoCamera");
		ViewTeam.GetComponent<UIViewport>().sourceCamera = UIController.Get.Camera2D.GetComponent<Camera>();
		// CameraTeam must be assigned before initCountryTeam runs, because each country card hands
		// it to its UIDragCamera. Both viewports take their source camera from UIController's 2D
		// camera.
		CameraTeam = ViewTeam.GetComponent<UIDraggableCamera>();

		UIItemInfo = GameObject.Find("UITeamManage/Window/Page0/ItemInformation");

		UIItemOffset = GameObject.Find("UITeamManage/Window/Page0/ItemView/Anchor/ItemOffset");
		ViewItem = GameObject.Find("UITeamManage/Window/Page0/ItemView/ItemCamera");
		ViewItem.GetComponent<UIViewport>().sourceCamera = UIController.Get.Camera2D.GetComponent<Camera>();
		CameraItem = ViewItem.GetComponent<UIDraggableCamera>();


		UILanguageSelected = GameObject.Find("UITeamManage/Window/Page3/UISpriteSelected");

		//球隊背包
		ButtonUseItem = GameObject.Find("UITeamManage/Window/Page0/ItemInformation/Use");
		UIBase.SetBtnFun(ButtonUseItem.GetComponent<UIButton>(), OnUseItem);
		labelUseItem = GameObject.Find("UITeamManage/Window/Page0/ItemInformation/Use/UILabel").GetComponent<UILabel>();
		LabelItemCount = GameObject.Find("UITeamManage/Window/Page0/ItemInformation/Count").GetComponent<UILabel>();
		LabelItemName = GameObject.Find("UITeamManage/Window/Page0/ItemInformation/ItemName").GetComponent<UILabel>();
		LabelItemExplain = GameObject.Find("UITeamManage/Window/Page0/ItemInformation/ItemExplain").GetComponent<UILabel>();
		SpriteItemPicture = GameObject.Find("UITeamManage/Window/Page0/ItemInformation/ItemPicture").GetComponent<UISprite>();
		SpriteItemColor = GameObject.Find("UITeamManage/Window/Page0/ItemInformation/ItemPicture/Color").GetComponent<UISprite>();

		//球隊陣形
		initCountryTeam();

		//語言
		for (int i = 0; i < 5; i++)
		{
			// The five language buttons are named 0 to 4, and OnSelectLanguage parses that name as
			// the language index.
			UIBase.SetBtnFun("UITeamManage/Window/Page3/" + i, OnSelectLanguage);
		}

		//底下頁面按鈕
		for (int i = 0; i < teamManagePages.Length; i++)
		{
			// Page buttons are named 0 to 3 for OnTeamManagePage. Every page starts hidden, so
			// nothing shows until TeamManagePage or OnBackToTeamManage opens one.
			UIBase.SetBtnFun("UITeamManage/Window/PageButton/" + i, OnTeamManagePage);
			teamManagePages[i] = GameObject.Find("UITeamManage/Window/Page" + i);
			teamManagePages[i].SetActive(false);
		}
		ButtonBackToTeam = GameObject.Find("UITeamManage/Window/Back");
		UIBase.SetBtnFun(ButtonBackToTeam.GetComponent<UIButton>(), OnBackToTeamManage);
		UIBase.SetBtnFun("UITeamManage/Window/Exit", UIMain.Get.OnBackToMain);
		// Back starts hidden; TeamManagePage shows it on every page except page 0.
		ButtonBackToTeam.SetActive(false);
	}

	protected override void InitText()
	{
		GameObject.Find("UITeamManage/Window/Page3/Title").GetComponent<UILabel>().text = TextConst.S(264);
		GameObject.Find("UITeamManage/Window/Page0/ItemInformation/Use/UILabel").GetComponent<UILabel>().text = TextConst.S(239);
		GameObject.Find("UITeamManage/Window/Page0/ItemInformation/Sell/UILabel").GetComponent<UILabel>().text = TextConst.S(53);
		for (int i = 0; i < 5; i++)
		{
			// Language names are text ids 265 to 269. OnSelectLanguage uses the same 265 + index
			// lookup in its hint.
			UnityEngine.GameObject.Find("UITeamManage/Window/Page3/" + i + "/UILabel").GetComponent<UILabel>().text = TextConst.S(265 + i);
		}
		for (int i = 0; i < teamManagePages.Length; i++)
		{
			UnityEngine.GameObject.Find("UITeamManage/Window/PageButton/" + i + "/UILabel").GetComponent<UILabel>().text = TextConst.S(272 + i);
		}
	}

	//建立所有國家陣形
	private void initCountryTeam()
	{
		// Card index i equals the country index in TeamManager.Countrys, and that index is also
		// the country value stored in Team.Country.
		UICountryTeam = new TTeamObject[TeamManager.Countrys.Length];
		GameObject item = (GameObject)Resources.Load("Prefab/UIItems/ItemTeam", typeof(GameObject));
		for (int i = 0; i < UICountryTeam.Length; i++)
		{
			UICountryTeam[i] = new TTeamObject();
			UICountryTeam[i].Item = (GameObject)GameObject.Instantiate(item);
			// Naming the clone by its index lets the GameObject.Find(i + "/...") paths below reach
			// its children.
			UICountryTeam[i].Item.name = i.ToString();
			UICountryTeam[i].PlayerGet = new UILabel[5];
			UICountryTeam[i].PlayerName = new UILabel[5];
			UICountryTeam[i].PlayerStar = new GameObject[5,5];

			// The label is looked up through the "i/Fight" path before the Fight button is renamed
			// to the index. After the rename that path no longer exists. The new name is what
			// OnChangeCountry parses.
			GameObject.Find(i + "/Fight/UILabel").GetComponent<UILabel>().text = TextConst.S(52);
			UICountryTeam[i].Button = GameObject.Find(i + "/Fight");
			UIBase.SetBtnFun(UICountryTeam[i].Button.GetComponent<UIButton>(), OnChangeCountry);
			UICountryTeam[i].Button.name = i.ToString();
			UICountryTeam[i].Button.SetActive(false);
			UICountryTeam[i].Background = GameObject.Find(i + "/UISlicedSprite").GetComponent<UISprite>();
			// Dark gray is the default card colour; initGetTeamPlayers turns the own country and
			// fully collected ones blue.
			UICountryTeam[i].Background.color = new Color32(40, 40, 40, 255);
			UICountryTeam[i].CountryName = GameObject.Find(i + "/Country/Name").GetComponent<UILabel>();
			UICountryTeam[i].CountryName.text = TeamManager.CountryName(i);
			UICountryTeam[i].CountryFight = GameObject.Find(i + "/Country/Fight").GetComponent<UILabel>();
			UICountryTeam[i].CountryFight.text = string.Empty;

			GameObject.Find(i.ToString()).GetComponent<UIDragCamera>().draggableCamera = CameraTeam;
			GameObject.Find(i + "/Country/Flag").GetComponent<UISprite>().spriteName = TeamManager.CountryFlag(i);
			int id = 0;
			//新增國家隊員
			for (int j = 0; j < 5; j++)//依序為門將右後中前左
			{
				// Slot j maps to Id0 through Id4. The same slot index selects the child
				// "Players/j" and must match the player's Position, which is checked below.
				switch (j)
				{
					case 0:
						id = TeamManager.Countrys[i].Id0;
						break;
					case 1:
						id = TeamManager.Countrys[i].Id1;
						break;
					case 2:
						id = TeamManager.Countrys[i].Id2;
						break;
					case 3:
						id = TeamManager.Countrys[i].Id3;
						break;
					case 4:
						id = TeamManager.Countrys[i].Id4;
						break;
				}

				// When the id is unknown, PlayerGet[j], PlayerName[j] and the stars for that slot
				// stay null.
				if (TeamManager.DPlayers.ContainsKey(id))
				{
					UICountryTeam[i].PlayerGet[j] = GameObject.Find(string.Format("{0}/Players/{1}/Get", i, j)).GetComponent<UILabel>();
					UICountryTeam[i].PlayerGet[j].text = string.Empty;
					UICountryTeam[i].PlayerName[j] = GameObject.Find(string.Format("{0}/Players/{1}/Name", i, j)).GetComponent<UILabel>();
					UICountryTeam[i].PlayerName[j].text = TeamManager.PlayerName(id);
					// Passes i + 1 as the country number, matching the 1-based CountryNo that
					// initGetTeamPlayers turns back into an index with CountryNo - 1.
					TeamManager.SetFacePicture(GameObject.Find(string.Format("{0}/Players/{1}/Picture/SpriteFace", i, j)), GameObject.Find(string.Format("{0}/Players/{1}/Picture/SpriteHair", i, j)), GameObject.Find(string.Format("{0}/Players/{1}/Picture/SpriteJersey", i, j)), i + 1, id);
					GameObject.Find(string.Format("{0}/Players/{1}/No", i, j)).GetComponent<UILabel>().text = "No" + TeamManager.DPlayers[id].No;
					// Walks from Max_PlayerStar down to 1 and hides every star above the player's
					// rating. With a maximum of 5 and Star 3, stars 5 and 4 are hidden and 3, 2
					// and 1 stay. Index 0 is never used.
					for (int k = GameConst.Max_PlayerStar; k > 0; k--)
					{
						UICountryTeam[i].PlayerStar[j, k] = GameObject.Find(string.Format("{0}/Players/{1}/Stars/{2}", i, j, k));

						if (k > TeamManager.DPlayers[id].Star)
						{
							UICountryTeam[i].PlayerStar[j, k].SetActive(false);
						}
					}

					if (TeamManager.DPlayers[id].Position != j)
					{
						Debug.LogError(id + TeamManager.PlayerName(id) + " position error ->" + j);
					}
				}
				else
				{
					Debug.LogError(TeamManager.CountryName(i) + " player id error");
				}
			}
			//再放到介面
			UICountryTeam[i].Item.transform.parent = UITeamOffset.transform;
			// Cards start stacked 200 units apart by index; initGetTeamPlayers moves them into
			// sorted order later.
			UICountryTeam[i].Item.transform.localPosition = new Vector3(0f, 200 * i, 0f);
			UICountryTeam[i].Item.transform.localScale = Vector3.one;
		}
	}

	//初始取得球隊球員
	private IEnumerator initGetTeamPlayers()
	{
		//等待設定收集球員完成
		yield return new WaitForEndOfFrame();

		// For each team player, finds the country card through CountryNo - 1 and the slot by
		// matching the id against Id0 to Id4. It then sets that slot's Get label to the obtained
		// text. This method never clears those labels, so a mark set once stays set. The star loop
		// only deactivates stars.
		int index = 0;
		int countryindex = 0;
		int id = 0;
		for (int i = 0; i < TeamManager.Team.Players.Length; i++)
		{
			id = TeamManager.Team.Players[i].ID;
			if (TeamManager.DPlayers.ContainsKey(id))
			{
				index = TeamManager.DPlayers[id].CountryNo - 1;
				if (index < UICountryTeam.Length)
				{
					if (id == TeamManager.Countrys[index].Id0)
					{
						countryindex = 0;
					}
					else if (id == TeamManager.Countrys[index].Id1)
					{
						countryindex = 1;
					}
					else if (id == TeamManager.Countrys[index].Id2)
					{
						countryindex = 2;
					}
					else if (id == TeamManager.Countrys[index].Id3)
					{
						countryindex = 3;
					}
					else if (id == TeamManager.Countrys[index].Id4)
					{
						countryindex = 4;
					}
					else
					{
						// -1 means the id is none of that country's five slots, so nothing is
						// marked.
						countryindex = -1;
					}

					if (countryindex >= 0)
					{
						UICountryTeam[index].PlayerGet[countryindex].text = TextConst.S(51);//已取得球員
						for (int j = GameConst.Max_PlayerStar; j > 0; j--)
						{
							if (j > TeamManager.DPlayers[id].Star)
							{
								UICountryTeam[index].PlayerStar[countryindex, j].SetActive(false);
							}
						}
					}
				}
			}
		}

		fullCountries.Clear();
		partialCountries.Clear();
		emptyCountries.Clear();
		// Every Fight button is hidden first. Only fully collected foreign countries get theirs
		// back, so the own country never shows one. The own country is also left out of all three
		// lists, and collection is counted by non-empty Get labels.
		for (int i = 0; i < UICountryTeam.Length; i++)
		{
			UICountryTeam[i].Button.SetActive(false);
			if (i != TeamManager.Team.Country)
			{
				UICountryTeam[i].CountryFight.text = string.Empty;
				int collectedCount = 0;
				for (int j = 0; j < 5; j++)
				{
					if (UICountryTeam[i].PlayerGet[j].text != string.Empty)
					{
						collectedCount++;
					}
				}
				if (collectedCount > 0)
				{
					//顯示全5 [完先取得五人抽卡的27國家]
					if (collectedCount >= 5)
					{
						fullCountries.Add(i);
						UICountryTeam[i].Button.SetActive(true);
						UICountryTeam[i].Background.color = new Color32(0, 128, 255, 255);
					}
					else
					{
						partialCountries.Add(i);
					}
				}
				else
				{
					emptyCountries.Add(i);//顯示??? [未取得任一人的11國]
				}
			}
		}

		// Layout goes top-down from y = 0, where the own card sits. Full countries follow at
		// -200, -400 and so on, then partial ones, then empty ones.
		index = 0;//[目前選擇球隊是第1個順位]
		countryindex = TeamManager.Team.Country;
		if (countryindex >= 0 && countryindex < UICountryTeam.Length)
		{
			UICountryTeam[countryindex].Item.transform.localPosition = new Vector3(0f, 200 * index, 0f);
			UICountryTeam[countryindex].Background.color = new Color32(0, 128, 255, 255);
			// The own card shows text 52, the same text as the Fight button label, in its country
			// line.
			UICountryTeam[countryindex].CountryFight.text = TextConst.S(52);
		}
		// index is decremented before each placement. With two full and three partial countries,
		// the partial cards land at -600, -800 and -1000, and the empty ones start at -1200.
		for (int i = 0; i < fullCountries.Count; i++)
		{
			index--;
			UICountryTeam[fullCountries[i]].Item.transform.localPosition = new Vector3(0f, 200 * index, 0f);
		}
		for (int i = 0; i < partialCountries.Count; i++)
		{
			index--;
			UICountryTeam[partialCountries[i]].Item.transform.localPosition = new Vector3(0f, 200 * index, 0f);
		}
		for (int i = 0; i < emptyCountries.Count; i++)
		{
			index--;
			UICountryTeam[emptyCountries[i]].Item.transform.localPosition = new Vector3(0f, 200 * index, 0f);
		}
		// Deactivating and reactivating the view runs its components' OnDisable and OnEnable
		// before the camera is moved to its fixed position.
		ViewTeam.SetActive(false);
		ViewTeam.SetActive(true);
		ViewTeam.transform.localPosition = new Vector3(-257227f, -178186f, 0f);
	}

	private void initTeamItem()
	{
		// Every existing cell is hidden first, so cells beyond the current MaxItemNum stay hidden
		// if the bag is smaller than before.
		for (int i = 0; i < itemObjects.Count; i++)
		{
			itemObjects[i].Item.SetActive(false);
		}

		// The prefab is loaded on every call into the public Item field. When it is missing or
		// Team.Items is null, the grid is left fully hidden.
		Item = (GameObject)Resources.Load("Prefab/UIItems/Item", typeof(GameObject));
		if (Item && TeamManager.Team.Items != null)
		{
			// 背包格數
			for (int j = 0; j < TeamManager.Team.MaxItemNum; j++)
			{
				// Cells are created only when the bag has more slots than before; existing cells
				// are reused and shown again.
				if (j >= itemObjects.Count)
				{
					TItemObject itemObject = new TItemObject();
					itemObject.Item = (GameObject)GameObject.Instantiate(Item, Vector3.zero, Quaternion.identity);
					// The cell is named by its slot index, so the Find(j + "/...") lookups reach
					// its parts and OpenItemInfo can parse the index back.
					itemObject.Item.name = j.ToString();
					itemObject.Background = UnityEngine.GameObject.Find(j + "/Background").GetComponent<UISprite>();
					itemObject.Picture = UnityEngine.GameObject.Find(j + "/UISprite").GetComponent<UISprite>();
					itemObject.Color = UnityEngine.GameObject.Find(j + "/Color").GetComponent<UISprite>();
					itemObject.Count = UnityEngine.GameObject.Find(j + "/Count").GetComponent<UILabel>();

					itemObject.Item.GetComponent<UIDragCamera>().draggableCamera = CameraItem;
					itemObject.Item.transform.parent = UIItemOffset.transform;
					// Five columns 180 apart starting at x -525, with rows rising 180 from y 135.
					// For example, slot 7 is column 2, row 1, giving (-165, 315).
					itemObject.Item.transform.localPosition = new Vector3(-525 + (j % 5) * 180, 135 + (j / 5) * 180, 0f);
					itemObject.Item.transform.localScale = Vector3.one;
					UIBase.SetBtnFun(itemObject.Item.GetComponent<UIButton>(), OpenItemInfo);
					itemObjects.Add(itemObject);
				}
				else
				{
					itemObjects[j].Item.SetActive(true);
				}

				// A slot past the end of Items, or one holding an id missing from DItems, is drawn
				// as an empty gray cell.
				if (j < TeamManager.Team.Items.Length && TeamManager.DItems.ContainsKey(TeamManager.Team.Items[j].ID))
				{
					int id = TeamManager.Team.Items[j].ID;
					TItemData item = TeamManager.DItems[id];
					TextureManager.SetItemPic(itemObjects[j].Picture, id);
					if (itemObjects[j].Count != null)
					{
						// A count is shown only for stackable items, those with MaxStack above 1.
						if (item.MaxStack > 1)
						{
							itemObjects[j].Count.text = TeamManager.Team.Items[j].Num.ToString();
						}
						else
						{
							itemObjects[j].Count.text = string.Empty;
						}
					}
					itemObjects[j].Color.gameObject.SetActive(true);
					itemObjects[j].Color.color = TeamManager.GetItemColor(TeamManager.Team.Items[j].Color);
					itemObjects[j].Background.color = Color.black;
				}
				else
				{
					itemObjects[j].Picture.spriteName = string.Empty;
					itemObjects[j].Count.text = string.Empty;
					itemObjects[j].Color.gameObject.SetActive(false);
					itemObjects[j].Background.color = Color.gray;
				}
			}

		}
	}

	// 回球隊頁面
	public void OnBackToTeamManage()
	{
		// Forces page 0 whatever pageIndex was, unlike TeamManagePage, and redraws the bag.
		UIItemInfo.SetActive(false);

		// 關閉所有頁面
		for (int i = 0; i < teamManagePages.Length; i++)
		{
			teamManagePages[i].SetActive(false);
		}
		teamManagePages[0].SetActive(true);
		pageIndex = 0;
		ButtonBackToTeam.SetActive(false);
		initTeamItem();
	}

	public void TeamManagePage(int index)
	{
		UIItemInfo.SetActive(false);

		// Re-selecting the open page only closes the item panel, so the roster coroutine is not
		// restarted.
		if (pageIndex != index)
		{
			pageIndex = index;

			// 關閉所有頁面
			for (int i = 0; i < 4; i++)
			{
				teamManagePages[i].SetActive(false);
			}
			// 打開按下的頁面
			teamManagePages[pageIndex].SetActive(true);
			ButtonBackToTeam.SetActive(pageIndex != 0);

			switch (pageIndex)
			{
				case 0:// 球隊背包
					break;
				case 1:// 球隊陣形
					StartCoroutine(initGetTeamPlayers());
					break;
				case 2:// 系統設定
					break;
				case 3:// 語言設定
					// The marker x is -360 + LanguageKind * 180, so language 2 sits at 0.
					UILanguageSelected.transform.localPosition = new Vector3(-360 + TeamManager.LanguageKind * 180, 65f, 0f);
					break;
			}
		}
	}

	public void OnTeamManagePage()
	{
		// The button's name must be a page number; int.Parse throws otherwise.
		int index = int.Parse(UIButton.current.name);
		TeamManagePage(index);
	}

	// 請求更換陣形
	private void waitChangeCountry(bool ok, WWW www)
	{
		// The reply body is the new country index. It is applied only when the request succeeded
		// and the body parses to an index inside Countrys; any other reply is ignored. After that
		// the main flag is reset and the roster is re-sorted.
		int country;
		if (ok && !string.IsNullOrEmpty(www.text) && int.TryParse(www.text, out country) && country >= 0 && country < TeamManager.Countrys.Length)
		{
			//國家變更等待網路回應_把國家編號存回資料庫		
			TeamManager.Team.Country = country;

			// 設定國家旗子
			UIMain.Get.ResetFlag();

			StartCoroutine(initGetTeamPlayers());
		}
	}

	//更換陣形
	public void OnChangeCountry()
	{
		// The button name is the country index set in initCountryTeam. Team.Country changes only
		// in waitChangeCountry after the server replies, not here.
		int country = int.Parse(UIButton.current.name);
		if (country != TeamManager.Team.Country)
		{
			//旗子更換等待
			WWWForm param = new WWWForm();
			param.AddField("Country", country);
			UIController.Get.SendHttp("http://wos.talvivan.com.tw/changecountry", new TBooleanWWWObj(waitChangeCountry), param, true, false);
		}
	}

	// 選擇語言
	public void OnSelectLanguage()
	{
		// The language changes only locally and no request is sent. The hint joins text 263 with
		// the chosen language's name.
		int lang = int.Parse(UIButton.current.name);
		if (lang != TeamManager.LanguageKind)
		{
			TeamManager.LanguageKind = lang;
			UILanguageSelected.transform.localPosition = new Vector3(-360 + lang * 180, 65f, 0f);
			UIHint.Get.ShowHint(TextConst.S(263) + TextConst.S(265 + TeamManager.LanguageKind), Color.blue);
		}
	}

	//物品介面開關
	public void OpenItemInfoUI(int index)
	{
		// Opens the panel only for a slot that holds an item known to DItems. The Use button is
		// labelled "use" for player-target items and "upgrade" for kinds 1 to 5 below
		// Max_ItemColor; otherwise it stays hidden.
		if (index < TeamManager.Team.Items.Length && TeamManager.DItems.ContainsKey(TeamManager.Team.Items[index].ID))
		{
			int id = TeamManager.Team.Items[index].ID;
			itemIndex = index;
			itemUseTarget = -1;
			// 打開道具資訊
			UIItemInfo.SetActive(true);
			LabelItemName.text = TeamManager.ItemName(id);
			TextureManager.SetItemPic(SpriteItemPicture, id);
			LabelItemExplain.text = TeamManager.GetItemEffectExplain(id);
			// Text 54 is used as a format string that receives the stack count.
			LabelItemCount.text = string.Format(TextConst.S(54), TeamManager.Team.Items[index].Num);
			// 顏色
			SpriteItemColor.color = TeamManager.GetItemColor(TeamManager.Team.Items[index].Color);
			// 道具使用按鈕
			ButtonUseItem.SetActive(false);
			if (TeamManager.DItems[id].UseTarget == 1) //球員
			{
				ButtonUseItem.SetActive(true);
				labelUseItem.text = TextConst.S(239);// 使用
			}
			else if (TeamManager.DItems[id].Kind >= 1 && TeamManager.DItems[id].Kind <= 5 && TeamManager.Team.Items[index].Color < GameConst.Max_ItemColor) //照寶書 未達最高品質
			{
				ButtonUseItem.SetActive(true);
				labelUseItem.text = TextConst.S(284);// 升級
			}
		}
	}

	// 使用道具
	public void OnUseItem()
	{
		// Player-target items with effect 5, 6 or 8 send a use request; effect 1 does nothing.
		// Upgrade-target items of kinds 1 to 5 below the top colour post an upgrade request. Only
		// items that are neither player-target nor upgrade-target show the cannot-use message.
		if (itemIndex >= 0 && itemIndex < TeamManager.Team.Items.Length && TeamManager.DItems.ContainsKey(TeamManager.Team.Items[itemIndex].ID))
		{
			TItemData item = TeamManager.DItems[TeamManager.Team.Items[itemIndex].ID];

			// 對象是球員的道具
			if (item.UseTarget == 1)
			{
				switch (item.Effect)
				{
					case 1: //照寶書升級
						break;
					case 5://開啟[元素]的寳箱
					case 6://開啟[武器]的寳箱
					case 8://開啟[防具]的寳箱
						// The request is sent first and the count is lowered locally right away,
						// before any reply. A last single item stays at 1 and keeps its "X" label
						// as it was.
						sendUseItem(new TBooleanWWWObj(waitOpenGem));
						// 每次打開1個
						if (TeamManager.Team.Items[itemIndex].Num > 1)
						{
							TeamManager.Team.Items[itemIndex].Num--;
							// 道具數量
							LabelItemCount.text = "X" + TeamManager.Team.Items[itemIndex].Num;
						}
						break;
				}
			}
			// 升級道具
			else if (item.UseTarget == 2)
			{
				if (item.Kind >= 1 && item.Kind <= 5 && TeamManager.Team.Items[itemIndex].Color < GameConst.Max_ItemColor)//照寶書
				{
					WWWForm param = new WWWForm();
					param.AddField("ItemIndex", itemIndex);
					UIController.Get.SendHttp("http://wos.talvivan.com.tw/itemcolorupgrade", new TBooleanWWWObj(waitItemColorUpgrade), param, true, false);
				}
			}
			else
			{
				// 道具不能使用
				UIMessage.Get.ShowMessage(null, TextConst.S(63));
			}
		}
	}

	// 販賣道具
	public void OnSell()
	{

	}

	// 寶物升級
	private void waitItemColorUpgrade(bool ok, WWW www)
	{
		// Applies the reply's deletion before its addition. Del 0 removes the slot, and any other
		// Del becomes that slot's new count. An AddIndex inside the array replaces the slot, one
		// past the end appends, and a negative one adds nothing. The panel is then closed and the
		// bag redrawn.
		if (ok)
		{
			TOpenGemResult result = (TOpenGemResult)JsonConvert.DeserializeObject(www.text, typeof(TOpenGemResult));

			// 刪除寳物
			if (result.DelIndex >= 0 && result.DelIndex < TeamManager.Team.Items.Length)
			{
				if (result.Del == 0)
				{
					TeamManager.Team.DelItem(result.DelIndex);
				}
				else
				{
					TeamManager.Team.Items[result.DelIndex].Num = result.Del;
				}
			}

			// 新增寳物
			if (result.AddIndex >= 0)
			{
				if (result.AddIndex < TeamManager.Team.Items.Length)
				{
					TeamManager.Team.Items[result.AddIndex] = result.Item;
				}
				else
				{
					TeamManager.Team.AddItem(result.Item);
				}
			}

			UIItemInfo.SetActive(false);
			initTeamItem();
		}
	}

	// 開寳箱
	private void waitOpenGem(bool ok, WWW www)
	{
		// A non-empty Items list from the server replaces the whole bag. Otherwise the same delete
		// and add deltas as the upgrade reply apply. A PlayerIndex inside the roster replaces that
		// player silently. An index beyond the roster appends the player and announces it if the
		// id is known.
		if (ok)
		{
			TOpenGemResult result = (TOpenGemResult)JsonConvert.DeserializeObject(www.text, typeof(TOpenGemResult));

			// 由伺服器回傳道具列表
			if (result.Items != null && result.Items.Length > 0)
			{
				TeamManager.Team.Items = result.Items;
			}
			else
			{
				// 刪除寳物
				if (result.DelIndex >= 0 && result.DelIndex < TeamManager.Team.Items.Length)
				{
					if (result.Del == 0)
					{
						TeamManager.Team.DelItem(result.DelIndex);
					}
					else
					{
						TeamManager.Team.Items[result.DelIndex].Num = result.Del;
					}
				}

				// 新增寳物
				if (result.AddIndex >= 0)
				{
					if (result.AddIndex < TeamManager.Team.Items.Length)
					{
						TeamManager.Team.Items[result.AddIndex] = result.Item;
					}
					else
					{
						TeamManager.Team.AddItem(result.Item);
					}
				}
			}

			// 顯示開箱結果
			if (TeamManager.DItems.ContainsKey(result.ID))
			{
				UIHint.Get.ShowHint(string.Format(TextConst.S(72), TeamManager.ItemName(result.ID)), Color.blue);
			}
			if (result.PlayerIndex >= 0)
			{
				if (result.PlayerIndex < TeamManager.Team.Players.Length)
				{
					TeamManager.Team.Players[result.PlayerIndex] = result.Player;
				}
				else
				{
					TeamManager.Team.AddPlayer(result.Player);
					// 增加球員
					if (TeamManager.DPlayers.ContainsKey(result.Player.ID))
					{
						UIHint.Get.ShowHint(string.Format(TextConst.S(82), TeamManager.PlayerName(result.Player.ID)), Color.blue);
					}
				}
			}

			UIItemInfo.SetActive(false);
			initTeamItem();
		}
	}

	// 道具給球員
	private void waitUseItemToPlayer(bool ok, WWW www)
	{
		if (ok)
		{
			// Replaces the player only when PlayerIndex is in range, but always replaces the whole
			// item array with the reply's list.
			TUseItemResult result = (TUseItemResult)JsonConvert.DeserializeObject(www.text, typeof(TUseItemResult));
			if (result.PlayerIndex >= 0 && result.PlayerIndex < TeamManager.Team.Players.Length)
			{
				TeamManager.Team.Players[result.PlayerIndex] = result.Player;
				// 如果是照寶書 轉換最佳技能
				if (TeamManager.DSkills.ContainsKey(result.Player.SkillA))
				{
					string name = TeamManager.DSkills[result.Player.SkillA].Name;
					UIHint.Get.ShowHint(string.Format(TextConst.S(69), TeamManager.PlayerName(result.Player.ID), name), Color.blue);
				}
			}
			TeamManager.Team.Items = result.Items;
		}
	}

	/// <summary>
	/// Posts the current itemIndex and itemUseTarget. itemUseTarget is -1 unless OnUseItemToPlayer
	/// set it first. The waiting flag is passed through to SendHttp.
	/// </summary>
	private void sendUseItem(TBooleanWWWObj waitHttp, bool waiting=false)
	{
		// 寳物使用表單
		WWWForm param = new WWWForm();
		param.AddField("ItemIndex", itemIndex);
		param.AddField("PlayerIndex", itemUseTarget);
		UIController.Get.SendHttp("http://wos.talvivan.com.tw/useitem", waitHttp, param, waiting, false);
	}

	//使用道具給球員
	public void OnUseItemToPlayer(int index)
	{
		// Sets the target, then reuses OnUseItem's checks and dispatch for the selected slot.
		itemUseTarget = index;
		OnUseItem();
	}

	// 打開道具資訊
	public void OpenItemInfo()
	{
		// The cell name is its slot index, set in initTeamItem.
		int index = int.Parse(UIButton.current.name);
		OpenItemInfoUI(index);
	}
}
