/*
 * Declares plain value-type records for schedules, countries, players, stages, items, training and
 * server results, plus callback delegates for UI actions, WWW responses and coroutines. The
 * records hold data only. Being structs, they are copied on assignment, but array fields in a copy
 * still point at the same arrays, and those arrays stay null until assigned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// A parameterless void callback; a multicast instance runs each subscribed method in turn.
/// </summary>
public delegate void UIFunction();

public struct TSeason
{
    /// <summary>
    /// Null in a default TSeason, so readers must check it before taking Length or iterating.
    /// </summary>
    public int[] Season;
}

/// <summary>
/// Each side is paired by suffix: Team0 with Score0, Rate0 and Result0, and Team1 with the 1
/// fields. Sum has a third slot, Sum2. Finished and Cup are plain ints, so no range is enforced
/// here.
/// </summary>
public struct TScheduleData
{
    public int Month;
    public int Date;
    public int Hour;
    public int Team0;
    public int Team1;
    public float Score0;
    public float Score1;
    public float Rate0;
    public float Rate1;
    public float Sum0;
    public float Sum1;
    public float Sum2;
    public float Result0;
    public float Result1;
    public int Finished;
    public int Cup;
}

/// <summary>
/// The five team slots are fixed fields, Id0 to Id4, so adding a sixth means adding a field rather
/// than growing an array.
/// </summary>
public struct TCountry
{
    public string Name;
    public string NameCN;
    public string NameEN;
    public string NameJP;
    public string NameTi;
    public int No;
    public int Rank;
    public int Id0;
    public int Id1;
    public int Id2;
    public int Id3;
    public int Id4;
    public int Jersey;
    public int JerseyItemID;
    public int PlayerItemID;
}

/// <summary>
/// Shoot through Control have the same names, types and order as TBaseAttribute, but no conversion
/// between the two is defined, so values must be copied field by field.
/// </summary>
public struct TGreatPlayer
{
    public string Name;
    public string NameCN;
    public string NameEN;
    public string NameJP;
    public string NameTi;
    public string Title;
    public string TitleCN;
    public string TitleEN;
    public string TitleJP;
    public string TitleTi;
    public int ID;
    public int No;
    public int CountryNo;
    public int Position;
    public int Star;
    public int GrowKind;
    public int FaceKind;
    public int Face;
    public int HairKind;
    public int Hair;
    public int Body;
    public int Shoe;
    public float Shoot;
    public float Speed;
    public float Steal;
    public float Power;
    public float Reaction;
    public float Control;
    public int SkillA;
    public int SkillB;
}

/// <summary>
/// The five array fields are null until set; copying the struct copies only the array references,
/// so editing Items through one copy shows in the other.
/// </summary>
public struct TStageResult
{
    public int Lv;
    public int Exp;
    public int Money;
    public int Diamond;
    public int Power;
    public int Popularity;
    public int CupWin;
    public int PVPCount;
    public int PVPWin;
    public int Star;
    public int[] ItemIDs;
    public TItem[] Items;
    public TPlayerLv[] PlayerLvs;
    public TGameTeam[] PVETeams;
    public TGameTeam[] PVECup;	
}

/// <summary>
/// WinFlag1 pairs with WinFlagNum1 and WinFlag2 with WinFlagNum2; Id1 to Id5 are numbered from 1,
/// unlike TCountry's Id0 to Id4.
/// </summary>
public struct TStageData
{
    public string Name;
    public string Explain;
    public int No;
    public int Lv;
    public int Money;
    public int Power;
    public int Stadium;
    public int Sky;
    public int GameTime;
    public int AwardKind;
    public int AwardId;
    public int AwardNum;
    public int WinFlag1;
    public int WinFlagNum1;
    public int WinFlag2;
    public int WinFlagNum2;
    public int Jersey;
    public int Id1;
    public int Id2;
    public int Id3;
    public int Id4;
    public int Id5;
}

public struct TStageLv
{
    public int StageLv;
    public int ItemID;
    public int ItemID1;
    public int ItemID2;
    public int ItemID3;
    public int ItemID4;
    public int StarLv;
    public int StarNum;
    public int StagePower;
    public int TeamExp;
    public int PlayerExp;
    public int Money;
}

public struct TSeasonResult
{
    public int Power;
    public TGameTeam[] PVETeams;
    public TGameTeam[] PVECup;
}

/// <summary>
/// ID1 to ID5 line up with Rate1 to Rate5 by suffix; Name and Explain each have four localized
/// variants beside the base string.
/// </summary>
public struct TItemData
{
    public int ID;
    public string Name;
    public string NameCN;
    public string NameEN;
    public string NameJP;
    public string NameTi;
    public string Explain;
    public string ExplainCN;
    public string ExplainEN;
    public string ExplainJP;
    public string ExplainTi;
    public int Lv;
    public int Kind;
    public int PictureNo;
    public int MaxStack;
    public int Delete;
    public int UseTarget;
    public int Effect;
    public int Effect2;
    public int Value;
    public int Value2;
    public int Value3;
    public int Value4;
    public int ID1;
    public int ID2;
    public int ID3;
    public int ID4;
    public int ID5;
    public int Rate1;
    public int Rate2;
    public int Rate3;
    public int Rate4;
    public int Rate5;
}

public struct TExp
{
    public int TeamExp;
    public int LvExp;
    public int StageExp;
    public int StagePower;
}

public struct TSessionResult
{
    public string sessionID;
}

public struct TPveStartResult
{
    public int FightCount;
    public int FightCountry;
    public int Power;
    public int Lv;
    public int Exp;
    public int Diamond;
    public int[] FightCounts;
    public int[] AddItems;
    /// <summary>
    /// A single TItem here, while TStageResult, TOpenGemResult and other results carry TItem
    /// arrays, so code reading both must handle the two shapes.
    /// </summary>
    public TItem Items;
}

public struct TSkill
{
    public string Name;
    public string Explain;
    public int ID;
    public int BaseRate;
    public int Rate;
    public int BaseValue;
    public int Up;
    public int AttrKind;
}

public struct TOpenGemResult
{
    public int ID;
    public int Del;
    public int DelIndex;
    public int AddIndex;
    public TItem Item;
    public int PlayerIndex;
    public TPlayerAttribute Player;
    public TItem[] Items;

}

public struct TDayGiftResult
{
    public int GiftDate;
    public int Diamond;
    public int Money;
}

/// <summary>
/// Money and Popularity appear both here and in each TAttackInfo entry as separate fields, and
/// nothing here keeps them in step.
/// </summary>
public struct TAttackInformation
{
    public int Money;
    public int Popularity;
    public TAttackInfo[] AttackInfo;
}

public struct TAttackInfo
{
    public string AttackTeam;
    public int Score1;
    public int Score2;
    public int Money;
    public int Popularity;	
}

public struct TGameTeam
{
    public int No;
    public int Score;
    public TGame[] Games;
}

public struct TGame
{
    public int No2;
    public int Score1;
    public int Score2;
}

public struct TStore
{
    public int ID;
    public int Jersey;
}

public struct TBetResult
{
    public TBet[] Bets;
    public int Diamond;
}

public struct TBet
{
    public int Index;
    public int Kind;
    public int Diamond;
    public bool Get;
}

public struct TMaxLogoResult
{
    public int Money;
    public int MaxLogo;
}

public struct TBuyPlayerResult
{
    public int Diamond;
    public int PlayerID;
    public int ItemID;
    public int ItemNum;
    public TPlayerAttribute Player;
    public TItem[] Items;
}

public struct TPlayerLv
{
    public int Index;
    public int Lv;
    public int Exp;
}

/// <summary>
/// PowerCD is DateTime.MinValue in a default-constructed result.
/// </summary>
public struct TGainResult
{
    public int Power;
    public int Index;
    public System.DateTime PowerCD;
}

public struct TTrain
{
    public int AttrIndex;
    public System.DateTime CD;
    public int Timer;
}

public struct TTrainTime
{
    public int Time;
    public int Money;
    public int ScoreMoney;
    public int DiamondCost;
    public int TimeDiamond;
}

/// <summary>
/// CD minus Now gives a TimeSpan; for example, a CD 10 minutes after Now yields 00:10:00, and a CD
/// earlier than Now gives a negative span.
/// </summary>
public struct TTrainResult
{
    public int AttrIndex;
    public DateTime Now;
    public DateTime CD;
    public int Money;
    public int PlayerIndex;
}

public struct TTrainFinishResult
{
    public DateTime Now;
    public int Diamond;
    public int PlayerIndex;
    public TPlayerAttribute Player;

}

public struct TRankPlayer
{
    public int TeamIndex;
    public int PlayerIndex;
    public string FBid;
    public float Value;
}

public struct TUseItemResult
{
    public int PlayerIndex;
    public TPlayerAttribute Player;
    public TItem[] Items;
}


/// <summary>
/// Hands the receiver a success flag together with the WWW object, so the response or error can be
/// read in the same call.
/// </summary>
public delegate void TBooleanWWWObj(bool val, WWW Result);

public delegate IEnumerator OnWaitHttp(WWW www);

public struct TResultBuyPower
{
    public int Diamond;
    public int Power;
    public int PowerBuyCount;
}

/// <summary>
/// A default TItem has ID, Num and Color all set to zero.
/// </summary>
public struct TItem
{
    public int ID;
    public int Num;
    public int Color;
}

public delegate void TIndexObj(int Index);
