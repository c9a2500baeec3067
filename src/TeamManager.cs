/*
 * Holds the team state and the static game tables for players, countries, items, skills, stages
 * and training costs, and turns them into player stats, localized texts, UI colors and 3D player
 * looks. DownloadGameData loads each JSON file named in DownloadFiles from Resources. onDataReady
 * then routes each file by name to a parser that fills the matching array or ID-keyed dictionary.
 * The lookups further down read those tables together with Team, so the loading step has to finish
 * before they are called. Localized getters pick a field by LanguageKind, and the SetTeam setters
 * write Team and then refresh the main UI when it is visible.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;
using System.Threading;

public static class TeamManager
{
	public const int Max_Lv = 56;
	public const int Max_StageLv = 3;
	public const int Max_Star = 5;
	public const int Basic_Power = 6;
	private const string PN_Flag= "ui_flag_0";
	
	public static int LanguageKind = 0;
	public static TTeam Team;
	public static TCountry[] Countrys;
	/// <summary>
	/// Fixed at five slots at startup, unlike the table arrays, which stay null until their file is
	/// parsed.
	/// </summary>
	public static TGameRecord[] Records = new TGameRecord[5];
	public static TScheduleData[] ScheduleData;
	public static TBaseAttribute[] UpgradeData;
	public static TBaseAttribute[] BaseAttributeData;
	public static TGreatPlayer[] GreatPlayers;
	/// <summary>
	/// Keyed by great-player ID and filled by parseGreatPlayer; the GreatPlayers array keeps every
	/// parsed entry, while this map keeps only the first entry per ID.
	/// </summary>
	public static Dictionary<int,TGreatPlayer> DPlayers = new Dictionary<int,TGreatPlayer>(128);
	public static TTrainTime[] TrainTime;
	public static TExp[] Exps;
	public static int[] LogosAdd = new int[7];
	public static TStageLv[] StageLvs;
	public static Dictionary<int,TItemData> DItems = new Dictionary<int,TItemData>(128);
	public static Dictionary<int,TSkill> DSkills = new Dictionary<int,TSkill>(128);
	public static Dictionary<int,TTutorial> DTutorial = new Dictionary<int,TTutorial>(128);
	/// <summary>
	/// Cache of textures loaded by SetPlayerLook, keyed by the full Resources path, so each path is
	/// loaded from disk at most once per session.
	/// </summary>
	public static Dictionary<string,Texture> PlayerTexutres = new Dictionary<string, Texture>(128);
	public static TStore[] Stores;
	/// <summary>
	/// Counts files handed to onDataReady during the current DownloadGameData run; it is reset to
	/// zero at the start of each run.
	/// </summary>
	public static int DownloadedFileNumber = 0;
	/// <summary>
	/// onDataReady dispatches by position in this array, so reordering entries changes which parser
	/// handles which file; each name is also the Resources file name under GameData.
	/// </summary>
	public static string[] DownloadFiles = new string[]{"greatplayers", "countrys", "exps","upgrade", "items","skills", "baseattribute", "stores", "stagelv", "traintime", "tutorial"};
	
	/// <summary>
	/// Linear search of the team's unlocked achievement IDs; returns false when the array is empty.
	/// </summary>
	public static bool CheckAchievement(int Index)
	{
		if (Team.Achievements.Length>0)
		{
			for (int i=0;i<Team.Achievements.Length;i++)
			{
				if (Team.Achievements[i]==Index) return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Converts a money amount to a diamond price using TrainTime tiers, each worth its Money times
	/// ten. It reads TrainTime[9], so the table needs at least ten entries.
	/// </summary>
	public static int ComputeMoneyDiamond(int money)
	{
		int result=0;
		// Below the tier-2 amount the whole sum is charged one diamond per tier-0 unit, rounded
		// up: with TrainTime[0].Money 10 and TrainTime[2].Money 50, money 350 costs ceil(350/100)
		// = 4.
		if (money<TrainTime[2].Money*10)
		{
			result+=Mathf.CeilToInt(money / (TrainTime[0].Money*10f));
		}
		else
		{
			// Whole multiples of the top tier are charged at that tier's DiamondCost first.
			int add=Mathf.FloorToInt(money / (TrainTime[9].Money*10f));
			if (add > 0)
				result += TrainTime[9].DiamondCost * add;
			// From the tier below the top down to tier 2, counts how many tier-i units fit in what
			// is left under the next tier's unit. Example: with units 1000 at tier 3 and 5000 at
			// tier 4, money 1200 gives 1200 % 5000 / 1000 = 1 tier-3 unit. Tiers with Money 0 are
			// skipped.
			for (int i=TrainTime.Length-2;i>1;i--)
			{
				if (TrainTime[i].Money>0)
				{
					// Integer division here drops partial units; only the final step rounds up.
					add=(money%(TrainTime[i+1].Money*10)) / (TrainTime[i].Money*10);
					if (add>0)
						result += TrainTime[i].DiamondCost*add;
				}
			}
			// Whatever is left under the tier-2 unit costs one diamond per tier-0 unit, rounded
			// up: continuing the example, 1200 % 500 = 200 gives 2 more diamonds.
			result += Mathf.CeilToInt((money%(TrainTime[2].Money*10)) / (TrainTime[0].Money*10f));
		}
		return result;
	}
	/// <summary>
	/// Returns the Value of the first equipped item whose Kind matches, or -1 for an out-of-range
	/// player index or no match. Equipment IDs missing from DItems are skipped.
	/// </summary>
	public static int GetPlayerDress(int PlayerIndex, int kind)
	{
		if (PlayerIndex>=0 && PlayerIndex<Team.Players.Length)
		{
			for (int i=0;i<Team.Players[PlayerIndex].Equipments.Length;i++)
			{
				int ID=Team.Players[PlayerIndex].Equipments[i];
				if (DItems.ContainsKey(ID))
				{
					if (DItems[ID].Kind==kind)
					{
						return DItems[ID].Value;
					}
				}
			}
		}
		return -1;
	}

	public static bool IsBeginner()
	{
		return false;
	}
	/// <summary>
	/// Sets the three sprite names from the great player's Face and Hair numbers and the country
	/// number; it does nothing when the ID is unknown.
	/// </summary>
	public static void SetFacePicture(GameObject facePic, GameObject hairPic, GameObject jerseyPic, int country, int id)
	{
		if (DPlayers.ContainsKey(id))
		{
			facePic.GetComponent<UISprite>().spriteName = "face_" + DPlayers[id].Face.ToString();
			hairPic.GetComponent<UISprite>().spriteName = "head_" + DPlayers[id].Hair.ToString();
			jerseyPic.GetComponent<UISprite>().spriteName = "cloth_" + country.ToString();
		}
	}
	/// <summary>
	/// Dresses a player model. It scales the model by position, swaps the body, shoe, cloth, face
	/// and hair textures, and shows the jersey number. Each texture swap looks in PlayerTexutres
	/// first and falls back to Resources.Load, caching a texture only when the load succeeds.
	/// Invalid country, unknown ID or a missing object leave the model untouched.
	/// </summary>
	public static void SetPlayerLook(int country, int id, GameObject player)
	{
		if (country>=0 && country<Countrys.Length && DPlayers.ContainsKey(id)&& player)
		{
			TGreatPlayer player_data=DPlayers[id];
			
			// Positions 0–1 get scale 2, positions 2–3 get 2.25, and any other position gets 2.5.
			if (player_data.Position < 2)
			{
				player.transform.localScale=new Vector3(2f, 2f, 2f);
			}
			else if (player_data.Position < 4)
			{
				player.transform.localScale=new Vector3(2.25f, 2.25f, 2.25f);
			}
			else
			{
				player.transform.localScale=new Vector3(2.5f, 2.5f, 2.5f);
			}
			
			string text_name;
			// A value of 0 is treated as model 1, so the texture path never ends in _0.
			if (player_data.Body==0)
				player_data.Body=1;
			text_name = "Textures/Players/Body/body_" + player_data.Body.ToString();
			Transform mesh = player.transform.Find("body");
			// A texture is only swapped when the child exists, has a material, and its current
			// texture name differs from the path string.
			if (mesh && mesh.gameObject.GetComponent<Renderer>().material && mesh.gameObject.GetComponent<Renderer>().material.mainTexture.name!=text_name)
			{
				if (PlayerTexutres.ContainsKey(text_name))
				{
					mesh.gameObject.GetComponent<Renderer>().material.mainTexture=PlayerTexutres[text_name];
				}
				else
				{				
					Texture body_text = Resources.Load(text_name) as Texture;
					if (body_text)
					{
						PlayerTexutres.Add(text_name, body_text);
						mesh.gameObject.GetComponent<Renderer>().material.mainTexture = body_text;
					}
				}
			}
			if (player_data.Shoe == 0)
				player_data.Shoe = 1;
			text_name = "Textures/Players/Foot/foot_" + player_data.Shoe.ToString();
			mesh = player.transform.Find("shoe");
			if (mesh && mesh.gameObject.GetComponent<Renderer>().material && mesh.gameObject.GetComponent<Renderer>().material.mainTexture.name!=text_name)
			{
				if (PlayerTexutres.ContainsKey(text_name))
				{
					mesh.gameObject.GetComponent<Renderer>().material.mainTexture=PlayerTexutres[text_name];
				}
				else
				{				
					Texture shoe_text = Resources.Load(text_name) as Texture;
					if (shoe_text)
					{
						PlayerTexutres.Add(text_name, shoe_text);
						mesh.gameObject.GetComponent<Renderer>().material.mainTexture = shoe_text;
					}
				}
			}
			// The cloth file number is one more than the country index, so country 0 loads
			// cloth_1.
			text_name = "Textures/Players/Cloth/cloth_" + (country + 1).ToString();
			mesh = player.transform.Find("cloth");
			if (mesh && mesh.gameObject.GetComponent<Renderer>().material && mesh.gameObject.GetComponent<Renderer>().material.mainTexture.name!=text_name)
			{
				if (PlayerTexutres.ContainsKey(text_name))
				{
					mesh.gameObject.GetComponent<Renderer>().material.mainTexture=PlayerTexutres[text_name];
				}
				else
				{				
					Texture cloth_text = Resources.Load(text_name) as Texture;
					if (cloth_text)
					{
						PlayerTexutres.Add(text_name, cloth_text);
						mesh.gameObject.GetComponent<Renderer>().material.mainTexture = cloth_text;
					}
				}
			}
			// FaceKind and Face are forced to at least 1, so one of face_1..face_3 is always the
			// target.
			if (player_data.FaceKind == 0)
				player_data.FaceKind = 1;
			if (player_data.Face==0) player_data.Face=1;
			text_name = "Textures/Players/Face/face_" + player_data.Face.ToString();
			// Only the child matching FaceKind is shown and textured; the others found are hidden.
			for (int i=1;i<=3;i++)
			{
				mesh=player.transform.Find("face_"+i.ToString());
				if (i==player_data.FaceKind)
				{
					if (mesh && mesh.gameObject.GetComponent<Renderer>().material)
					{
						mesh.gameObject.SetActive(true);
						if (mesh.gameObject.GetComponent<Renderer>().material.mainTexture.name!=text_name)
						{
							if (PlayerTexutres.ContainsKey(text_name))
							{
								mesh.gameObject.GetComponent<Renderer>().material.mainTexture=PlayerTexutres[text_name];
							}
							else
							{
								Texture text = Resources.Load(text_name) as Texture;
								if (text)
								{
									PlayerTexutres.Add(text_name, text);
									mesh.gameObject.GetComponent<Renderer>().material.mainTexture = text;
								}
							}
						}
					}
				}
				else if (mesh)
				{
					mesh.gameObject.SetActive(false);
				}
			}
			
			text_name = "Textures/Players/Head/head_" + player_data.Hair.ToString();
			// Same pattern for the 12 hair meshes, but HairKind is not defaulted, so a HairKind of
			// 0 or above 12 hides every head mesh found.
			for (int i=1;i<=12;i++)
			{
				mesh=player.transform.Find("head_"+i.ToString());
				if (i==player_data.HairKind)
				{
					if (mesh && mesh.gameObject.GetComponent<Renderer>().material)
					{
						mesh.gameObject.SetActive(true);
						if (mesh.gameObject.GetComponent<Renderer>().material.mainTexture.name!=text_name)
						{
							if (PlayerTexutres.ContainsKey(text_name))
							{
								mesh.gameObject.GetComponent<Renderer>().material.mainTexture=PlayerTexutres[text_name];
							}
							else
							{
								Texture text = Resources.Load(text_name) as Texture;
								if (text)
								{
									PlayerTexutres.Add(text_name, text);
									mesh.gameObject.GetComponent<Renderer>().material.mainTexture = text;
								}								
							}
						}
					}
				}
				else if (mesh)
				{
					mesh.gameObject.SetActive(false);
				}
			}
			
			// Splits the shirt number into digits: No 23 gives tens 2 and ones 3, and No 7 gives
			// tens 0 and ones 7. A number of 100 or more gives tens of 10 or more, which indexes
			// past the ten digit textures.
			int tens=0;
			if (player_data.No>=10)
			{
				tens=player_data.No / 10;
			}
			int ones=player_data.No % 10;
			mesh=player.transform.Find("Object_1");
			if (mesh && mesh.gameObject.GetComponent<Renderer>().material && mesh.gameObject.GetComponent<Renderer>().material.mainTexture.name!=tens.ToString())
			{
				mesh.gameObject.GetComponent<Renderer>().material.mainTexture=TextureManager.NumberTextures[tens];
			}
			mesh=player.transform.Find("Object_2");
			if (mesh && mesh.gameObject.GetComponent<Renderer>().material && mesh.gameObject.GetComponent<Renderer>().material.mainTexture.name!=ones.ToString())
			{
				mesh.gameObject.GetComponent<Renderer>().material.mainTexture=TextureManager.NumberTextures[ones];
			}
		}
	}

	/// <summary>
	/// Only effects 11–17 have text, read from TextConst entries 223–229 and formatted with the
	/// value; any other effect gives an empty string.
	/// </summary>
	public static string GetItemEffectText(int effect, int value)
	{
		if (effect>=11 && effect<=17)
		{
			return string.Format(TextConst.S(212+effect), value);
		}
		else return string.Empty;
	}
	/// <summary>
	/// Adds an item bonus to one attribute for effects 11–16, or to all six for 17; any other
	/// effect changes nothing.
	/// </summary>
	public static void SetItemAttributeToPlayer(int effect, int value, ref TPlayerAttribute player)
	{
		switch (effect)
		{
			case	11:
				player.Attr.Shoot += value;
				break;
			case	12:
				player.Attr.Speed += value;
				break;
			case	13:
				player.Attr.Steal += value;
				break;
			case	14:
				player.Attr.Power += value;
				break;
			case	15:
				player.Attr.Reaction+=value;
				break;
			case	16:
				player.Attr.Control += value;
				break;
			case	17:
				player.Attr.Shoot += value;
				player.Attr.Speed += value;
				player.Attr.Steal += value;
				player.Attr.Power += value;
				player.Attr.Reaction += value;
				player.Attr.Control += value;
				break;
		}
	}
	/// <summary>
	/// Rebuilds a player's attributes in place from the tables. Each attribute is base plus the
	/// great player's own value plus level times the upgrade row. The sum is multiplied by the star
	/// factor, and item bonuses are added afterwards so they are not scaled. Unknown IDs leave the
	/// attributes unchanged; bad table data only logs.
	/// </summary>
	public static void GetAttribute(ref TPlayerAttribute player)
	{
		if (DPlayers .ContainsKey(player.ID))
		{
			TGreatPlayer grt_player=DPlayers[player.ID];
			if (grt_player.Position>=0 && grt_player.Position<5 && grt_player.GrowKind>0 && grt_player.GrowKind<=4)
			{
				int pos=GetPosition(grt_player.Position);
				// The row is position group times 4 plus GrowKind minus 1, giving rows 0–11:
				// Position 3 with GrowKind 2 gives 1*4+1 = 5.
				int baseidx=pos * 4 + grt_player.GrowKind-1;
				if (baseidx>=0 && baseidx<BaseAttributeData.Length)
				{
					if (pos * 4 + grt_player.GrowKind-1 < UpgradeData.Length)
					{
						player.Attr.Shoot = BaseAttributeData[baseidx].Shoot + grt_player.Shoot + player.Lv * UpgradeData[pos * 4 + grt_player.GrowKind-1].Shoot;
						player.Attr.Speed = BaseAttributeData[baseidx].Speed + grt_player.Speed + player.Lv * UpgradeData[pos * 4 + grt_player.GrowKind-1].Speed;
						player.Attr.Steal = BaseAttributeData[baseidx].Steal + grt_player.Steal + player.Lv * UpgradeData[pos * 4 + grt_player.GrowKind-1].Steal;
						player.Attr.Power = BaseAttributeData[baseidx].Power + grt_player.Power + player.Lv * UpgradeData[pos * 4 + grt_player.GrowKind-1].Power;
						player.Attr.Reaction = BaseAttributeData[baseidx].Reaction + grt_player.Reaction + player.Lv * UpgradeData[pos * 4 + grt_player.GrowKind-1].Reaction;
						player.Attr.Control = BaseAttributeData[baseidx].Control + grt_player.Control + player.Lv * UpgradeData[pos * 4 + grt_player.GrowKind-1].Control;
						// Star is clamped to 0..GameConst.Max_PlayerStar, and only a positive star
						// applies a multiplier.
						int star=player.Star;
						if (star<0)
							star=0;
						else if (star>GameConst.Max_PlayerStar)
							star=GameConst.Max_PlayerStar;
						if (star>0)
						{
							float multi=GetStarGrow(star);
							player.Attr.Shoot *= multi;
							player.Attr.Speed *= multi;
							player.Attr.Steal *= multi;
							player.Attr.Power *= multi;
							player.Attr.Reaction *= multi;
							player.Attr.Control *= multi;
						}
						if (player.Equipments!=null)
						{
							for (int i=0;i<player.Equipments.Length;i++)
							{
								if (DItems.ContainsKey(player.Equipments[i]))
								{
									TItemData item_Data = DItems[player.Equipments[i]];
									// Each equipped item can carry two effects, and both are
									// applied.
									SetItemAttributeToPlayer(item_Data.Effect, item_Data.Value, ref player);
									SetItemAttributeToPlayer(item_Data.Effect2, item_Data.Value2, ref player);
								}
							}
						}
					}
					else
					{
						Debug.Log("UpgradeData error " + player.ID.ToString());
					}
				}
				else
				{
					Debug.Log("BaseAttributeData error " + player.ID.ToString());
				}
			}
			else
			{
				Debug.Log("Great Player Data error " + player.ID.ToString());
			}
		}
	}
	
	/// <summary>
	/// Returns the index in Team.Items of the first owned item with the given Kind and a level at
	/// or below lv, or -1. The color argument is not read.
	/// </summary>
	public static int hasEquipment(int kind, int lv, int color)
	{
		if (Team.Items!=null)
		{
			for (int i=0;i<Team.Items.Length;i++)
			{
				if (DItems.ContainsKey(Team.Items[i].ID))
				{
					if (DItems[Team.Items[i].ID].Kind==kind && DItems[Team.Items[i].ID].Lv<=lv)
					{
						return i;
					}
				}
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Stage rows are laid out one block of Countrys.Length per stage level. With 8 countries,
	/// stageLv 1 and stageNo 3 read row 11. Any index past the end is clamped to the last row. The
	/// three getters below use the same layout.
	/// </summary>
	public static int getStagePower(int stageLv, int stageNo)
	{
		int index=Countrys.Length * stageLv + stageNo;
		if (index>=StageLvs.Length)
		{
			index=StageLvs.Length-1;
		}
		return StageLvs[index].StagePower;
	}
	
	public static int getStageLv(int stageLv, int stageNo)
	{
		stageNo=stageNo + stageLv*Countrys.Length;
		if (stageNo>=StageLvs.Length) stageNo=StageLvs.Length-1;
		return StageLvs[stageNo].StageLv;
	}
	public static int getStarLv (int stageLv, int stageNo)
	{
		stageNo=stageNo + stageLv*Countrys.Length;
		if (stageNo>=StageLvs.Length) stageNo=StageLvs.Length-1;
		return StageLvs[stageNo].StarLv;
	}
	public static int getStarNum (int stageLv, int stageNo)
	{
		stageNo=stageNo + stageLv*Countrys.Length;
		if (stageNo>=StageLvs.Length) stageNo=StageLvs.Length-1;
		return StageLvs[stageNo].StarNum;
	}

	/// <summary>
	/// Returns -1 for an invalid schedule index, 0 while the match is unfinished, 1 for a lost bet,
	/// 2 for a won bet, and 3 for a won bet with bet.Get set.
	/// </summary>
	public static int GetBetResult(TBet bet)
	{
		if (bet.Index>=0 && bet.Index<ScheduleData.Length)
		{
			TScheduleData data=ScheduleData[bet.Index];
			if (data.Finished==1)
			{
				bool result = false;
				switch (bet.Kind)
				{
					case 0:
						// Kinds 0 and 1 back one side, adding that side's Score to its Result
						// before comparing.
						if (data.Result0+data.Score0>data.Result1) result = true;
						break;
					case 1:
						if (data.Result1+data.Score1>data.Result0) result = true;
						break;
					case 2:
						// Kinds 2–4 bet on the total Result: under 2, 2 to 3, or 4 and over. For
						// results 1 and 2 the total is 3, so only kind 3 wins.
						if (data.Result0+data.Result1<2) result = true;
						break;
					case 3:
						if (data.Result0+data.Result1>1 && data.Result0+data.Result1<4) result = true;
						break;
					case 4:
						if (data.Result0+data.Result1>3) result = true;
						break;
				}
				if (result)
				{
					if (bet.Get) return 3;
					return 2;
				}
				else
					return 1;
			}
			else
				return 0;
		}
		return -1;
	}

	/// <summary>
	/// The id must be the combined key built in parseTutorial (tutorial ID times 100 plus line).
	/// LanguageKind 1–4 pick the EN, JP, plain and Ti fields, and any other value picks CN.
	/// </summary>
	public static string TutorialText(int id)
	{
		if (DTutorial.ContainsKey(id))
		{
			switch (LanguageKind)
			{
				case 1:
					return DTutorial[id].TextEN;
				case 2:
					return DTutorial[id].TextJP;
				case 3:
					return DTutorial[id].Text;
				case 4:
					return DTutorial[id].TextTi;
				default:
					return DTutorial[id].TextCN;
			}
		}
		else return string.Empty;
	}
	
	/// <summary>
	/// Returns 0 when the item is not owned.
	/// </summary>
	public static int GetItemNunByID(int id)
	{
		for (int i=0;i<Team.Items.Length;i++)
		{
			if (Team.Items[i].ID==id) return Team.Items[i].Num;
		}
		return 0;
	}
	public static string ItemName(int id)
	{
		if (DItems.ContainsKey(id))
		{
			switch (LanguageKind)
			{
				case 1:
					return DItems[id].NameEN;
				case 2:
					return DItems[id].NameJP;
				case 3:
					return DItems[id].Name;
				case 4:
					return DItems[id].NameTi;
				default:
					return DItems[id].NameCN;
			}
		}
		else return string.Empty;
	}
	public static string ItemExplain(int id)
	{
		if (DItems.ContainsKey(id))
		{
			switch (LanguageKind)
			{
				case 1:
					return DItems[id].ExplainEN;
				case 2:
					return DItems[id].ExplainJP;
				case 3:
					return DItems[id].Explain;
				case 4:
					return DItems[id].ExplainTi;
				default:
					return DItems[id].ExplainCN;
			}
		}
		else return string.Empty;
	}
	/// <summary>
	/// Builds an item description: the explain text, then the text for both effects. For effect 5
	/// it appends a heading and the names of linked items ID1..ID5; for effect 8 it appends player
	/// names. Linked IDs missing from their dictionary are skipped.
	/// </summary>
	public static string GetItemEffectExplain(int id)
	{
		if (DItems.ContainsKey(id))
		{
			TItemData data=DItems[id];
			string result = ItemExplain(data.ID);
			result += GetItemEffectText(data.Effect, data.Value);
			result += GetItemEffectText(data.Effect2, data.Value2);
			switch (data.Effect)
			{
				case 5:
					result += TextConst.S(71);
					if (DItems.ContainsKey(data.ID1)) result += string.Format(TextConst.S(73), ItemName(data.ID1));
					if (DItems.ContainsKey(data.ID2)) result += string.Format(TextConst.S(73), ItemName(data.ID2));
					if (DItems.ContainsKey(data.ID3)) result += string.Format(TextConst.S(73), ItemName(data.ID3));
					if (DItems.ContainsKey(data.ID4)) result += string.Format(TextConst.S(73), ItemName(data.ID4));
					if (DItems.ContainsKey(data.ID5)) result += string.Format(TextConst.S(73), ItemName(data.ID5));
					break;
				case 8:
					result += TextConst.S(71);
					if (DPlayers.ContainsKey(data.ID1)) result+=string.Format(TextConst.S(73),PlayerName(data.ID1));
					if (DPlayers.ContainsKey(data.ID2)) result+=string.Format(TextConst.S(73),PlayerName(data.ID2));
					if (DPlayers.ContainsKey(data.ID3)) result+=string.Format(TextConst.S(73),PlayerName(data.ID3));
					if (DPlayers.ContainsKey(data.ID4)) result+=string.Format(TextConst.S(73),PlayerName(data.ID4));
					if (DPlayers.ContainsKey(data.ID5)) result+=string.Format(TextConst.S(73),PlayerName(data.ID5));
					break;
			}
			return result;
		}
		else return string.Empty;
	}
	/// <summary>
	/// Appends the one-based id to the prefix, so id 0 gives ui_flag_01 and id 9 gives ui_flag_010.
	/// </summary>
	public static string CountryFlag(int id)
	{
		return PN_Flag+(id+1).ToString();
	}
	
	public static string CountryName (int id)
	{
		if (id>=0 && id<Countrys.Length)
		{
			switch (LanguageKind)
			{
				case 1:
					return Countrys[id].NameEN;
				case 2:
					return Countrys[id].NameJP;
				case 3:
					return Countrys[id].Name;
				case 4:
					return Countrys[id].NameTi;
				default:
					return Countrys[id].NameCN;
			}
		}
		else return string.Empty;
	}

	/// <summary>
	/// Groups positions into 0 for 0–1 and 1 for 2–3; every other value, including negatives, maps
	/// to 2.
	/// </summary>
	public static int GetPosition (int position)
	{ 
		if (position==0 || position==1) return 0;
		if (position==2 || position==3) return 1;
		return 2;
	}
	/// <summary>
	/// Star multipliers for stars 1–4; star 0, negatives and 5 or more give 1.
	/// </summary>
	public static float GetStarGrow(int star)
	{
		switch (star)
		{
			case 1:
				return 1.6f;
			case 2:
				return 2f;
		    case 3:
				return 2.25f;
			case 4:
				return 2.45f;
			default:
				return 1f;
		}
	}
	/// <summary>
	/// Joins the grow-kind text (TextConst 193 + GrowKind) with the position-group text (191 +
	/// group).
	/// </summary>
	public static string PlayerType(int id)
	{
		if (DPlayers.ContainsKey(id))
		{
			int pos=GetPosition(DPlayers[id].Position);
			return TextConst.S(193+DPlayers[id].GrowKind) + TextConst.S(191+pos);
		}
		else return string.Empty;
	}
	public static string PlayerName(int id)
	{
		if (DPlayers.ContainsKey(id))
		{
			switch (LanguageKind)
			{
				case 1:
					return DPlayers[id].NameEN;
				case 2:
					return DPlayers[id].NameJP;
				case 3:
					return DPlayers[id].Name;
				case 4:
					return DPlayers[id].NameTi;
				default:
					return DPlayers[id].NameCN;
			}
		}
		else return string.Empty;
	}
	/// <summary>
	/// Uses the localized title when it is set. Otherwise, and for any LanguageKind outside 0–4, it
	/// falls back to a generic title at 198 + (GrowKind−1)*3 + group: GrowKind 2 in group 1 gives
	/// entry 202.
	/// </summary>
	public static string PlayerTitle(int id)
	{
		if (DPlayers.ContainsKey(id))
		{
			string result=string.Empty;
			switch (LanguageKind)
			{
				case 0:
					result = DPlayers[id].TitleCN;
					break;
				case 1:
					result = DPlayers[id].TitleEN;
					break;
				case 2:
					result = DPlayers[id].TitleJP;
					break;
				case 3:
					result = DPlayers[id].Title;
					break;
				case 4:
					result = DPlayers[id].TitleTi;
					break;
			}
			if (!string.IsNullOrEmpty(result))
			{
				return result;
			}
			else
			{
				int pos=GetPosition(DPlayers[id].Position);
				int kind=198+(DPlayers[id].GrowKind-1)*3 + pos;
				return TextConst.S(kind);
			}
		}
		else return string.Empty;
	}

	/// <summary>
	/// FightCount from GetPVETeam indexes StageLvs here. When the team's power falls short it opens
	/// the power prompt and returns false; an out-of-range FightCount returns false with no prompt.
	/// </summary>
	public static bool CheckPVEPower()
	{
		if (Team.FightCount>=0 && Team.FightCount<StageLvs.Length)
		{
			if (Team.Power>=StageLvs[Team.FightCount].StagePower) return true;
			UIController.Get.OnPower();
		}
		return false;
	}
	
	/// <summary>
	/// Picks the next PVE opponent and stage. FightCount ends as 0–2 for group games, 3–7 for cup
	/// rounds, or 8 when no match is playable. GetPVETitle names the same numbers.
	/// </summary>
	public static bool GetPVETeam()
	{
		Team.FightCountry=-1;
		Team.FightCount=-1;
		if (Team.PVETeams!=null)
		{
			// The number of games already played by the first group entry is the next group stage
			// number.
			int stageNo = Team.PVETeams[0].Games.Length;
			if (Team.PVETeams[0].Games.Length<3)
			{
				if (Team.PVETeams.Length>3)
				{
					// The opponent is the group entry after the player's own; the match only
					// proceeds before the first game or after a win (Score1 above Score2).
					Team.FightCountry=Team.PVETeams[stageNo+1].No;
					int idx = Team.PVETeams[0].Games.Length-1;
					if (idx<0 || Team.PVETeams[0].Games[idx].Score1>Team.PVETeams[0].Games[idx].Score2)
					{
						Team.FightCount = stageNo;
						return true;
					}
				}
			}
			else if (Team.PVECup!=null && Team.PVECup.Length>0 && Team.PVECup[0].No==Team.Country)
			{
				int cupflag=-1;
				int cupNo=-1;
				// Cup array length marks the round: 8 entries point at slot 0 (round 3), 12 at
				// slot 8 (round 4) and 14 at slot 12 (round 5). With 16 entries, slot 14 gives
				// round 6 and slot 15 gives round 7, depending on which slot holds the team's
				// country.
				switch (Team.PVECup.Length)
				{
					case 8:
						cupflag=0;
						cupNo=3;
						break;
					case 12:
						cupflag=8;
						cupNo=4;
						break;
					case 14:
						cupflag=12;
						cupNo=5;
						break;
					case 16:
						if (Team.PVECup[14].No==Team.Country)
						{
							cupflag=14;
							cupNo=6;
						}
						else if (Team.PVECup[15].No==Team.Country)
						{
							cupflag=15;
							cupNo=7;
						}
						break;
				}
				if (cupflag>=0 && Team.PVECup[cupflag].No==Team.Country)
				{
					Team.FightCountry=Team.PVECup[cupflag].Games[0].No2;
					// A cup game counts as unplayed only while both scores are still 0.
					if (Team.PVECup[cupflag].Games[0].Score1==Team.PVECup[cupflag].Games[0].Score2 && Team.PVECup[cupflag].Games[0].Score1==0)
					{
						Team.FightCount=cupNo;
						return true;
					}
				}
			}
		}
		// Any path that finds no playable match sets FightCount to 8, even after it has been reset
		// to -1 above.
		Team.FightCount=8;
		return false;
	}
	
	/// <summary>
	/// Counts 0–2 become numbered group games, 3–5 name rounds of 16, 8 and 4, and 6–8 have their
	/// own texts.
	/// </summary>
	public static string GetPVETitle(int count)
	{
		if (count<3)
		{
			return string.Format(TextConst.S(297),count+1);
		}
		else if (count==3)
		{
			return string.Format(TextConst.S(298),16);
		}
		else if (count==4)
		{
			return string.Format(TextConst.S(298),8);
		}
		else if (count==5)
		{
			return string.Format(TextConst.S(298),4);
		}
		else if (count==6)
		{
			return TextConst.S(310);
		}
		else if (count==7)
		{
			return TextConst.S(301);
		}
		else if (count==8)
		{
			return TextConst.S(311);
		}
		else return string.Empty;
	}

	/// <summary>
	/// Item color tiers: 0 or less is white, 1 green, 2 blue, and 3 or more purple.
	/// </summary>
	public static Color GetItemColor(int color)
	{
		if (color <= 0)
			return Color.white;
		else if (color <= 1)
			return Color.green;
		else if (color <= 2)
            return Color.blue;
		else
			return new Color32(200,0,255,255);
	}
	
	/// <summary>
	/// Maps a player color grade to a tier index with the same cut points as GetPlayerColor: 1–2,
	/// 3–5, and 6 or more.
	/// </summary>
	public static int GetPlayerItemColor(int color)
	{
		if (color <= 0)
			return 0;//白色
		else if (color <= 2)
			return 1;//绿色
		else if (color <= 5)
            return 2;//蓝色
		else
			return 3;//紫色
	}
	public static Color GetPlayerColor(int color)
	{
		if (color <= 0)
			return Color.white;
		else if (color <= 2)
			return Color.green;
		else if (color <= 5)
            return Color.blue;
		else
			return new Color32(200,0,255,255);
	}
	
	/// <summary>
	/// Gives the step within a player color tier as a colored plus suffix. Grade 2 is +1 in the
	/// green tier, 4–5 are +1 and +2 in blue, and 7–9 are +1 to +3 in purple. The first grade of
	/// each tier (1, 3, 6) gets no suffix.
	/// </summary>
	public static string GetColorText(int color)
	{
		switch (color)
		{
		case 2:
			return "[00ff00]+1[-]";
		case 4:
			return "[0000ff]+1[-]";
		case 5:
			return "[0000ff]+2[-]";
		case 7:
			return "[C800ff]+1[-]";
		case 8:
			return "[C800ff]+2[-]";
		case 9:
			return "[C800ff]+3[-]";
		default:
			return string.Empty;
		}
	}
	public static bool HavePlayer(int id)
	{
		for (int i=0;i<Team.Players.Length;i++)
		{
			if (Team.Players[i].ID==id)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Formats the skill line with rate BaseRate + Rate*level and value BaseValue + Up*level. The
	/// value is first put into the attribute text at TextConst 16 + AttrKind.
	/// </summary>
	public static string GetSkillText(TPlayerAttribute player)
	{
		if (DSkills.ContainsKey(player.SkillA))
		{
			TSkill skill=DSkills[player.SkillA];
			return string.Format(TextConst.S(67),skill.Name,player.SkillALv,skill.BaseRate + skill.Rate * player.SkillALv,string.Format(TextConst.S(16+skill.AttrKind),skill.BaseValue + skill.Up * player.SkillALv),skill.Explain);
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Every 5 levels moves to the next TrainTime row, clamped to the last one: level 23 reads row
	/// 4 and returns half its ScoreMoney.
	/// </summary>
	public static int ComputeScoreMoney(int lv)
	{
		lv=lv/5;
		if (lv>=TrainTime.Length)
		{
			lv=TrainTime.Length-1;
		}
		return TrainTime[lv].ScoreMoney/2;
	}
	/// <summary>
	/// Counts logos whose (logo−4) mod 7 equals kind and returns 2^(count+1): one match gives 4,
	/// two give 8, none gives 0. Because C# % keeps the sign, logos below 4 never match a
	/// non-negative kind.
	/// </summary>
	public static int GetLogoAdd(int[] logos, int kind)
	{
		int result=0;
		if (logos!=null)
		{
			for (int i=0;i<logos.Length;i++)
			{
				if ((logos[i]-4)%7==kind) result++;
			}
		}
		if (result>0)
			return Mathf.FloorToInt(Mathf.Pow(2, result+1));
		else return 0;
	}
	public static int GetMaxLogoMoney()
	{
		// Grows with the square of MaxLogo: MaxLogo 3 gives 27000.
		return Team.MaxLogo * Team.MaxLogo * 3000;
	}
	
	public static int MaxMoney()
	{
		return 100000;
	}
	public static int MaxPower()
	{
		// Level 10 gives 65, since integer division drops the half.
		return 60 + Team.Lv/2;
	}

	public static void SetTeamMoney(int money)
	{
		Team.Money=money;
		if (UIMain.Visible) UIMain.Get.SetTeamMoney();
	}
	public static void SetTeamPower(int power)
	{
		Team.Power=power;
		if (UIMain.Visible) UIMain.Get.SetTeamPower();
	}
	public static void SetTeamDiamond(int diamond)
	{
		Team.Diamond=diamond;
		if (UIMain.Visible) UIMain.Get.SetTeamDiamond();
	}
	public static void SetTeamLv(int lv)
	{
		Team.Lv=lv;
		if (UIMain.Visible) UIMain.Get.SetTeamLv();
	}
	/// <summary>
	/// Keeps the team jersey unless it equals the enemy's. On a clash it takes the Value of the
	/// first owned item with Effect 1 in a different jersey, and keeps the clashing jersey when no
	/// such item exists.
	/// </summary>
	public static int FindJersey(int enemyJersey)
	{
		int jersey=Team.Jersey;
		if (jersey==enemyJersey)
		{
			for (int i=0;i<Team.Items.Length;i++)
			{
				if (DItems.ContainsKey(Team.Items[i].ID))
				{
					TItemData item=DItems[Team.Items[i].ID];
					if (item.Effect==1)
					{
						if (item.Value!=enemyJersey)
						{
							jersey=item.Value;
							break;
						}
					}
				}
			}
		}
		return jersey;
	}
	#region parse Data

	
	/// <summary>
	/// Each parser logs and swallows its own exceptions, so a bad file leaves its table at its
	/// previous value, which is null on the first load.
	/// </summary>
	private static void parseGreatPlayer(string text)
	{
		try
		{
			GreatPlayers = (TGreatPlayer[])JsonConvert.DeserializeObject(text, typeof(TGreatPlayer[]));
			for (int i=0;i<GreatPlayers.Length;i++)
			{
				// Duplicate IDs keep the first entry; the dictionary is never cleared, so entries
				// from an earlier load stay.
				if (!DPlayers.ContainsKey(GreatPlayers[i].ID))
				{
					DPlayers.Add(GreatPlayers[i].ID, GreatPlayers[i]);
				}
			}
			Debug.Log("[GreatPlayer parsed finished.] ");
		}
		catch (System.Exception ex)
		{
			Debug.Log("[GreatPlayer parsed error] "+ex.Message);
		}
	}
	private static void parseItem(string text)
	{
		try
		{
			TItemData[] items = (TItemData[])JsonConvert.DeserializeObject(text, typeof(TItemData[]));
			for (int i=0;i<items.Length;i++)
			{
				if (!DItems.ContainsKey(items[i].ID))
				{
					DItems.Add(items[i].ID,items[i]);
				}
			}
			Debug.Log("[Item parsed finished.] ");
		}
		catch (System.Exception ex)
		{
			Debug.Log("[Item parsed error] "+ex.Message);
		}
	}

	private static void parseTutorial(string text)
	{
		int idx=-1;
		try
		{
			TTutorial[] tuts = (TTutorial[])JsonConvert.DeserializeObject(text, typeof(TTutorial[]));
			for (int i=0;i<tuts.Length;i++)
			{
				idx=i;
				int key=(tuts[i].ID*100+tuts[i].Line);
				if (!DTutorial.ContainsKey(key))
				{
					DTutorial.Add(key,tuts[i]);
				}
			}
			Debug.Log("[Tutorial parsed finished.] ");
		}
		catch (System.Exception ex)
		{
			// idx is set before each entry is processed, so the log shows the entry that failed.
			Debug.Log("[Tutorial parsed error] "+ex.Message+idx.ToString());
		}
	}
	
	private static void parseSkill(string text)
	{
		try
		{
			TSkill[] skills = (TSkill[])JsonConvert.DeserializeObject(text, typeof(TSkill[]));
			for (int i=0;i<skills.Length;i++)
			{
				if (!DSkills.ContainsKey(skills[i].ID))
				{
					DSkills.Add(skills[i].ID,skills[i]);
				}
			}
			Debug.Log("[Skill parsed finished.] ");
		}
		catch (System.Exception ex)
		{
			Debug.Log("[Skill parsed error] "+ex.Message);
		}
	}


	private static void parseUpgrade(string text)
	{
		try
		{
			UpgradeData = (TBaseAttribute[])JsonConvert.DeserializeObject(text, typeof(TBaseAttribute[]));
			Debug.Log("[Upgrade parsed finished.] ");
			// The length check only logs; it matches the 12 rows (3 position groups × 4 grow
			// kinds) GetAttribute indexes.
			if (UpgradeData.Length!=12) Debug.Log("UpgradeData.Length error");
		}
		catch (System.Exception ex)
		{
			Debug.Log("[Upgrade parsed error] "+ex.Message);
		}
	}
	
	private static void parseBaseAttribute(string text)
	{
		try
		{
			BaseAttributeData = (TBaseAttribute[])JsonConvert.DeserializeObject(text, typeof(TBaseAttribute[]));
			Debug.Log("[BaseAttribute parsed finished.] ");
			// Like the upgrade check, this only logs and does not reject the data.
			if (BaseAttributeData.Length!=48) Debug.Log("BaseAttributeData.Length error");
		}
		catch (System.Exception ex)
		{
			Debug.Log("[BaseAttribute parsed error] "+ex.Message);
		}
	}
	
	public static void parseSchedule(string text)
	{
		int idx=-1;
		try
		{
			ScheduleData = (TScheduleData[])JsonConvert.DeserializeObject(text, typeof(TScheduleData[]));
			for (int i=0;i<ScheduleData.Length;i++)
			{
				// Schedule times are stored as UTC month, day and hour and are rewritten in place
				// as local time. Converting can move a match to another day or month.
				System.DateTime time = new DateTime(2014, ScheduleData[i].Month, ScheduleData[i].Date, ScheduleData[i].Hour, 0,0,DateTimeKind.Utc);
				time=time.ToLocalTime();
				ScheduleData[i].Month=time.Month;
				ScheduleData[i].Date=time.Day;
				ScheduleData[i].Hour=time.Hour;
				// idx is only updated after an entry converts, so the log shows the last good
				// entry, or -1 if the first one failed.
				idx=i;
			}
			Debug.Log("[ScheduleData parsed finished.] ");
		}
		catch (System.Exception ex)
		{
			Debug.Log("[ScheduleData parsed error] "+ex.Message+idx.ToString());
		}
	}
	
	private static void parseStore(string text)
	{
		try
		{
			Stores = (TStore[])JsonConvert.DeserializeObject(text, typeof(TStore[]));
			Debug.Log("[Stores parsed finished.] ");
		}
		catch (System.Exception ex)
		{
			Debug.Log("[Stores parsed error] "+ex.Message);
		}
	}
	private static void parseTrainTime(string text)
	{
		try
		{
			TrainTime = (TTrainTime[])JsonConvert.DeserializeObject(text, typeof(TTrainTime[]));
			Debug.Log("[Train time parsed finished.] ");
		}
		catch (System.Exception ex)
		{
			Debug.Log("[Train time parsed error] "+ex.Message);
		}
	}
	
	private static void parseCountry(string text)
	{
		try
		{
			Countrys = (TCountry[])JsonConvert.DeserializeObject(text, typeof(TCountry[]));
			Debug.Log("[Country parsed finished.] ");
		}
		catch (System.Exception ex)
		{
			Debug.Log("[Country parsed error] "+ex.Message);
		}
	}
	
	private static void parseStageLv(string text)
	{
		try
		{
			StageLvs = (TStageLv[])JsonConvert.DeserializeObject(text, typeof(TStageLv[]));
			Debug.Log("[StageLvs parsed finished.] ");
		}
		catch (System.Exception ex)
		{
			Debug.Log("[StageLvs parsed error] "+ex.Message);
		}
	}
	
	private static void parseExp(string text)
	{
		try
		{
			Exps = (TExp[])JsonConvert.DeserializeObject(text, typeof(TExp[]));
			Debug.Log("[Exp parsed finished.] ");
		}
		catch (System.Exception ex)
		{
			Debug.Log("[Exp parsed error] "+ex.Message);
		}
	}
	
	public delegate void OnDataReady(string name, string text);
	/// <summary>
	/// Loads GameData/&lt;filename&gt; from Resources and passes its text to the callback on the
	/// same thread. It then sleeps 300 ms, so each file found blocks the caller for that long.
	/// </summary>
	private static void loadJSON(string filename, OnDataReady onDataReady)
	{
		try
		{
			TextAsset jsonFile=Resources.Load("GameData/"+filename) as TextAsset;
			if (jsonFile)
			{
				onDataReady(filename, jsonFile.text);
				Thread.Sleep(300);
			}
			else
			{
				Debug.LogError(filename+" not found.");
			}
		}
		catch (System.Exception ex)
		{
			Debug.Log(ex);
		}
	}
	
	/// <summary>
	/// Matches the name against DownloadFiles by position and calls the matching parser. The
	/// counter rises and the loading screen updates after every non-empty file, even one with an
	/// unmatched name; empty text is only logged.
	/// </summary>
	private static void onDataReady(string name, string text)
	{
		if (!string.IsNullOrEmpty(text))
		{
			try
			{
				if (name == DownloadFiles[0])
				{
					parseGreatPlayer(text);
				}
				else if (name == DownloadFiles[1])
				{
					parseCountry(text);
				}
				else if (name == DownloadFiles[2])
				{
					parseExp(text);
				}
				else if (name == DownloadFiles[3])
				{
					parseUpgrade(text);
				}
				else if (name == DownloadFiles[4])
				{
					parseItem(text);
				}
				else if (name == DownloadFiles[5])
				{
					parseSkill(text);
				}
				else if (name == DownloadFiles[6])
				{
					parseBaseAttribute(text);
				}
				else if (name == DownloadFiles[7])
				{
					parseStore(text);
				}
				else if (name == DownloadFiles[8])
				{
					parseStageLv(text);
				}
				else if (name == DownloadFiles[9])
				{
					parseTrainTime(text);
				}
				else if (name == DownloadFiles[10])
				{
					parseTutorial(text);
				}
				DownloadedFileNumber++;
				UILoading.Get.UpdateProgress(name);
			}
			catch (System.Exception ex)
			{
				Debug.Log(DownloadedFileNumber.ToString()+ex);
			}
		}
		else
			Debug.Log(name + " data is empty.");
	}
	
	/// <summary>
	/// Resets the counter and loads all eleven files in DownloadFiles order on the calling thread.
	/// Arrays are replaced on reload, but the dictionaries keep what they already hold.
	/// </summary>
	public static void DownloadGameData()
	{
		DownloadedFileNumber=0;
		for (int i=0;i<DownloadFiles.Length;i++)
		{
			loadJSON(DownloadFiles[i],onDataReady);
		}
	}
	#endregion
}
