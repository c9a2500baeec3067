/// <summary>
/// Holds fixed game limits and two star-count tables that are read only through
/// GetUpgradeStarCount.
/// </summary>
public static class GameConst
{
	public const int Diamond_Power = 50;//1鑽:50體
	public const int Value_BuyPower = 120;//以鑽購買體力上限時，代表增加的體力數
	public const int Max_BuyPowerCount = 10;
	public const int Max_StageStar = 3;
	public const int Max_FightCount = 3;
	public const int Max_ItemColor = 3;
	public const int Max_PlayerColor = 9;
	public const int Max_PlayerStar = 4;
	static int[] Star_UpgradeCount = new int[]{20,50,100,150,200};
	static int[] Star_GetCount = new int[]{10,30,80,130,180,230};
	/// <summary>
	/// An lv of 0 reads Star_GetCount and any other lv reads Star_UpgradeCount; a star outside the
	/// table gives 0. For example, star 2 gives 80 at lv 0 and 100 otherwise, while star 5 gives 0
	/// at lv 1.
	/// </summary>
	public static int GetUpgradeStarCount(int star,int lv)
	{
		if(lv==0)
		{
			if(star>=0 && star<Star_GetCount.Length)
				return Star_GetCount[star];
			return 0;
		}
		if(star>=0 && star<Star_UpgradeCount.Length)
			return Star_UpgradeCount[star];
		return 0;
	}
}
