/*
 * Shows a dialog for entering a team name and checks its length locally before posting it. On a
 * successful reply the window hides, and the server's returned text becomes the team name in
 * TeamManager and on the main screen label. The window is a lazily loaded singleton; UIShow(false)
 * removes the UI entirely, while the Close button only hides it.
 */
using UnityEngine;

public class UITeamName : UIBase
{
	private const string UIName = "UITeamName";

	#region Instance
	private static UITeamName instance = null;
	public static UITeamName Get
	{
		get
		{
			if (!instance)
			{
				instance = UIBase.LoadUI(UIName) as UITeamName;
			}
			return instance;
		}
	}

	public static void UIShow(bool isShow)
	{
		// Hiding removes an existing instance through RemoveUI. When no instance exists, showing
		// loads one, and hiding does nothing.
		if (instance)
		{
			if (!isShow)
				UIBase.RemoveUI(UIName);
			else
				instance.Show(isShow);
		}
		else
		{
			if (isShow)
				Get.Show(isShow);
		}
	}
	#endregion

	#region 介面物件
	public GameObject LabelTeamNameMessage;
	public UIInput EditTeamName;
	#endregion

	protected override void InitCom()
	{
		LabelTeamNameMessage = GameObject.Find("UITeamName/Window/Message");
		EditTeamName = GameObject.Find("UITeamName/Window/TeamNameEdit").GetComponent<UIInput>();
		UIBase.SetBtnFun("UITeamName/Window/Finish", OnTeamName);
		UIBase.SetBtnFun("UITeamName/Window/Close", CloseUI);
	}
	protected override void InitText()
	{
		UIBase.SetLabel("UITeamName/Window/Finish/Label", TextConst.S(162));
		UIBase.SetLabel("UITeamName/Window/Close/Label", TextConst.S(163));
		UIBase.SetLabel("UITeamName/Window/Title", TextConst.S(276));
		UIBase.SetLabel("UITeamName/Window/TeamNameEdit/Name", TextConst.S(277));
	}
	public void CloseUI()
	{
		Show(false);
	}
	public void OnTeamName()
	{
		string teamname = EditTeamName.value;
		if (!string.IsNullOrEmpty(teamname))
		{
			// Length counts UTF-16 code units, so a name must have 2 to 20 of them.
			if (teamname.Length >= 2 && teamname.Length <= 20)
			{
				WWWForm param = new WWWForm();
				param.AddField("TeamName", teamname);
				UIController.Get.SendHttp("http://wos.talvivan.com.tw/teamname", new TBooleanWWWObj(waitTeamName), param, true, false);
			}
			else
			{
				UIMessage.Get.ShowMessage(TextConst.S(112), TextConst.S(99));// 名字錯誤 名字長度2-20個字
			}
		}
		else
		{
			UIMessage.Get.ShowMessage(TextConst.S(112), TextConst.S(98));// 名字錯誤 尚未輸入名字
		}
	}
	public void waitTeamName(bool Value, WWW www)
	{
		if (Value)
		{
			Show(false);
			// Stores the reply body as the name, not the typed value.
			TeamManager.Team.TeamName = www.text;
			UIMain.Get.LabelTeamName.text = www.text;
		}
	}
}
