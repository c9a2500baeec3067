using System;
using UnityEngine;

/// <summary>
/// Base of the game's screens. A screen is a prefab under Prefab/UI named after the screen; LoadUI puts
/// it under UI2D and adds the screen class of that name. With Fade, Show scales the screen in or out
/// over FadeTime seconds before OnFinishMove runs; without it, OnFinishMove runs at once.
/// </summary>
public class UIBase : MonoBehaviour
{
    private const float FadeTime = 0.3f;

    public bool Fade = false;
    private float moveTime = -1;
    private bool moveShow;

    protected static UIBase LoadUI(string uiName)
    {
        GameObject prefab = Resources.Load("Prefab/UI/" + uiName, typeof(GameObject)) as GameObject;
        GameObject obj = Instantiate(prefab) as GameObject;
        obj.name = uiName;
        obj.transform.parent = GameObject.Find("UI2D").transform;
        UIBase ui = obj.AddComponent(Type.GetType(uiName)) as UIBase;
        ui.InitCom();
        ui.InitText();
        return ui;
    }

    /// <summary>
    /// Destroys the loaded screen at once; its instance then tests false and Get loads it again.
    /// </summary>
    protected static void RemoveUI(string uiName)
    {
        GameObject obj = GameObject.Find("UI2D/" + uiName);
        obj.SetActive(false);
        DestroyImmediate(obj);
    }

    protected static void SetBtnFun(string path, EventDelegate.Callback callBack)
    {
        SetBtnFun(GameObject.Find(path).GetComponent<UIButton>(), callBack);
    }

    protected static void SetBtnFun(UIButton button, EventDelegate.Callback callBack)
    {
        button.onClick.Add(new EventDelegate(callBack));
    }

    protected static void SetLabel(string path, string text)
    {
        GameObject.Find(path).GetComponent<UILabel>().text = text;
    }

    protected virtual void InitCom()
    {
    }

    protected virtual void InitText()
    {
    }

    protected virtual void UpdateUI()
    {
    }

    protected virtual void OnFinishMove(bool isShow)
    {
    }

    public virtual void Show(bool isShow)
    {
        if (Fade && (isShow || gameObject.activeInHierarchy))
        {
            gameObject.SetActive(true);
            moveShow = isShow;
            moveTime = 0;
        }
        else
        {
            gameObject.SetActive(isShow);
            OnFinishMove(isShow);
        }
    }

    private void Update()
    {
        if (moveTime >= 0)
        {
            moveTime = Math.Min(moveTime + Time.deltaTime, FadeTime);
            float scale = moveShow ? moveTime / FadeTime : 1 - moveTime / FadeTime;
            transform.localScale = new Vector3(scale, scale, 1);
            if (moveTime >= FadeTime)
            {
                moveTime = -1;
                gameObject.SetActive(moveShow);
                OnFinishMove(moveShow);
            }
        }
        UpdateUI();
    }
}
