using UnityEngine;

/// <summary>
/// The "waiting for the server" overlay. It keeps the request that showed it, so that the request can
/// be sent again: from its Resend button after a connection error, or by itself once a checksession
/// reply has renewed an expired session.
/// </summary>
public class UIWaitingHttp : UIBase
{
    private const string UIName = "UIWaitingHttp";

    private string url;
    private TBooleanWWWObj callback;
    private WWWForm form;
    private GameObject buttonResend;
    private string expiredSession;
    private bool waitSession = false;

    private static UIWaitingHttp instance = null;
    public static UIWaitingHttp Get
    {
        get
        {
            if (!instance)
                instance = LoadUI(UIName) as UIWaitingHttp;
            return instance;
        }
    }

    public static bool Visible
    {
        get
        {
            if (instance)
                return instance.gameObject.activeInHierarchy;
            return false;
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
        buttonResend = GameObject.Find("UIWaitingHttp/Resend");
        SetBtnFun("UIWaitingHttp/Resend", OnResend);
    }

    protected override void InitText()
    {
        SetLabel("UIWaitingHttp/Label", TextConst.S(1));
        SetLabel("UIWaitingHttp/Resend/Label", TextConst.S(29));
    }

    public void SaveProtocol(string url, TBooleanWWWObj callback, WWWForm form)
    {
        this.url = url;
        this.callback = callback;
        this.form = form;
        waitSession = false;
        buttonResend.SetActive(false);
        Show(true);
    }

    public void ShowResend()
    {
        buttonResend.SetActive(true);
    }

    public void WaitForCheckSession()
    {
        expiredSession = TeamManager.Team.sessionID;
        waitSession = true;
    }

    public override void Show(bool isShow)
    {
        // While the session is being renewed the overlay stays up; the saved request goes again then.
        if (isShow || !waitSession)
            base.Show(isShow);
    }

    public void OnResend()
    {
        buttonResend.SetActive(false);
        UIController.Get.SendHttp(url, callback, form, true, true);
    }

    protected override void UpdateUI()
    {
        if (waitSession && TeamManager.Team.sessionID != expiredSession)
        {
            waitSession = false;
            UIController.Get.SendHttp(url, callback, form, true, false);
        }
    }
}
