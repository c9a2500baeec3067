using UnityEngine;

/// <summary>
/// Widget references for one leaderboard row.
/// </summary>
public class TRankItem
{
	public GameObject Item;
	public UITexture Picture;
	public UILabel Player;
	public UILabel Record;
}

/// <summary>
/// Widget references for one player-store slot.
/// </summary>
public class TStoreItem
{
	public GameObject Picture;
	public GameObject Info;
	public UISprite Button;
	public GameObject Have;
}

/// <summary>
/// Leaderboard kinds, numbered from 1 as the kind buttons are.
/// </summary>
public enum TRankKind
{
	PLAYER_RANK = 1,
	TEAM_RANK = 2,
	FB_RANK = 3,
}

/// <summary>
/// Team leaderboard states, numbered from 1 as the state buttons are; 3 (cup wins) and 4 (PVP wins) are
/// tested as plain numbers.
/// </summary>
public enum TRankState
{
	TEAM_STATE_LV = 1,
	TEAM_STATE_POPULAR = 2,
}
