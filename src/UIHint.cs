/*
 * Shows one hint label in a given text and colour and hides it after ShowTime seconds, counting
 * down by each frame's Time.deltaTime in UpdateUI; Get loads the shared instance on first use.
 */
using UnityEngine;

/// <summary>
/// A brief hint: the text in its colour for a few seconds.
/// </summary>
public class UIHint : UIBase
{
    private const string UIName = "UIHint";
    private const float ShowTime = 3f;

    private UILabel labelHint;
    private float leftTime;

    private static UIHint instance = null;
    public static UIHint Get
    {
        get
        {
            if (!instance)
                instance = LoadUI(UIName) as UIHint;
            return instance;
        }
    }

    protected override void InitCom()
    {
        labelHint = GameObject.Find("UIHint/Label").GetComponent<UILabel>();
    }

    public void ShowHint(string text, Color color)
    {
        Show(true);
        labelHint.text = text;
        labelHint.color = color;
        // A new hint restarts the full three seconds and replaces any hint still showing.
        leftTime = ShowTime;
    }

    protected override void UpdateUI()
    {
        leftTime -= Time.deltaTime;
        if (leftTime <= 0)
            Show(false);
    }
}
