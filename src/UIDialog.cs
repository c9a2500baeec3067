/*
 * Shows a yes/no message with a title and text and reports the choice to a HandleAsk callback.
 * ShowDialog stores the callback and displays the window. Either Mode1 button leads to OnDialog,
 * which hides the window first and then calls the stored callback with the answer.
 */
using UnityEngine;

public class UIDialog : UIBase
{
    const string UIName = "UIDialog";

    HandleAsk HandleDialog;
    TIndexObj Handlefun;

    GameObject ButtonDialogExit;
    UILabel LabelTitle;
    UILabel LabelDialog;
    UILabel LabelDialogDiamond;
    UILabel LabelUseDiamond;
    UILabel LabelUseItem;
    GameObject[] ModeAy = new GameObject[3];
    int tempItemIndex = -1;

    static UIDialog instance = null;
    public static void UIShow(bool isShow)
    {
        if (instance)
        {
            if (isShow == false)
                RemoveUI(UIName);
            else
                instance.Show(isShow);
        }
        else if (isShow == true)
            Get.Show(isShow);
    }
    public static UIDialog Get
    {
        get
        {
            if (!instance)
                instance = LoadUI(UIName) as UIDialog;
            return instance;
        }
    }

    protected override void InitCom()
    {
        ModeAy[0] = GameObject.Find("UIDialog/Window/Mode1");
        LabelTitle = GameObject.Find("UIDialog/Window/Header/Title").GetComponent<UILabel>();
        LabelDialog = GameObject.Find("UIDialog/Window/LabelDialog").GetComponent<UILabel>();

        SetBtnFun("UIDialog/Window/Mode1/Yes", OnDialog);
        SetBtnFun("UIDialog/Window/Mode1/No", OnDialog);
    }

    protected override void InitText()
    {
        SetLabel("UIDialog/Window/Mode1/Yes/Label", TextConst.S(162));
        SetLabel("UIDialog/Window/Mode1/No/Label", TextConst.S(163));
    }

    public void ShowDialog(string title, string text, HandleAsk func,int kind=0,int diamond=0)
    {
        Show(true);
        LabelTitle.text = title;
        LabelDialog.text = text;
        // The callback stays stored after OnDialog runs, until the next ShowDialog replaces it.
        HandleDialog = func;
    }
    public void OnExit()
    {
        Show(false);
    }
    public void OnDialog()
    {
        Show(false);
        if (HandleDialog != null)
        {
            // The answer comes from the clicked button's name: Yes or Buy count as true, and any
            // other name, such as No, counts as false.
            if (UIButton.current.name == "Yes" || UIButton.current.name == "Buy")
                HandleDialog(true);
            else
                HandleDialog(false);
        }
    }
}
