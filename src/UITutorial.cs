/*
 * Shows one tutorial line in a bubble: ShowTutorial looks up key id*100+line in
 * TeamManager.DTutorial, sets the text and places the window at the object named by the entry's
 * UIpath. Pressing the window calls OnNext for the following line, and a missing key or isShow
 * false hides the bubble.
 */
using UnityEngine;

/// <summary>
/// Tutorial bubble: shows line `line` of tutorial `id` (TeamManager.TutorialText(id*100+line)) beside
/// the object at the tutorial's UIpath; a press shows the next line, or closes it after the last.
/// </summary>
public class UITutorial : UIBase
{
    private const string UIName = "UITutorial";

    private GameObject window;
    private UILabel labelText;
    private int tutorialId;
    private int tutorialLine;

    private static UITutorial instance = null;
    public static UITutorial Get
    {
        get
        {
            if (!instance)
                instance = LoadUI(UIName) as UITutorial;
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
        window = GameObject.Find("UITutorial/Window");
        labelText = GameObject.Find("UITutorial/Window/Text").GetComponent<UILabel>();
        SetBtnFun("UITutorial/Window", OnNext);
    }

    public void ShowTutorial(int id, int line, bool isShow)
    {
        tutorialId = id;
        tutorialLine = line;
        int key = id * 100 + line;
        if (isShow && TeamManager.DTutorial.ContainsKey(key))
        {
            Show(true);
            TTutorial tutorial = TeamManager.DTutorial[key];
            labelText.text = TeamManager.TutorialText(key);
            if (!string.IsNullOrEmpty(tutorial.UIpath))
            {
                window.transform.position = GameObject.Find(tutorial.UIpath).transform.position;
                // The window first takes the target's world position, then the offset is added to
                // its local position, so Offsetx and Offsety are in the parent's local units.
                window.transform.localPosition = window.transform.localPosition + new Vector3(tutorial.Offsetx, tutorial.Offsety, 0);
            }
        }
        else
        {
            Show(false);
        }
    }

    public void OnNext()
    {
        ShowTutorial(tutorialId, tutorialLine + 1, true);
    }
}
