// The host's part of the game, which Unity's scene and player would do: the scene root that the game's
// scripts expect before UIController.Start, and pressing, typing and reading the screen.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Scene
{
    /// <summary>
    /// UI2D with UIController, UIRoot and UnibillDemo, its two cameras, and the scene objects that
    /// UIController's inspector fields name: the rank view with its kind and state buttons, grid, camera,
    /// Facebook panel and Close button, and the player store with its bid label, their buttons wired to UIController.
    /// </summary>
    public static UIController Build()
    {
        GameObject root = new GameObject("UI2D");
        root.AddComponent<UIRoot>();
        root.AddComponent<UnibillDemo>();
        UIController controller = root.AddComponent<UIController>();
        GameObject.Find("UI2D/2DCamera").GetComponent<Camera>();
        GameObject.Find("UI2D/TopCamera").GetComponent<Camera>();

        controller.UIRank = GameObject.Find("UI2D/UIRank");
        controller.UIRankGrid = GameObject.Find("UI2D/UIRank/Grid");
        GameObject.Find("UI2D/UIRank/RankCamera").GetComponent<UIDraggableCamera>();
        controller.RankItem = Resources.Load("Prefab/UIItems/RankItem", typeof(GameObject)) as GameObject;
        controller.ButtonRankKind = Enumerable.Range(1, 3).Select(i => button("UI2D/UIRank/Kind/" + i, controller.OnRankKind)).ToArray();
        controller.ButtonRankState = Enumerable.Range(1, 5).Select(i => button("UI2D/UIRank/State/" + i, controller.OnRankState)).ToArray();
        foreach (GameObject state in controller.ButtonRankState)
            GameObject.Find("UI2D/UIRank/State/" + state.name + "/Label").GetComponent<UILabel>();
        button("UI2D/UIRank/DayGift", controller.OnDayGift);
        button("UI2D/UIRank/OpenStore", controller.OnOpenStore);
        button("UI2D/UIRank/Close", () => { controller.UIRank.SetActive(false); UIMain.Get.OnBackToMain(); });
        controller.UISocial = GameObject.Find("UI2D/UIRank/UISocial");
        button("UI2D/UIRank/UISocial/Connect", controller.OnAskFBConnect);

        controller.UIStore = GameObject.Find("UI2D/UIStore");
        controller.LabelStoreRate = GameObject.Find("UI2D/UIStore/Rate");
        button("UI2D/UIStore/Increase", controller.OnIncrease);
        button("UI2D/UIStore/Decrease", controller.OnDecrease);
        button("UI2D/UIStore/Close", controller.OnCloseStore);

        controller.UISocial.SetActive(false);
        controller.UIRank.SetActive(false);
        controller.UIStore.SetActive(false);
        return controller;
    }

    private static GameObject button(string path, EventDelegate.Callback handler)
    {
        GameObject obj = GameObject.Find(path);
        obj.GetComponent<UIButton>().onClick.Add(new EventDelegate(handler));
        return obj;
    }

    /// <summary>The object at path ("UIMain/TopLeft/Power", from any object of that first name), or null.</summary>
    public static GameObject Lookup(string path)
    {
        string[] parts = path.Split('/');
        foreach (GameObject start in all().Where(g => g.name == parts[0]))
        {
            Transform found = parts.Length == 1 ? start.transform : start.transform.Find(string.Join("/", parts.Skip(1)));
            if (found != null)
                return found.gameObject;
        }
        return null;
    }

    private static IEnumerable<GameObject> all()
    {
        var queue = new Queue<Transform>(Player.Roots.Select(r => r.transform));
        while (queue.Count > 0)
        {
            Transform t = queue.Dequeue();
            yield return t.gameObject;
            for (int i = 0; i < t.childCount; i++)
                queue.Enqueue(t.GetChild(i));
        }
    }

    /// <summary>Presses the object at path as NGUI's camera does: the OnClick message. False when there is none.</summary>
    public static bool Press(string path)
    {
        GameObject obj = Lookup(path);
        if (obj == null || !obj.activeInHierarchy)
            return false;
        obj.SendMessage("OnClick");
        return true;
    }

    /// <summary>Types text into the UIInput at path. False when there is none.</summary>
    public static bool Type(string path, string text)
    {
        GameObject obj = Lookup(path);
        UIInput input = null;
        if (obj == null || !obj.TryGetComponent(out input))
            return false;
        input.value = text;
        return true;
    }

    /// <summary>The screen: every active label with its path and text, and every active button, in scene order.</summary>
    public static List<string> Screen()
    {
        var lines = new List<string>();
        foreach (Transform root in Player.Roots.Select(r => r.transform))
            describe(root, root.name, lines);
        return lines;
    }

    private static void describe(Transform t, string path, List<string> lines)
    {
        if (!t.gameObject.activeInHierarchy)
            return;
        UILabel label;
        t.gameObject.TryGetComponent(out label);
        bool pressable = t.gameObject.TryGetComponent(out UIButton _);
        if (pressable || (label != null && label.text != string.Empty))
            lines.Add(path + (pressable ? " [button]" : string.Empty) + (label != null ? ": " + label.text.Replace("\n", " ") : string.Empty));
        for (int i = 0; i < t.childCount; i++)
            describe(t.GetChild(i), path + "/" + t.GetChild(i).name, lines);
    }
}
