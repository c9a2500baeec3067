/*
 * Checks the team window opened from the hub's Setting button: the item bag with its cells and
 * info panel, the use of chests, player packs and upgrade items, the country cards and the
 * language page. Each test starts a new device on the hub. Where a test needs particular items or
 * players, it writes them into both TeamManager.Team and the in-process server's account, so the
 * server's answers start from the same bag. Presses go by scene path under the prefixes below, and
 * Game.Until waits for the server's replies.
 */
using System;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

public class ItemsTests
{
    /// <summary>
    /// Cells holds one child per bag slot, named by slot number; Info is the panel of the picked
    /// item; Cards holds the country cards of Page1, named by country number.
    /// </summary>
    private const string Window = "UITeamManage/Window/";
    private const string Cells = Window + "Page0/ItemView/Anchor/ItemOffset/";
    private const string Info = Window + "Page0/ItemInformation/";
    private const string Cards = Window + "Page1/TeamInfoView/Anchor/TeamInfoOffset/";

    // The team's bag as if it had got these items, on the server and in the game alike.
    private static void give(params TItem[] items)
    {
        // Sets both copies: the game's bag and the device's server account, which gets its own
        // array from ToArray and is written under the lock on Server.Accounts.
        TeamManager.Team.Items = items;
        lock (Server.Accounts)
            Game.Account.Team.Items = items.ToArray();
    }


    [Fact]
    public void SettingOpensTheBagWhereAChestIsOpenedAndExitReturnsToTheHub()
    {
        Game.NewTeam("bag");
        give(new TItem { ID = 301, Num = 1, Color = 2 }, new TItem { ID = 401, Num = 2 });

        Game.Press("UIMain/TopLeft/Setting");

        Assert.True(UITeamManage.Visible);
        Assert.False(Scene.Lookup("PlayerModels").activeInHierarchy);
        Assert.True(Game.Shown(Window + "Page0"));
        Assert.False(Game.Shown(Window + "Back"));
        // Cells 0 to 29 are checked: as many are shown as MaxItemNum allows, not as many as there
        // are items.
        Assert.Equal(TeamManager.Team.MaxItemNum, Enumerable.Range(0, 30).Count(i => Game.Shown(Cells + i)));
        Assert.Equal("ui_item_401", Scene.Lookup(Cells + "1/UISprite").GetComponent<UISprite>().spriteName);
        Assert.Equal("2", Game.Label(Cells + "1/Count"));
        // An item with Num 1 shows an empty count, Color 2 shows a blue marker, and cell 2,
        // holding no item, shows no colour marker.
        Assert.Equal(string.Empty, Game.Label(Cells + "0/Count"));
        Assert.Equal(Color.blue, Scene.Lookup(Cells + "0/Color").GetComponent<UISprite>().color);
        Assert.False(Game.Shown(Cells + "2/Color"));

        Game.Press(Cells + "1");
        Assert.Equal(TeamManager.ItemName(401), Game.Label(Info + "ItemName"));
        Assert.Equal(TeamManager.GetItemEffectExplain(401), Game.Label(Info + "ItemExplain"));
        Assert.Contains(TeamManager.ItemName(305), Game.Label(Info + "ItemExplain"));
        Assert.Equal(string.Format(TextConst.S(54), 2), Game.Label(Info + "Count"));
        Assert.Equal(TextConst.S(239), Game.Label(Info + "Use/UILabel"));
        Game.Press(Info + "Use");
        // Opening one of the two chests leaves 401 at Num 1 in cell 1 and appends its gift as the
        // third item; the wait ends once the server's answer has arrived.
        Game.Until(() => TeamManager.Team.Items.Length == 3);

        TItemData chest = TeamManager.DItems[401];
        int got = TeamManager.Team.Items[2].ID;
        // The gift is checked only for being one of the five IDs the chest lists.
        Assert.Contains(got, new[] { chest.ID1, chest.ID2, chest.ID3, chest.ID4, chest.ID5 });
        Assert.Equal(1, TeamManager.Team.Items[1].Num);
        Assert.Equal(string.Format(TextConst.S(72), TeamManager.ItemName(got)), Game.Label("UIHint/Label"));
        Assert.Equal("1", Game.Label(Cells + "1/Count"));
        Assert.Equal("ui_item_" + got, Scene.Lookup(Cells + "2/UISprite").GetComponent<UISprite>().spriteName);
        Assert.False(Game.Shown(Info));
        Assert.Equal(TeamManager.Team.Items.Select(i => i.ID), Game.Account.Team.Items.Select(i => i.ID));

        Game.Press(Window + "Exit");
        Assert.True(UIMain.Visible);
        Assert.False(UITeamManage.Visible);
        Assert.True(Scene.Lookup("PlayerModels").activeInHierarchy);
    }

    [Fact]
    public void APlayerPackBringsANewPlayerOrABookForOneHeld()
    {
        Game.NewTeam("pack");
        give(new TItem { ID = 501, Num = 2 });
        Game.Press("UIMain/TopLeft/Setting");
        TItemData pack = TeamManager.DItems[501];
        int[] ids = { pack.ID1, pack.ID2, pack.ID3, pack.ID4, pack.ID5 };

        Game.Press(Cells + "0");
        Game.Press(Info + "Use");
        // The new team holds five players, so a sixth means the pack brought a new player,
        // appended at index 5.
        Game.Until(() => TeamManager.Team.Players.Length == 6);
        int got = TeamManager.Team.Players[5].ID;
        Assert.Contains(got, ids);
        Assert.Equal(string.Format(TextConst.S(82), TeamManager.PlayerName(got)), Game.Label("UIHint/Label"));
        Assert.Equal(1, TeamManager.Team.Items[0].Num);
        Assert.Equal("1", Game.Label(Cells + "0/Count"));

        // Replaces the team with one player for each ID the pack can give, so the next pack has to
        // bring a player already held.
        TPlayerAttribute[] held = ids.Select(id => Server.NewPlayer(id, 0)).ToArray();
        TeamManager.Team.Players = held;
        Game.Account.Team.Players = held.ToArray();
        Game.Press(Cells + "0");
        Game.Press(Info + "Use");
        Game.Until(() => TeamManager.Team.Items.Length == 0);
        // That pack becomes one book on a held player instead of a sixth player, and its last use
        // empties the bag, so cell 0 has no colour marker.
        Assert.Equal(1, TeamManager.Team.Players.Sum(p => p.Books));
        Assert.Equal(5, TeamManager.Team.Players.Length);
        Assert.False(Game.Shown(Cells + "0/Color"));
    }

    [Fact]
    public void UpgradeConsumesASecondItemOfTheColourAndIsRefusedWithoutOne()
    {
        Game.NewTeam("upgrade");
        // Two 301s of the same colour sit in cells 1 and 2, beside 302 and item 1.
        give(new TItem { ID = 302, Num = 1 }, new TItem { ID = 301, Num = 1 }, new TItem { ID = 301, Num = 1 }, new TItem { ID = 1, Num = 1 });
        Game.Press("UIMain/TopLeft/Setting");

        Game.Press(Cells + "2");
        // The Use button of cell 2 reads text 284; using it removes one 301 and lifts the other to
        // Color 1, shown green, leaving 302, 301 and 1.
        Assert.Equal(TextConst.S(284), Game.Label(Info + "Use/UILabel"));
        Game.Press(Info + "Use");
        Game.Until(() => TeamManager.Team.Items.Length == 3);

        Assert.Equal(new[] { 302, 301, 1 }, TeamManager.Team.Items.Select(i => i.ID));
        Assert.Equal(1, TeamManager.Team.Items[1].Color);
        Assert.Equal(Color.green, Scene.Lookup(Cells + "1/Color").GetComponent<UISprite>().color);
        Assert.False(Game.Shown(Cells + "3/Color"));

        Game.Press(Cells + "1");
        Game.Press(Info + "Use");
        // The remaining 301 has no partner of its colour, so its upgrade is refused with a message
        // mentioning Basic Shirt, and neither the bag nor the server's three items change.
        Game.Until(() => Game.Shown("UIMessage/Window/Message"));
        Assert.Contains("Basic Shirt", Game.Label("UIMessage/Window/Message"));
        Assert.Equal(1, TeamManager.Team.Items[1].Color);
        Assert.Equal(3, Game.Account.Team.Items.Length);

        Game.Press("UIMessage/Window/OK");
        Game.Press(Cells + "2");
        // Item 1, now in cell 2, shows no Use button; calling the handler directly still answers
        // with message 63.
        Assert.False(Game.Shown(Info + "Use"));
        UITeamManage.Get.OnUseItem();
        Assert.Equal(TextConst.S(63), Game.Label("UIMessage/Window/Message"));
    }

    [Fact]
    public void AFullyHeldCountryCanBeChosenAndAnotherIsRefused()
    {
        Game.NewTeam("country");
        TCountry brazil = TeamManager.Countrys[0];
        // Brazil's five players go in front of the team's own, so card 0 counts as fully held
        // while card 1 does not.
        TPlayerAttribute[] players = new[] { brazil.Id0, brazil.Id1, brazil.Id2, brazil.Id3, brazil.Id4 }
            .Select(id => Server.NewPlayer(id, 0)).Concat(TeamManager.Team.Players).ToArray();
        TeamManager.Team.Players = players;
        Game.Account.Team.Players = players.ToArray();
        Game.Press("UIMain/TopLeft/Setting");

        Game.Press(Window + "PageButton/1");
        Game.Until(() => Game.Shown(Cards + "0/0"));
        // The card of the team's country (5) sits at y 0; the Get label shows text 51 for a held
        // player on card 0 and stays empty on card 1.
        Assert.Equal(0f, Scene.Lookup(Cards + "5").transform.localPosition.y);
        Assert.Equal(TextConst.S(51), Game.Label(Cards + "0/Players/3/Get"));
        Assert.Equal(string.Empty, Game.Label(Cards + "1/Players/3/Get"));
        // The choose button c/c of card c is hidden for the team's own country and for a country
        // not fully held.
        Assert.False(Game.Shown(Cards + "5/5"));
        Assert.False(Game.Shown(Cards + "1/1"));

        // Turning on the hidden button of card 1 shows that a press is still refused, with a
        // message naming that country and the team's country unchanged.
        Scene.Lookup(Cards + "1/1").SetActive(true);
        Game.Press(Cards + "1/1");
        Game.Until(() => Game.Shown("UIMessage/Window/Message"));
        Assert.Contains(TeamManager.Countrys[1].NameEN, Game.Label("UIMessage/Window/Message"));
        Assert.Equal(5, TeamManager.Team.Country);

        Game.Press(Cards + "0/0");
        // Choosing Brazil sets country 0 in the game and on the account and changes the hub's
        // flag; the Netherlands card then shows its button, Brazil's does not, and card 0 shows
        // text 52 on its Fight label.
        Game.Until(() => TeamManager.Team.Country == 0);
        Assert.Equal(0, Game.Account.Team.Country);
        Assert.Equal(TeamManager.CountryFlag(0), Scene.Lookup("UIMain/TopLeft/Country").GetComponent<UISprite>().spriteName);
        Game.Until(() => Game.Shown(Cards + "5/5"));
        Assert.False(Game.Shown(Cards + "0/0"));
        Assert.Equal(TextConst.S(52), Game.Label(Cards + "0/Country/Fight"));
    }

    [Fact]
    public void PagesSwitchBackReturnsToTheBagAndTheLanguageChangesTheTexts()
    {
        Game.NewTeam("language");
        Game.Press("UIMain/TopLeft/Setting");

        Game.Press(Window + "PageButton/3");
        Assert.True(Game.Shown(Window + "Page3"));
        Assert.False(Game.Shown(Window + "Page0"));
        // Back leads from Page3 to the bag and is hidden there.
        Game.Press(Window + "Back");
        Assert.True(Game.Shown(Window + "Page0"));
        Assert.False(Game.Shown(Window + "Back"));
        Game.Press(Window + "PageButton/3");
        Assert.True(Game.Shown(Window + "Page3"));

        // Page3/3 sets language kind 3 and shows text 263 followed by 268; Page3/1 below sets kind
        // 1 and shows 263 followed by 266.
        Game.Press(Window + "Page3/3");
        Assert.Equal(3, TeamManager.LanguageKind);
        Assert.Equal(TextConst.S(263) + TextConst.S(268), Game.Label("UIHint/Label"));
        // In Japanese, text 84 asks to link Facebook and the store's bid rate (121) formats.
        Game.Press(Window + "Page3/2");
        Assert.Contains("Facebook", TextConst.S(84));
        Assert.Equal("50の花ダイヤモンド片の入札の入札率8％", string.Format(TextConst.S(121), 50, 8));
        Game.Press(Window + "Page3/1");
        Assert.Equal(1, TeamManager.LanguageKind);
        Assert.Equal(TextConst.S(263) + TextConst.S(266), Game.Label("UIHint/Label"));

        Game.Press(Window + "PageButton/0");
        Game.Press(Cells + "0");
        // Under kind 1 the bag shows the item's NameEN.
        Assert.Equal(TeamManager.DItems[TeamManager.Team.Items[0].ID].NameEN, Game.Label(Info + "ItemName"));
    }
}
