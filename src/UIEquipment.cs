/*
 * Lists the team's items that can be equipped on one player and sends the chosen item to the
 * server. InitEquipment, given an item kind and a player index, remembers the player and builds
 * one card for each owned item of that kind whose level does not exceed the player's. Each card's
 * Item button is renamed to that item's index in Team.Items. OnEquipment reads the index back from
 * the clicked button and posts it with the remembered player index. waitEquipment applies the
 * server's reply to the team's items and players, then refreshes UIPlayer if it is showing.
 */
using UnityEngine;
using Newtonsoft.Json;

public class UIEquipment : UIBase
{
    const string UIName = "UIEquipment";
    GameObject offsetObject;
    GameObject viewEquipment;
    public UIDraggableCamera cameraEquipment;
    /// <summary>
    /// Index into Team.Players set by InitEquipment; it stays -1 until then, and OnEquipment posts
    /// it as is.
    /// </summary>
    int playerIndex = -1;

    static UIEquipment instance = null;
    public static UIEquipment Get
    {
        get
        {
            if (!instance)
                instance = LoadUI(UIName) as UIEquipment;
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
        {
            if (isShow == false)
                RemoveUI(UIName);
            else
                instance.Show(isShow);
        }
        else if (isShow == true)
            Get.Show(isShow);
    }

    protected override void InitCom()
    {
        SetBtnFun("UIEquipment/Center/Exit/Button", OnExit);
        viewEquipment = GameObject.Find("UIEquipment/Center/View");
        offsetObject = GameObject.Find("UIEquipment/Center/View/Anchor/Offset");
        cameraEquipment = GameObject.Find("UIEquipment/Center/View/Camera").GetComponent<UIDraggableCamera>();
    }

    public void OnExit(){UIShow(false);}

    public void InitEquipment(int kind,int index)
    {
        UIShow(true);
        // An index outside Team.Players still shows the window but builds no cards and leaves
        // playerIndex unchanged.
        if (index >= 0 && index < TeamManager.Team.Players.Length)
        {
            playerIndex = index;
            GameObject obj=Resources.Load("Prefab/UIItems/ItemEquipment") as GameObject;
            if (obj)
            {
                int nLv=TeamManager.Team.Players[index].Lv;
                for (int j = 0; j < TeamManager.Team.Items.Length; j++)
                {
                    int id = TeamManager.Team.Items[j].ID;
                    if (TeamManager.DItems.ContainsKey(id))
                    {
                        if (TeamManager.DItems[id].Kind == kind)
                        {
                            // Example: for a player at level 5, items of the requested kind at
                            // level 5 or lower get cards, and a level 6 item is skipped.
                            if (TeamManager.DItems[id].Lv <= nLv)
                            {
                                GameObject item = GameObject.Instantiate(obj, Vector3.zero, Quaternion.identity) as GameObject;
                                // The card root is named by the item's position j in Team.Items.
                                // The path lookups below run while the card is still a root
                                // object, so cardName + "/Item" finds this card; they must come
                                // before it is parented at the end.
                                string cardName = j.ToString();
                                item.name = cardName;
                                SetBtnFun(cardName+"/Item", OnEquipment);
                                GameObject.Find(cardName + "/Item").GetComponent<UIDragCamera>().draggableCamera = cameraEquipment;
                                GameObject.Find(cardName + "/Header/Title").GetComponent<UILabel>().text = TeamManager.ItemName(id);
                                TextureManager.SetItemPic(GameObject.Find(cardName + "/Item/ItemPic").GetComponent<UISprite>(),id);
                                GameObject.Find(cardName + "/Item/Color").GetComponent<UISprite>().color = TeamManager.GetItemColor(TeamManager.Team.Items[j].Color);
                                GameObject.Find(cardName + "/Attr1").GetComponent<UILabel>().text = TeamManager.GetItemEffectText(TeamManager.DItems[id].Effect, TeamManager.DItems[id].Value);
                                GameObject.Find(cardName + "/Attr2").GetComponent<UILabel>().text = TeamManager.GetItemEffectText(TeamManager.DItems[id].Effect2, TeamManager.DItems[id].Value2);
                                // Renaming the Item child to j lets OnEquipment parse the item
                                // index from UIButton.current.name; this rename must follow every
                                // lookup that uses the Item path.
                                GameObject.Find(cardName + "/Item").name = j.ToString();
                                item.transform.parent = offsetObject.transform;
                                item.transform.localScale = Vector3.one;
                            }
                        }     
                    }
                }
            }
        }
    }

    public void waitEquipment(bool ok, WWW www)
    {
        if (ok==true)
        {
            UIShow(false);
            TOpenGemResult result = (TOpenGemResult)JsonConvert.DeserializeObject(www.text,typeof(TOpenGemResult));
            // When Del is 0 the item at DelIndex is removed from the team; otherwise the item at
            // DelIndex is replaced by the returned item.
            if (result.Del == 0)
            {
                TeamManager.Team.DelItem(result.DelIndex);
            }
            else
            {
                TeamManager.Team.Items[result.DelIndex] = result.Item;
            }
            
            // The returned player replaces the entry at PlayerIndex only when that index is in
            // range, and the player screen is refreshed only if it is visible.
            if (result.PlayerIndex >= 0 && result.PlayerIndex < TeamManager.Team.Players.Length)
            {
                TeamManager.Team.Players[result.PlayerIndex] = result.Player;
                if (UIPlayer.Visible)
                    UIPlayer.Get.SelectPlayer(result.PlayerIndex);
            }
        }
    }

    public void OnEquipment()
    {
        int nItemIndex = -1;
        // The button name is the item's index in Team.Items, set by InitEquipment; the range check
        // limits the post to existing items.
        int.TryParse(UIButton.current.name, out nItemIndex);
        if (nItemIndex >= 0 && nItemIndex<TeamManager.Team.Items.Length)
        {
            WWWForm form = new WWWForm();
            form.AddField("ItemIndex", nItemIndex);
            form.AddField("PlayerIndex", playerIndex);
            UIController.Get.SendHttp("http://api.game.example/useitem", new TBooleanWWWObj(waitEquipment), form, true, false);
        }
    }
}
