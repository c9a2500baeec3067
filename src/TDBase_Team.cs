/*
 * Serializable data for a team account, its players and per-player game statistics. The
 * int-argument constructors build fully empty values: empty strings and zero-length arrays instead
 * of nulls. TTeam.Init repairs some null fields afterwards. AddPlayer and AddItem insert a player
 * or item, or replace one with the same ID, and DelItem removes an item by position. Because TTeam
 * is a struct, a resize assigns the new array only to the instance the method runs on; a copy
 * taken earlier keeps the old, shorter array.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public struct TTeam
{
	public string Identifier;
	public string Name;
	public string Email;
	public string FBid;
	public string FBdata;
	public string FBaccesstoken;
	public string sessionID;
	public string TeamName;
	public DateTime CreateTime;
	public DateTime LoginTime;
	public DateTime PowerCD;//補充體力的冷卻時間

	public int Country;	
	public int Lv;//經理等級
	public int Exp;//經理經驗
	public int Money;//金錢

	public int MoneyBuyCount;//Já comprado o money

	public int Power;//體力
	public int PowerBuyCount;//Já comprado power

	public int Diamond;//鑽石
	public int Jersey;//球衣編號
	public int Court;//球場編號
	public int Logo;//Logo編號,一開始是0
	public int MaxLogo;//Logo的最大編號
	public int FavoritePlayer;//球隊最喜愛的
	public int Popularity;//人氣

	public int GiftDate;//Recompensa com Date
	public int LogoDate;//Data da recompensa Logo

	public int MaxItemNum;//目前最大擁有數的unique道具格
	public int MaxPlayerNum;//目前最大擁有數的選手

	public int Lucky;//幸運值:參加過活動的次數用來判斷送大禮時機
	public int FightCount;//參加過的道館關卡總場次
	public int FightCountry;//進行到那一站與國家代碼
	public int CupWin;//最後獲勝場次
	public int PVPWin;//最後獲勝場次
	public int PVPCount;//當天PVP次數
	public TGameRecord PVPRecord;//PVP數值表

	public TPlayerAttribute[] Players;//選手&教練たち
	public TItem[] Items;//持っているアイテム毎
	public TBet[] Bets;
	public int[] TeamStart;

	public TSeason[] SeasonAy;//聯盟戰績
	
	public int[] Logos;//贏過的隊伍Logo
	public int[] Achievements;
	public TAttackInfo[] AttackInfo;//攻略成就

	public TGameTeam[] PVETeams;
	public TGameTeam[] PVECup;

	/// <summary>
	/// The argument is never read. Every field starts as an empty string, zero, a default DateTime
	/// or a zero-length array, except GiftDate and LogoDate, which start at -1.
	/// </summary>
	public TTeam(int i)
	{
		Identifier = string.Empty;
		Name = string.Empty;
		Email = string.Empty;
		FBid = string.Empty;
		FBdata = string.Empty;
		FBaccesstoken = string.Empty;
		sessionID = string.Empty;
		TeamName = string.Empty;
		CreateTime = new DateTime();
		LoginTime = new DateTime();
		PowerCD = new DateTime();
		Country = 0;
		Lv = 0;
		Exp = 0;
		Money = 0;
		MoneyBuyCount = 0;
		Power = 0;
		PowerBuyCount = 0;
		Diamond = 0;
		Jersey = 0;
		Court = 0;
		Logo = 0;
		MaxLogo = 0;
		FavoritePlayer = 0;
		Popularity = 0;
		GiftDate = -1;
		LogoDate = -1;
		MaxItemNum = 0;
		MaxPlayerNum = 0;
		Lucky = 0;
		FightCount = 0;
		FightCountry = 0;
		CupWin = 0;
		PVPWin = 0;
		PVPCount = 0;
		PVPRecord = new TGameRecord();

		Players = new TPlayerAttribute[0];
		Items = new TItem[0];		
		Bets = new TBet[0];		
		TeamStart = new int[0];		
		SeasonAy = new TSeason[0];
		Logos = new int[0];
		Achievements = new int[0];
		AttackInfo = new TAttackInfo[0];

		PVETeams = new TGameTeam[0];
		PVECup = new TGameTeam[0];
	}

	public void Init()
	{
		// Jersey is overwritten with Country on every call, so any jersey set before Init is lost.
		Jersey = Country;
		// Only these strings and Players, Logos and Achievements are replaced when null;
		// Identifier, Items, Bets and the other arrays are left as they are.
		if(Name == null)
		{
			Name = string.Empty;
		}
		if(Email == null)
		{
			Email = string.Empty;
		}
		if(FBid == null)
		{
			FBid = string.Empty;
		}
		if(FBdata == null)
		{
			FBdata = string.Empty;
		}
		if(FBaccesstoken == null)
		{
			FBaccesstoken = string.Empty;
		}
		if(sessionID == null)
		{
			sessionID = string.Empty;
		}
		if(TeamName == null)
		{
			TeamName = string.Empty;
		}
		if(Players == null)
		{
			Players = new TPlayerAttribute[0];
		}
		if(Logos == null)
		{
			Logos = new int[0];
		}
		if(Achievements == null)
		{
			Achievements = new int[0];
		}
	}

	/// <summary>
	/// Acts as an upsert keyed on ID. With Players IDs [3, 7], adding ID 7 overwrites index 1 and
	/// keeps the length at 2. Adding ID 9 grows the array to 3 and puts the new player last.
	/// </summary>
	public void AddPlayer(TPlayerAttribute player)
	{
		if(Players == null)
		{
			Players = new TPlayerAttribute[0];
		}
		int i;
		for(i = 0; i < Players.Length; i++)
		{
			if(player.ID == Players[i].ID)
			{
				Players[i] = player;
				return;
			}
		}
		// Array.Resize copies into a new array one slot longer and assigns it to this instance's
		// field.
		Array.Resize<TPlayerAttribute>(ref Players, Players.Length + 1);
		Players[Players.Length - 1] = player;
	}

	/// <summary>
	/// Uses the same upsert-by-ID rule as AddPlayer: a matching ID replaces the stored item, and
	/// otherwise the array grows by one.
	/// </summary>
	public void AddItem(TItem item)
	{
		if(Items == null)
		{
			Items = new TItem[0];
		}
		int i;
		for(i = 0; i < Items.Length; i++)
		{
			if(item.ID == Items[i].ID)
			{
				Items[i] = item;
				return;
			}
		}
		Array.Resize<TItem>(ref Items, Items.Length + 1);
		Items[Items.Length - 1] = item;
	}

	/// <summary>
	/// Indices outside 0..Length-1 are ignored silently. With three items, DelItem(1) leaves the
	/// former items 0 and 2 in their original order.
	/// </summary>
	public void DelItem(int index)
	{
		if(index >= 0 && index < Items.Length)
		{
			List<TItem> alist = new List<TItem>(Items);
			alist.RemoveAt(index);
			Items = alist.ToArray();
		}
	}
}

[System.Serializable]
public struct TPlayerAttribute
{
	public int ID;//球員物件編號
	public int Lv;
	public int Exp;
	public int Color;
	public int Books;
	public int Star;//0~5
	public int Position;//0:下場 1~5場上位置
	public int SkillA;//特技編號
	public int SkillALv;//特技等級 1~30
	public int SkillB;//特技編號
	public int SkillBLv;//特技等級 1~30
	public int SkillC;
	public int SkillCLv;

	public int StageCount;
	public int PVPCount;
	public TGameRecord PVPRecord;
	
	public TBaseAttribute Attr;
	public int[] Equipments;

	/// <summary>
	/// The argument is not read. All counters and skills start at zero, and Equipments starts as an
	/// empty array rather than null.
	/// </summary>
	public TPlayerAttribute(int i)
	{
		ID = 0;
		Lv = 0;
		Exp = 0;
		Star = 0;
		Color = 0;
		Books = 0;
		Position = 0;
		SkillA = 0;
		SkillB = 0;
		SkillC = 0;
		SkillALv = 0;
		SkillBLv = 0;
		SkillCLv = 0;
		StageCount = 0;
		PVPCount = 0;
		PVPRecord = new TGameRecord();
		Attr = new TBaseAttribute();
		Equipments = new int[0];
	}
}

[System.Serializable]
public struct TGameRecord
{
	public int ID;//makeup for TPlayerAttribute ID
	public int Shoot;
	public int ShootIn;
	public int Assists;
	public int Steal;
	public int Fall;
	public float RunDistance;
	public float DribbleDistance;
	public float PassDistance;

	/// <summary>
	/// Resets every counter and distance to zero so an existing record can be reused.
	/// </summary>
	public void Init()
	{
		ID = 0;
		Shoot = 0;
		ShootIn = 0;
		Assists = 0;
		Steal = 0;
		Fall = 0;
		RunDistance = 0;
		DribbleDistance = 0;
		PassDistance = 0;
	}
}
