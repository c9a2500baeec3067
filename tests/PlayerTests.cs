/*
 * Drives the player card opened from the hub's bottom buttons: its attribute, book, star and
 * colour display, its five equipment slots with the equipment list behind each, and the colour and
 * star upgrades. Each test starts from a fresh team and edits the client's copy in
 * TeamManager.Team, often also the server's copy in Game.Account.Team. It then presses UI paths
 * and checks both copies and the shown labels. Refusals come in two kinds: checks the card makes
 * itself show a hint and send no request, while server refusals arrive as a UIMessage and leave
 * both copies unchanged. The equip helper presses the card's slot first, so it needs the card
 * already open.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    /// <summary>
    /// List rows are named by the bag index of the item they show, and each row's button repeats
    /// that index.
    /// </summary>
    const string Card = "UIPlayer/Window/";
    const string List = "UIEquipment/Center/View/Anchor/Offset/";

    // A new device that creates its team (the Netherlands) and sees the hub.
    static void newTeam(string device)
    {
        Game.NewTeam(device);
        // Only the Traditional Chinese table has the card's hints (282 to 287).
        TeamManager.LanguageKind = 3;
    }


    /// <summary>
    /// Returns null when no hint is up, so an assertion against an expected hint fails instead of
    /// matching a label left from an earlier hint.
    /// </summary>
    static string hint()
    {
        return Game.Shown("UI2D/UIHint") ? Game.Label("UIHint/Label") : null;
    }

    // Presses the card's slot and, in the list, the bag item at that index; waits for the answer.
    static void equip(int slot, int item)
    {
        Game.Press(Card + "Item/" + slot);
        Game.Press(List + item + "/" + item);
        // Waits for the list to close and the wait screen to clear, so the next press sees the
        // updated bag and slots.
        Game.Until(() => !UIEquipment.Visible && !UIWaitingHttp.Visible);
    }

    [Fact]
    public void AStarterOpensTheCardWithAttributesBooksStarsColourAndSlots()
    {
        newTeam("card");
        TPlayerAttribute player = TeamManager.Team.Players[1];
        // Star 2 should light star sprites 0 to 2, colour 3 should tint the portrait blue, and
        // item 304 pre-fills slot 3.
        player.Star = 2;
        player.Color = 3;
        player.Books = 30;
        player.Equipments[3] = 304;
        TeamManager.Team.Players[1] = player;
        // The bag is edited so that only some empty slots have a matching item, which decides
        // where the Add marker shows.
        TeamManager.Team.DelItem(4);
        TeamManager.Team.Items[2] = new TItem { ID = 308, Num = 1 };

        Game.Press("UIMain/Bottom/1");

        Assert.True(UIPlayer.Visible);
        // Attributes are recomputed for the edited player so the expected texts include whatever
        // the equipment adds.
        TeamManager.GetAttribute(ref player);
        Assert.Equal(string.Format(TextConst.S(16), player.Attr.Shoot), Game.Label(Card + "PlayerData/Attr/0"));
        Assert.Equal(string.Format(TextConst.S(19), player.Attr.Power), Game.Label(Card + "PlayerData/Attr/3"));
        Assert.Equal(string.Format(TextConst.S(21), player.Attr.Control), Game.Label(Card + "PlayerData/Attr/5"));
        Assert.Equal("1", Game.Label(Card + "PlayerData/Lv"));
        Assert.Equal("30/100", Game.Label(Card + "PlayerData/Books/LabelBook"));
        Assert.Equal(new[] { true, true, true, false, false }, Enumerable.Range(0, 5).Select(i => Game.Shown(Card + "PlayerData/Star/" + i)));
        Assert.Equal(Color.blue, Scene.Lookup(Card + "PlayerData/PlayerPicture/Color").GetComponent<UISprite>().color);
        Assert.Equal("ui_item_304", Scene.Lookup(Card + "Item/3/ItemPic").GetComponent<UISprite>().spriteName);
        Assert.Equal(string.Empty, Game.Label(Card + "Item/3/Label"));
        Assert.False(Game.Shown(Card + "Item/3/Add"));
        for (int i = 0; i < 5; i++)
            if (i != 3)
                Assert.Equal(TextConst.S(240 + i), Game.Label(Card + "Item/" + i + "/Label"));
        // The bag holds a Lv 1 item of kinds 1 and 2, a Lv 10 item of kind 3 and none of kind 5.
        Assert.Equal(new[] { true, true, false, false }, new[] { 0, 1, 2, 4 }.Select(i => Game.Shown(Card + "Item/" + i + "/Add")));

        // Another starter's press shows his card in its place: the slot's starter, not the player of its number.
        TeamManager.Team.TeamStart[0] = 4;
        TeamManager.Team.TeamStart[4] = 0;
        Game.Press("UIMain/Bottom/4");
        Game.Frames(0.1f);
        Assert.True(UIPlayer.Visible);
        // Bottom button 4 now leads to player 0, so the card's numbers must be player 0's.
        TPlayerAttribute first = TeamManager.Team.Players[0];
        TeamManager.GetAttribute(ref first);
        Assert.Equal(string.Format(TextConst.S(16), first.Attr.Shoot), Game.Label(Card + "PlayerData/Attr/0"));
        Assert.Equal(string.Format(TextConst.S(19), first.Attr.Power), Game.Label(Card + "PlayerData/Attr/3"));

        Game.Press(Card + "Exit/Button");
        Game.Frames(0.1f);
        Assert.False(UIPlayer.Visible);
        Assert.True(UIMain.Visible);
        // Closing the card destroys its object rather than only hiding it.
        Assert.Null(Scene.Lookup("UI2D/UIPlayer"));
    }

    [Fact]
    public void ASlotListsTheBagsItemsOfItsKindAndEquipsThePressedOne()
    {
        newTeam("equip");
        TItem pro = new TItem { ID = 309, Num = 1 };
        // The extra item goes into both bags so the client and server lists agree before
        // equipping.
        TeamManager.Team.AddItem(pro);
        Game.Account.Team.AddItem(pro);
        Game.Press("UIMain/Bottom/2");
        TPlayerAttribute player = TeamManager.Team.Players[2];
        TeamManager.GetAttribute(ref player);

        Game.Press(Card + "Item/3");

        Assert.True(UIEquipment.Visible);
        // Row 3 is bag index 3, item 304, with its attribute line formatted with 2; row 5, the
        // bag's item 405, is not listed.
        Assert.Equal(TeamManager.ItemName(304), Game.Label(List + "3/Header/Title"));
        Assert.Equal(string.Format(TextConst.S(223), 2), Game.Label(List + "3/Attr1"));
        Assert.Null(Scene.Lookup(List + "5"));
        Game.Press(List + "3/3");
        Game.Until(() => !UIEquipment.Visible && !UIWaitingHttp.Visible);

        // Equipping moves 304 out of the bag on both sides and into slot 3, and the card's Shoot
        // rises by the 2 the list showed.
        Assert.Equal(new[] { 301, 302, 303, 305, 405, 309 }, TeamManager.Team.Items.Select(i => i.ID));
        Assert.Equal(new[] { 301, 302, 303, 305, 405, 309 }, Game.Account.Team.Items.Select(i => i.ID));
        Assert.Equal(new[] { 0, 0, 0, 304, 0 }, TeamManager.Team.Players[2].Equipments);
        Assert.Equal(new[] { 0, 0, 0, 304, 0 }, Game.Account.Team.Players[2].Equipments);
        Assert.True(UIPlayer.Visible);
        Assert.Equal("ui_item_304", Scene.Lookup(Card + "Item/3/ItemPic").GetComponent<UISprite>().spriteName);
        Assert.Equal(string.Format(TextConst.S(16), player.Attr.Shoot + 2), Game.Label(Card + "PlayerData/Attr/0"));
    }

    [Fact]
    public void AnItemIndexOutsideTheBagSendsNothing()
    {
        newTeam("outside");
        Game.Press("UIMain/Bottom/0");
        Game.Press(Card + "Item/0");
        // Emptying only the client bag after the list has opened leaves row 0 pointing past its
        // end; the press must send no request, leaving the list open and the server's six items
        // and empty slot 0 as they were.
        TeamManager.Team.Items = new TItem[0];

        Game.Press(List + "0/0");
        Game.Frames(1);

        Assert.False(UIWaitingHttp.Visible);
        Assert.True(UIEquipment.Visible);
        Assert.Equal(6, Game.Account.Team.Items.Length);
        Assert.Equal(0, Game.Account.Team.Players[0].Equipments[0]);
    }

    [Fact]
    public void ColourUpgradeNeedsAllFiveSlotsAndEmptiesThem()
    {
        newTeam("colour");
        Game.Press("UIMain/Bottom/0");
        // Always presses row 0; after each equip the bag has lost that item, so row 0 then shows
        // the next piece.
        for (int slot = 0; slot < 4; slot++)
            equip(slot, 0);

        // With slot 4 still empty, the card itself refuses with hint 282 and the server's colour
        // stays 0.
        Game.Press(Card + "Item/Upgrade");
        Assert.Equal(TextConst.S(282), hint());
        Game.Frames(1);
        Assert.False(UIWaitingHttp.Visible);
        Assert.Equal(0, Game.Account.Team.Players[0].Color);

        // A slot that only the card thinks is filled: the server refuses.
        TeamManager.Team.Players[0].Equipments[4] = 305;
        Game.Press(Card + "Item/Upgrade");
        Game.Until(() => Game.Shown("UI2D/UIMessage"));
        Assert.Equal("The player needs all five pieces of equipment.", Game.Label("UIMessage/Window/Message"));
        Assert.Equal(0, TeamManager.Team.Players[0].Color);
        Assert.Equal(0, Game.Account.Team.Players[0].Color);
        // The local slot is emptied again so that client and server agree before the real equip.
        TeamManager.Team.Players[0].Equipments[4] = 0;
        Game.Press("UIMessage/Window/OK");

        equip(4, 0);
        Game.Press(Card + "Item/Upgrade");
        // Five filled slots raise colour 0 to 1, empty every slot on both sides, tint the portrait
        // green and return each slot to its name and a blank picture.
        Game.Until(() => TeamManager.Team.Players[0].Color == 1 && !UIWaitingHttp.Visible);

        Assert.Equal(1, Game.Account.Team.Players[0].Color);
        Assert.Equal(new int[5], Game.Account.Team.Players[0].Equipments);
        Assert.Equal(new int[5], TeamManager.Team.Players[0].Equipments);
        Assert.Equal(Color.green, Scene.Lookup(Card + "PlayerData/PlayerPicture/Color").GetComponent<UISprite>().color);
        for (int i = 0; i < 5; i++)
        {
            Assert.Equal(TextConst.S(240 + i), Game.Label(Card + "Item/" + i + "/Label"));
            Assert.Equal(string.Empty, Scene.Lookup(Card + "Item/" + i + "/ItemPic").GetComponent<UISprite>().spriteName);
        }

        // Colour 9 with all five slots filled is refused on the card with hint 283, and the server
        // keeps colour 1.
        TeamManager.Team.Players[0].Color = 9;
        TeamManager.Team.Players[0].Equipments = new[] { 301, 302, 303, 304, 305 };
        Game.Press(Card + "Item/Upgrade");
        Assert.Equal(TextConst.S(283), hint());
        Game.Frames(1);
        Assert.False(UIWaitingHttp.Visible);
        Assert.Equal(1, Game.Account.Team.Players[0].Color);
    }

    [Fact]
    public void StarUpgradeSpendsTheBooksTheServerAgreesTo()
    {
        newTeam("star");
        Game.Press("UIMain/Bottom/4");
        int star = TeamManager.Team.Players[4].Star;
        // Books needed for the next star, taken from the same table the card's label uses.
        int need = GameConst.GetUpgradeStarCount(star, 1);

        // With no books the card answers with hint 287.
        Game.Press(Card + "PlayerData/Books/Upgrade");
        Assert.Equal(TextConst.S(287), hint());

        // Both copies get need + 5 books so the server agrees; the upgrade spends need, leaves 5,
        // and the label then shows the requirement for the following star.
        TeamManager.Team.Players[4].Books = need + 5;
        Game.Account.Team.Players[4].Books = need + 5;
        Game.Press(Card + "PlayerData/Books/Upgrade");
        Game.Until(() => TeamManager.Team.Players[4].Star == star + 1 && !UIWaitingHttp.Visible);

        Assert.Equal(5, TeamManager.Team.Players[4].Books);
        Assert.Equal(5, Game.Account.Team.Players[4].Books);
        Assert.Equal(star + 1, Game.Account.Team.Players[4].Star);
        Assert.Equal("5/" + GameConst.GetUpgradeStarCount(star + 1, 1), Game.Label(Card + "PlayerData/Books/LabelBook"));
        Assert.True(Game.Shown(Card + "PlayerData/Star/" + (star + 1)));

        // Books the server does not know of: it refuses, and the card stays as it was.
        TeamManager.Team.Players[4].Books = 500;
        Game.Press(Card + "PlayerData/Books/Upgrade");
        Game.Until(() => Game.Shown("UI2D/UIMessage"));
        Assert.Equal("The player has too few books.", Game.Label("UIMessage/Window/Message"));
        Assert.Equal(star + 1, TeamManager.Team.Players[4].Star);
        Assert.Equal(star + 1, Game.Account.Team.Players[4].Star);

        // Star 4 already lights sprites 0 to 4, all five, and the card answers with hint 286.
        TeamManager.Team.Players[4].Star = 4;
        Game.Press(Card + "PlayerData/Books/Upgrade");
        Assert.Equal(TextConst.S(286), hint());
    }
}
