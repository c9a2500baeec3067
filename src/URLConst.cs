/*
 * Builds each server endpoint address as a compile-time constant by appending a path to one shared
 * base address. The class also holds a version label and a store page link. Callers read these
 * members directly, and no state or call order is involved.
 */
using System;
public static class URLConst
{
	/// <summary>
	/// The base ends in a slash, so each endpoint path below is appended without a leading one.
	/// Changing this value moves every endpoint at once; for example, StageStart resolves to this
	/// base followed by pvestart.
	/// </summary>
	const string domain = "https://server.futsal.example/";
	public const string VersionText = "Futsal 1.4.0";
	/**回傳最低版本號碼,要跳轉到哪個網站*/
	public const string Version = domain + "version";
	/**檢查session id是否過期**/
	public const string CheckSession = domain + "checksession";
	/**取得玩家資料*/
	public const string DeviceLogin = domain + "devicelogin";
	/**綁定facebook帳號*/
	public const string LinkFB = domain + "linkfb";
	/**新增角色**/
	public const string CreateRole = domain + "createrole";
	/**變更國籍*/
	public const string ChangeCountry = domain + "changecountry";
	/**進到下一個賽季,驗證一下是否可以。刷新聯賽需要的經驗值,*/
	public const string NextSeason = domain + "nextseason";
	/**入隊考試失敗,重新刷 賽季跟pvp排行*/
	public const string ResetSeason = domain + "resetseason";
	/**修改隊名*/
	public const string TeamName = domain + "teamname";
	/**參加lock in會長賭盤的注數和紅利*/
	public const string Bet = domain + "bet";
	/**領取獎勵*/
	public const string BetAward = domain + "betaward";
	/**取得關卡資訊,開始pvp*/
	public const string PVPStart = domain + "pvpstart";
	/**準備PVP結束*/
	public const string PVPEnd = domain + "pvpend";
	/**取得關卡資訊,開始比賽*/
	public const string StageStart = domain + "pvestart";
	/**準備關卡結束*/
	public const string StageEnd = domain + "pveend";
	/**領取體力*/
	public const string GainPower = domain + "gainpower";
	/**更新賽季/pvp/gp排行榜*/
	public const string Rank = domain + "rank";
	/**每日all her領取*/
	public const string DayGift = domain + "daygift";
	/**更新facebook好友有無熟到過某關*/
	public const string FBRank = domain + "fbrank";
	/**使用道具*/
	public const string UseItem = domain + "useitem";
	/**使用eat升穫球員顏色*/
	public const string PlayerColorUpgrade = domain + "playercolorupgrade";
	/**使用money升級球員*/
	public const string PlayerStarUpgrade = domain + "playerstarupgrade";
	/**使用eat升穫 突破 道具*/
	public const string ItemColorUpgrade = domain + "itemcolorupgrade";
	/**以鑽購買金錢*/
	public const string BuyMoney = domain + "buymoney";
	/**以鑽購買體力*/
	public const string BuyPower = domain + "buypower";
	/**購買鑽石*/
	public const string BuyDiamond = domain + "buydiamond";
	/**連線池*/
	public const string Polling = domain + "polling";
	
	/// <summary>
	/// Unlike the other members, this is a static field rather than a const, so it is assigned at
	/// type initialization and can be reassigned at runtime.
	/// </summary>
	public static string GooglePlay = "https://play.google.com/store/apps/details?id=com.example.futsal";
}
