/*
 * A message box with a title, a text and an OK button: ShowMessage hides the HTTP waiting overlay,
 * then shows the box and fills its labels, and OK hides it again. Get loads the shared instance on
 * first use, while UIShow loads it only when asked to show.
 */
using UnityEngine;

/// <summary>
/// Message box with a title and a text; it takes the waiting overlay's place, and OK closes it.
/// </summary>
public class UIMessage : UIBase
{
    private const string UIName = "UIMessage";

    private UILabel labelTitle;
    private UILabel labelMessage;

    private static UIMessage instance = null;
    public static UIMessage Get
    {
        get
        {
            if (!instance)
                instance = LoadUI(UIName) as UIMessage;
            return instance;
        }
    }

    public static void UIShow(bool isShow)
    {
        if (instance)
            instance.Show(isShow);
        else if (isShow)
            Get.Show(isShow);
    }

    protected override void InitCom()
    {
        labelTitle = GameObject.Find("UIMessage/Window/Title").GetComponent<UILabel>();
        labelMessage = GameObject.Find("UIMessage/Window/Message").GetComponent<UILabel>();
        SetBtnFun("UIMessage/Window/OK", OnOK);
    }

    protected override void InitText()
    {
        SetLabel("UIMessage/Window/OK/Label", TextConst.S(162));
    }

    public void ShowMessage(string title, string message)
    {
        UIWaitingHttp.UIShow(false);
        Show(true);
        // A null title shows as an empty title, while the message is set as given.
        labelTitle.text = title ?? string.Empty;
        labelMessage.text = message;
    }

    public void OnOK()
    {
        Show(false);
    }
}
