/*
 * Shows one team player's detail screen (attributes, level, stars, book progress, portrait and
 * five equipment slots) and sends color and star upgrade requests to the server. Get lazily loads
 * a single shared instance, and UIShow either shows it or, when hiding, closes the main screen's
 * player info and removes this UI. The button handlers index TeamManager.Team.Players with
 * playerIndex, so SelectPlayer must first accept an index. Each server reply is parsed as
 * TOpenGemResult, applied to the local team data, and then redrawn through SelectPlayer.
 */
using UnityEngine;
using Newtonsoft.Json;

public class UIPlayer : UIBase
{
	private const string UIName = "UIPlayer";
	private UILabel LabelPlayerAttribute;

	private UILabel LabelStageRecord;
	private UILabel LabelPVPRecord;
	private UILabel LabelCupRecord;

	private UILabel labelBooks;
	
	private UISprite[] SpritePlayerEquipments;
	
	/// <summary>
	/// Stays -1 until SelectPlayer accepts an index; OnEquipment and both upgrade handlers use it
	/// directly as an array index.
	/// </summary>
	private int playerIndex=-1;
	
	private GameObject[] UIStars=new GameObject[5];
	private GameObject[] UIPlayerItems=new GameObject[5];
	private UISprite[] spritePlayerItems=new UISprite[5];
	private UILabel[] labelItemNames=new UILabel[5];
	
	public GameObject PlayerInfoFace;
    public GameObject PlayerInfoHair;
    public GameObject PlayerInfoJersey;
	private UILabel[] labelPlayerInfoAttr=new UILabel[6];
	private UILabel labelPlayerInfoLv;
	private UISprite spriteColor;
	
	private static UIPlayer instance = null;
	
	/// <summary>
	/// The instance is loaded by name only when the field is unset or Unity reports the object as
	/// destroyed. Later calls reuse the same instance.
	/// </summary>
	public static UIPlayer Get
	{
		get
		{
			if(instance)
			{
				
			}
			else
			{
				instance = LoadUI(UIName) as UIPlayer;
			}
			
			return instance;
		}
	}
	
	public static bool Visible
	{
		get
		{
			if(instance)
			{
				return instance.gameObject.activeInHierarchy;
			}
			
			return false;
		}
	}
	
	/// <summary>
	/// Hiding when no instance exists does nothing. Hiding an existing instance removes the whole
	/// UI, so the next Get loads it again.
	/// </summary>
	public static void UIShow(bool isShow)
	{
		if(instance)
		{
			if(isShow)
			{
				instance.Show(isShow);
			}
			else
			{
				UIMain.Get.ClosePlayerInfo();
				RemoveUI(UIName);
			}
		}
		else
		{
			if(isShow)
			{
				Get.Show(isShow);
			}
		}
	}
	
	/// <summary>
	/// Every widget is found by its full hierarchy path, so renaming or moving a child in the
	/// prefab breaks the lookup. Stars, attributes and item slots rely on children named 0, 1, 2
	/// and so on.
	/// </summary>
	protected override void InitCom()
	{
		SetBtnFun("UIPlayer/Window/Exit/Button", UIMain.Get.OnBackToMain);
		SetBtnFun("UIPlayer/Window/Item/Upgrade", OnUpgradeColor);
		SetBtnFun("UIPlayer/Window/PlayerData/Books/Upgrade", OnUpgradeStar);
		
		spriteColor=GameObject.Find("UIPlayer/Window/PlayerData/PlayerPicture/Color").GetComponent<UISprite>();
		PlayerInfoFace= GameObject.Find("UIPlayer/Window/PlayerData/PlayerPicture/SpriteFace");
		PlayerInfoHair= GameObject.Find("UIPlayer/Window/PlayerData/PlayerPicture/SpriteHair");
		PlayerInfoJersey=  GameObject.Find("UIPlayer/Window/PlayerData/PlayerPicture/SpriteJersey");
		for(int i=0;i<UIStars.Length;i++)
		{
			UIStars[i]=GameObject.Find("UIPlayer/Window/PlayerData/Star/"+i.ToString());
		}
		labelPlayerInfoLv=GameObject.Find("UIPlayer/Window/PlayerData/Lv").GetComponent<UILabel>();
		
		labelBooks=GameObject.Find("UIPlayer/Window/PlayerData/Books/LabelBook").GetComponent<UILabel>();
		
		for(int i=0;i<labelPlayerInfoAttr.Length;i++)
		{
			
			labelPlayerInfoAttr[i]=GameObject.Find("UIPlayer/Window/PlayerData/Attr/"+i.ToString()).GetComponent<UILabel>();
		}
		for(int i=0;i<UIPlayerItems.Length;i++)
		{
			// All five slot buttons share OnEquipment, which tells them apart by the first
			// character of the clicked button's name.
			SetBtnFun("UIPlayer/Window/Item/"+i.ToString(), OnEquipment);
			UIPlayerItems[i]=GameObject.Find(string.Format("UIPlayer/Window/Item/{0}/Add", i));
			spritePlayerItems[i]=GameObject.Find(string.Format("UIPlayer/Window/Item/{0}/ItemPic", i)).GetComponent<UISprite>();
			labelItemNames[i]=GameObject.Find(string.Format("UIPlayer/Window/Item/{0}/Label", i)).GetComponent<UILabel>();
		}
	}
	
	protected override void InitText()
	{
		SetLabel("UIPlayer/Window/Item/Upgrade/Label",TextConst.S(3));
		SetLabel("UIPlayer/Window/PlayerData/Books/Upgrade/Label",TextConst.S(285));
	}

	public void SelectPlayer(int index)
	{
		// The index is only checked against Players.Length. A larger index leaves the screen and
		// playerIndex unchanged.
		if(TeamManager.Team.Players!=null&&index<TeamManager.Team.Players.Length)
		{
			playerIndex=index;
			TPlayerAttribute tPlayer=TeamManager.Team.Players[index];
			TGreatPlayer gretPlayer=TeamManager.DPlayers[tPlayer.ID];
			// The displayed attributes come from tPlayer after GetAttribute fills it through ref,
			// not from the raw entry in the team array.
			TeamManager.GetAttribute(ref tPlayer);
			
			
			labelPlayerInfoAttr[0].text=string.Format(TextConst.S(16),tPlayer.Attr.Shoot);
			labelPlayerInfoAttr[1].text=string.Format(TextConst.S(17),tPlayer.Attr.Speed);
			labelPlayerInfoAttr[2].text=string.Format(TextConst.S(18),tPlayer.Attr.Steal);
			labelPlayerInfoAttr[3].text=string.Format(TextConst.S(19),tPlayer.Attr.Power);
			labelPlayerInfoAttr[4].text=string.Format(TextConst.S(20),tPlayer.Attr.Reaction);
			labelPlayerInfoAttr[5].text=string.Format(TextConst.S(21),tPlayer.Attr.Control);
			labelPlayerInfoLv.text=tPlayer.Lv.ToString();

            // Shows books owned over books needed for the next star, for example "3/10".
            labelBooks.text = string.Format("{0}/{1}", tPlayer.Books, GameConst.GetUpgradeStarCount(tPlayer.Star,tPlayer.Lv));
			
			spriteColor.color=TeamManager.GetPlayerColor(tPlayer.Color);
			TeamManager.SetFacePicture(PlayerInfoFace, PlayerInfoHair, PlayerInfoJersey, TeamManager.Team.Country + 1, tPlayer.ID);
			
			
			// Star i is active when Star >= i. So Star 0 lights one star, and Star 2 lights stars
			// 0 to 2, which is three.
			for(int i=0;i<UIStars.Length;i++)
			{
				if(tPlayer.Star>=i)
				{
					UIStars[i].SetActive(true);
				}
				else
				{
					UIStars[i].SetActive(false);
				}
			}
			
			int itemColor=TeamManager.GetPlayerItemColor(tPlayer.Color);
			if(tPlayer.Equipments!=null)
			{
				// Each slot is cleared first. An item id found in DItems shows its picture.
				// Otherwise the slot shows its name (text 240 + slot), and it shows the Add marker
				// when hasEquipment finds a match for the 1-based slot, level and item color.
				for(int i=0;i<5;i++)
				{
					labelItemNames[i].text=string.Empty;
					spritePlayerItems[i].spriteName=string.Empty;
					UIPlayerItems[i].SetActive(false);
					if(i<tPlayer.Equipments.Length)
					{
						if(TeamManager.DItems.ContainsKey(tPlayer.Equipments[i]))
						{
							TextureManager.SetItemPic(spritePlayerItems[i],tPlayer.Equipments[i]);
						}
						else
						{
							labelItemNames[i].text=TextConst.S(240+i);
							if(TeamManager.hasEquipment(i+1, tPlayer.Lv, itemColor)>=0)
							{
								UIPlayerItems[i].SetActive(true);
							}
						}
					}
				}
			}
			else
			{
				// With no equipment array, all five slots are drawn as empty, each with its own
				// Add check.
				for(int i=0;i<5;i++)
				{
					TextureManager.SetItemPic(spritePlayerItems[i],-1);
					labelItemNames[i].text=TextConst.S(240+i);
					
					if(TeamManager.hasEquipment(i+1, tPlayer.Lv, itemColor)>=0)
					{
						UIPlayerItems[i].SetActive(true);
					}
					else
					{
						UIPlayerItems[i].SetActive(false);
					}
				}
			}
		}
		
	}
	public void OnEquipment()
	{
		int itemColor=TeamManager.GetPlayerItemColor(TeamManager.Team.Players[playerIndex].Color);
			// For example, a button named "3..." gives slot 3, which is passed on as 4 because
			// InitEquipment takes a 1-based slot.
			int equIndex=int.Parse(UIButton.current.name.Substring(0,1));
			UIEquipment.Get.InitEquipment(equIndex+1, playerIndex);
	}
	
	/// <summary>
	/// On success, the color rises by one and every equipment slot is reset to 0, because the
	/// upgrade uses up the equipped items. The screen is then redrawn.
	/// </summary>
	void waitPlayerColorUpgrade(bool ok, WWW www)
	{
		if(ok)
		{
			TOpenGemResult result = (TOpenGemResult)JsonConvert.DeserializeObject(www.text, typeof(TOpenGemResult));

            if (result.PlayerIndex >= 0 && result.PlayerIndex < TeamManager.Team.Players.Length)
			{
                TeamManager.Team.Players[result.PlayerIndex].Color++;
				
				for(int i=0; i<TeamManager.Team.Players[result.PlayerIndex].Equipments.Length; i++)
				{
                    TeamManager.Team.Players[result.PlayerIndex].Equipments[i] = 0;
				}
				
				SelectPlayer(result.PlayerIndex);
			}
		}
	}
	
	void waitPlayerStarUpgrade(bool ok, WWW www)
	{
		if(ok)
		{
			TOpenGemResult result = (TOpenGemResult)JsonConvert.DeserializeObject(www.text, typeof(TOpenGemResult));

            if (result.PlayerIndex >= 0 && result.PlayerIndex < TeamManager.Team.Players.Length)
			{
				// The cost is computed from the star value before the increment, so the books
				// spent match the price shown before upgrading.
				int needBook=GameConst.GetUpgradeStarCount(TeamManager.Team.Players[result.PlayerIndex].Star, TeamManager.Team.Players[result.PlayerIndex].Lv);
                TeamManager.Team.Players[result.PlayerIndex].Star++;
                TeamManager.Team.Players[result.PlayerIndex].Books -= needBook;
				
				SelectPlayer(result.PlayerIndex);
			}
		}
	}
	
	/// <summary>
	/// A request is sent only when the color is below the maximum and every slot holds a nonzero
	/// item id. A null equipment array counts as not enough equipment.
	/// </summary>
	public void OnUpgradeColor()
	{
		if(TeamManager.Team.Players[playerIndex].Color<GameConst.Max_PlayerColor)
		{
			bool equipEnough=true;
            if (TeamManager.Team.Players[playerIndex].Equipments != null)
            {
                for (int i = 0; i < TeamManager.Team.Players[playerIndex].Equipments.Length; i++)
                {
                    if (TeamManager.Team.Players[playerIndex].Equipments[i] == 0)
                    {
                        equipEnough = false;
                        break;
                    }
                }
            }
            else
            {
                equipEnough = false;
            }
			
			if(equipEnough)
			{
				WWWForm wwwForm=new WWWForm();
				wwwForm.AddField("PlayerIndex", playerIndex);
				UIController.Get.SendHttp("http://game-server.example/playercolorupgrade", waitPlayerColorUpgrade, wwwForm, true, false);
			}
			else
			{
				UIHint.Get.ShowHint(TextConst.S(282), Color.red);
			}
		}
		else
		{
			UIHint.Get.ShowHint(TextConst.S(283), Color.red);
		}
	}
	
	/// <summary>
	/// The book count is checked on the client before sending. The reply handler then deducts the
	/// same GetUpgradeStarCount amount.
	/// </summary>
	public void OnUpgradeStar()
	{
		if(TeamManager.Team.Players[playerIndex].Star<GameConst.Max_PlayerStar)
		{
			int needBook=GameConst.GetUpgradeStarCount(TeamManager.Team.Players[playerIndex].Star, TeamManager.Team.Players[playerIndex].Lv);
			
			if(TeamManager.Team.Players[playerIndex].Books>=needBook)
			{
				WWWForm wwwForm=new WWWForm();
				wwwForm.AddField("PlayerIndex", playerIndex);
				UIController.Get.SendHttp("http://game-server.example/playerstarupgrade", waitPlayerStarUpgrade, wwwForm, true, false);
			}
			else
			{
				UIHint.Get.ShowHint(TextConst.S(287), Color.red);
			}
		}
		else
		{
			UIHint.Get.ShowHint(TextConst.S(286), Color.red);
		}
	}
	
	public void OnFindPlayerStar()
	{
		
	}
}
