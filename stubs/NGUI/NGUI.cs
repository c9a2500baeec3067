// Replacement for the NGUI toolkit, written from the game's calls: widgets hold their state, UIButton runs
// its onClick list on the OnClick message that NGUI's camera sends to a pressed object, and tweens run for
// their duration on the frames and then run onFinished. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
    public Color effectColor = Color.black;
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName = string.Empty;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIAtlas : MonoBehaviour
{
}

public class UIButton : MonoBehaviour
{
    /// <summary>The button whose onClick list is running.</summary>
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    public Color defaultColor = Color.white;

    private void OnClick()
    {
        if (current == null && enabled)
        {
            current = this;
            EventDelegate.Execute(onClick);
            current = null;
        }
    }
}

public class UIInput : MonoBehaviour
{
    public string value = string.Empty;
}

public class UIToggle : MonoBehaviour
{
    public bool value;
}

public class UISlider : MonoBehaviour
{
    private float current;

    public float value
    {
        get { return current; }
        set { current = Mathf.Clamp(value, 0, 1); }
    }
}

public class UIDraggableCamera : MonoBehaviour
{
}

public class UIDragCamera : MonoBehaviour
{
    public UIDraggableCamera draggableCamera;
}

public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;
}

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;
}

public class EventDelegate
{
    public delegate void Callback();

    private readonly Callback callback;

    public EventDelegate(Callback call)
    {
        callback = call;
    }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate del in list.ToArray())
            del.callback();
    }
}

/// <summary>Plays from its start to its end over duration seconds once PlayForward is called.</summary>
public abstract class UITweener : MonoBehaviour
{
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    public float duration = 1f;
    private float factor;
    private bool playing;

    public void ResetToBeginning()
    {
        factor = 0;
        Sample(0);
    }

    public void PlayForward()
    {
        enabled = true;
        playing = true;
    }

    private void Update()
    {
        if (!playing)
            return;
        factor = Mathf.Clamp(factor + Time.deltaTime / duration, 0, 1);
        Sample(factor);
        if (factor >= 1)
        {
            playing = false;
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }

    protected abstract void Sample(float at);
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void Sample(float at)
    {
        transform.localScale = from + (to - from) * at;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Sample(float at)
    {
        transform.localPosition = from + (to - from) * at;
    }
}
