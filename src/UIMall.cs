/*
 * Runs the store window: slots 0 to 4 sell diamonds through UIController, and slots 5 to 7 sell
 * money priced from the team's money cap. OnOpenMall shows the window and starts a coroutine that,
 * at the end of the frame, writes the money amounts and diamond prices, hides money slots with
 * nothing to sell, and toggles the gift hint from achievement 1. Buying money reads the amount
 * back from its label, checks diamonds, asks for confirmation, posts the amount, and applies the
 * returned totals before refreshing UIMain. Closing returns to the lobby through
 * UIMain.OnBackToMain.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

public class UIMall : UIBase {
	private const string UIName = "UIMall";
	private static UIMall instance = null;
	
	private GameObject 				StoreView;
	public UIDraggableCamera 		MallCamera;
	public GameObject 				UIGiftHint;	
	public GameObject[]				UIMallMoney = new GameObject[8];
	/// <summary>
	/// Row r belongs to money slot 5+r. Column 0 is the amount label, and column 1 is the diamond
	/// price label.
	/// </summary>
	public GameObject[,]			LabelMallAy = new GameObject[3,2];

	/// <summary>
	/// Holds the chosen amount from DoAskBuyMoney until the confirmation callback sends it.
	/// </summary>
	private int						buyMoney;
	
	
	private IEnumerator waitUIReset() {
		yield return new WaitForEndOfFrame();
		int max = TeamManager.MaxMoney();
		int money3 = max - TeamManager.Team.Money;
		// With a cap of 1000 and 300 money, the three offers are 100, 500 and 700. A cap of 15
		// rounds up to 2 and 8.
		int money1 = Mathf.CeilToInt( max / 10.0f );
		int money2 = Mathf.CeilToInt( max / 2.0f );
		
		// The money slots are hidden first, and each is shown again only if its amount is above
		// zero, so a full purse hides slot 7.
		for (int i = 5; i < UIMallMoney.Length; i++)
			UIMallMoney[i].SetActive(false);
		
		int[] moneys = new int[]{money1, money2, money3};
		for (int i = 0; i < moneys.Length; i++) {
			LabelMallAy[i, 0].GetComponent<UILabel>().text = moneys[i].ToString();
			LabelMallAy[i, 1].GetComponent<UILabel>().text = TeamManager.ComputeMoneyDiamond(moneys[i]).ToString();
			UIMallMoney[5+i].SetActive(moneys[i] > 0);
		}
		
		StoreView.SetActive(false);
		StoreView.SetActive(true);
		
		if (!TeamManager.CheckAchievement(1))
			UIGiftHint.SetActive(true);
		else UIGiftHint.SetActive(false);
	}
	
	public static void UIShow(bool isShow) {
		// Hiding acts only on an existing instance, while showing creates one through Get if
		// needed.
		if (instance) instance.Show(isShow);
		else if (isShow) Get.Show(isShow);
	}
	public static UIMall Get {
		get {
			if (!instance) instance = LoadUI(UIName) as UIMall;
			return instance;
		}
	}
	public static bool Visible { get { return instance ? instance.gameObject.activeInHierarchy : false; } }
	
	protected override void InitCom() {
		
	SetBtnFun("UIMall/Window/Close", OnCloseMall);
		
		StoreView  	  	=  GameObject.Find ("UIMall/Window/StoreView");
		MallCamera 	  	=  GameObject.Find ("UIMall/Window/StoreView/MallCamera").GetComponent<UIDraggableCamera>();
		UIGiftHint 		=  GameObject.Find ("UIMall/Window/GiftHint");
		
		for (int i = 0; i < UIMallMoney.Length; i++) {
			UIMallMoney[i] = GameObject.Find("UIMall/Window/StoreView/Anchor/StoreOffset/" + i.ToString());
			
			if ( i < 5 )
				SetBtnFun("UIMall/Window/StoreView/Anchor/StoreOffset/" + i.ToString(), 
						  UIController.Get.OnBuyDiamond);
			else SetBtnFun("UIMall/Window/StoreView/Anchor/StoreOffset/" + i.ToString(), 
						   DoAskBuyMoney);
		}
		
		for (int i = 0; i < LabelMallAy.GetLength(0); i++) {
			LabelMallAy[i, 0] = GameObject.Find("UIMall/Window/StoreView/Anchor/StoreOffset/" + (5+i).ToString()+"/Info");
			LabelMallAy[i, 1] = GameObject.Find("UIMall/Window/StoreView/Anchor/StoreOffset/" + (5+i).ToString()+"/Price");
		}
			
		Fade = true;
	}
	
	protected override void InitText() {
		GameObject.Find ("UIMall/Window/GiftHint").GetComponent<UILabel>().text = string.Empty;
		
		GameObject.Find ("UIMall/Window/Title").GetComponent<UILabel>().text = TextConst.S(270);
		
		for (int i = 0 ; i < UIMallMoney.Length ; i++ ) {
			GameObject.Find(string.Format("UIMall/Window/StoreView/Anchor/StoreOffset/{0}/Name",i))
					  .GetComponent<UILabel>().text = TextConst.S(255+i);
		}
	}


	protected override void OnFinishMove (bool isShow)
	{
		
		if (isShow){
			// The drag camera is switched on only once the show animation finishes, and it is
			// never switched off here.
			MallCamera.enabled = true;
		}
	}
	
	//購買金錢的程式
	public void DoAskBuyMoney(){
		
		// The slot comes from the button name, and slots 5 to 7 map to rows 0 to 2. The amount is
		// read from the label written by waitUIReset, and its price is computed again from it.
		int slot = int.Parse(UIButton.current.name);
		buyMoney		=	int.Parse(LabelMallAy[slot-5,0].GetComponent<UILabel>().text);
		int buyDiamond 	= 	TeamManager.ComputeMoneyDiamond(buyMoney);
		
		// The dialog opens only for a positive price the team can afford, and every other case
		// shows the red hint.
		if(buyDiamond>0&&TeamManager.Team.Diamond>=buyDiamond){
			UIDialog.Get.ShowDialog(TextConst.S(246), 
									string.Format(TextConst.S(127), buyMoney),
							   		new HandleAsk(askBuyMoney), 
									1, 
									buyDiamond);
		} else {
			UIHint.Get.ShowHint(TextConst.S(117), Color.red);
		}
	}
	
	//確認後執行的購買程式
	public void askBuyMoney(bool flag){
		
		if (flag) {
			
			WWWForm			 form        =  new WWWForm();
							 // Only the amount is posted, and the reply carries the new diamond
							 // and money totals.
							 form.AddField("Money",buyMoney);
			UIController.Get.SendHttp("http://game-server.example/buymoney", new TBooleanWWWObj(waitBuyMoney), form, true);
		}
	}
	
	
	//等待結果戳回來
	private void waitBuyMoney (bool Value , WWW www) {
		
		if (Value){
			try{
				// An empty reply is ignored. A parse or update failure is shown in a message box
				// titled S(116).
				if (!string.IsNullOrEmpty (www.text)){
					 
					TDayGiftResult result = (TDayGiftResult)JsonConvert.DeserializeObject(www.text, typeof(TDayGiftResult));
					TeamManager.SetTeamDiamond(result.Diamond);
					TeamManager.SetTeamMoney(result.Money);
					
					UIMain.Get.ResetTeamInformation();
				}
			} catch(Exception e) {
					   UIMessage .Get   .	   ShowMessage(TextConst.S(116), e.Message);
			}
		}
	}

	//顯示商城
	public void OnOpenMall(){
		Show(true);
		// The coroutine fills the offers after the window has been shown.
		StartCoroutine(waitUIReset());
		UIMain.Get.ShowPlayerInfo(false);
	}
	public void OnCloseMall(){
		Show(false);
		// Hands control back to the lobby, which reshows the main screen and rebuilds the player
		// models.
		UIMain.Get.OnBackToMain();
	}
}
