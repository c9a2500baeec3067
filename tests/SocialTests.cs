/*
 * Drives the rank screen end to end against the game server. hub() signs a device in to Facebook
 * through environment variables and creates a team whose name and records are written both to the
 * server account and to TeamManager.Team. The tests then press UI paths and wait with Game.Until
 * for the asynchronous replies. rows() and row() read the shown rank list, and every read checks
 * that places are numbered from 1 and values run from high to low. Server accounts are read and
 * written under the lock on Server.Accounts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SocialTests : IDisposable
{
    /// <summary>
    /// Outline colour the rank list gives the player's own row; any other row must not have it.
    /// </summary>
    private static readonly Color Own = new Color32(27, 184, 80, 255);

    // The next test's game starts signed out of Facebook.
    public void Dispose()
    {
        FB.Logout();
        // hub() sets these three variables, so clearing them keeps one test's Facebook user and
        // friends out of the next test.
        foreach (string name in new[] { "FB_USER_ID", "FB_USER_NAME", "FB_FRIENDS" })
            Environment.SetEnvironmentVariable(name, null);
    }

    // A new device (signed in to the Facebook stand-in as fbUser with those friends) whose created team
    // is on the hub; its name and records are the team's data on the server and on the device.
    private static GameServer.Account hub(string fbUser, string friends, string name, int lv, int popularity, int cupWin, int pvpWin)
    {
        // Signs out first, so a session from an earlier hub() call in the same test does not carry
        // over to the new device.
        FB.Logout();
        Environment.SetEnvironmentVariable("FB_USER_ID", fbUser);
        Environment.SetEnvironmentVariable("FB_USER_NAME", name + " FB");
        // Friends are given as id:name pairs, as the tests build them, e.g. fbA + ":" + nameA + "
        // FB".
        Environment.SetEnvironmentVariable("FB_FRIENDS", friends);
        Game.NewTeam("social");
        GameServer.Account account = Game.Account;
        // The server works on its accounts from its own side, so the records are written under its
        // lock. Each value goes to both copies so the screen and the server agree without a
        // reload.
        lock (GameServer.Server.Accounts)
        {
            account.Team.TeamName = TeamManager.Team.TeamName = name;
            account.Team.Lv = TeamManager.Team.Lv = lv;
            account.Team.Popularity = TeamManager.Team.Popularity = popularity;
            account.Team.CupWin = TeamManager.Team.CupWin = cupWin;
            account.Team.PVPWin = TeamManager.Team.PVPWin = pvpWin;
        }
        return account;
    }

    private static string unique(string name)
    {
        // Adds six hex digits of a new GUID, so teams and Facebook ids left by other tests on the
        // same server never match these lookups.
        return name + Guid.NewGuid().ToString("N").Substring(0, 6);
    }

    // The shown rows of the rank list, in order: Player, Record and Pic of each.
    private static List<Transform> rows()
    {
        Transform grid = Scene.Lookup("UI2D/UIRank/Grid").transform;
        // Only active children count, because hidden rows stay in the grid. Rows are ordered by
        // their numeric object name, e.g. "2" before "10", which plain string order would swap.
        return Enumerable.Range(0, grid.childCount).Select(grid.GetChild).Where(t => t.gameObject.activeInHierarchy)
            .OrderBy(t => int.Parse(t.name)).ToList();
    }

    private static UILabel label(Transform row, string part)
    {
        return row.Find(part).GetComponent<UILabel>();
    }

    // The row of that team: its place and value; the rows are numbered in order and sorted by value.
    private static Tuple<int, string> row(string name)
    {
        List<Transform> shown = rows();
        // The i-th shown row must begin with "No." plus i+1 and a space.
        for (int i = 0; i < shown.Count; i++)
            Assert.StartsWith("No." + (i + 1) + " ", label(shown[i], "Player").text);
        List<float> values = shown.Select(t => float.Parse(label(t, "Record").text)).ToList();
        // Records parse as float and must already be in descending order, whatever state is
        // chosen.
        Assert.Equal(values.OrderByDescending(v => v), values);
        // Matching a leading space plus the name as a suffix avoids hits inside longer names;
        // player rows are looked up as team.player.
        int place = shown.FindIndex(t => label(t, "Player").text.EndsWith(" " + name));
        // A name that is not shown gives FindIndex -1, so place 0 and a null value, which the
        // Until loops treat as not loaded yet.
        return Tuple.Create(place + 1, place < 0 ? null : label(shown[place], "Record").text);
    }

    private static void connectFacebook()
    {
        // Kind 3 is the friends' kind, where the social panel must show; callers wait for the link
        // themselves.
        Game.Press("UI2D/UIRank/Kind/3");
        Assert.True(Scene.Lookup("UI2D/UIRank/UISocial").activeInHierarchy);
        Game.Press("UI2D/UIRank/UISocial/Connect");
        Assert.Equal(TextConst.S(84), Game.Label("UIDialog/Window/LabelDialog"));
        Game.Press("UIDialog/Window/Mode1/Yes");
    }

    [Fact]
    public void SocialButtonRanksTeamsLinksFacebookRanksFriendsAndOpensTheStore()
    {
        string fbB = unique("fb"), fbA = unique("fb"), nameA = unique("A"), nameB = unique("B");
        // Device B lists A as a friend and has the higher Lv (902 to 901) but the lower popularity
        // (901 to 902), so the two teams swap places between states.
        GameServer.Account b = hub(fbB, fbA + ":" + nameA + " FB", nameB, 902, 901, 0, 0);
        Game.Press("UIMain/TopRight/3");
        connectFacebook();
        // Linking is asynchronous. The test waits until the server account has B's Facebook id and
        // the friends' list shows one row, since A has no linked team yet.
        Game.Until(() => b.Team.FBid == fbB && rows().Count == 1);
        // Linking also sets the team's Name from the Facebook user name.
        Assert.Equal(nameB + " FB", b.Team.Name);

        GameServer.Account a = hub(fbA, fbB + ":" + nameB + " FB", nameA, 901, 902, 0, 0);
        Game.Press("UIMain/TopRight/3");
        Assert.True(Scene.Lookup("UI2D/UIRank").activeInHierarchy);
        Assert.False(UIMain.Visible);
        // Kind 2 is the teams' ranking, and its first state orders by Lv, so B (902) sits one
        // place above A (901).
        Game.Press("UI2D/UIRank/Kind/2");
        Game.Until(() => row(nameA).Item1 > 0 && row(nameB).Item1 > 0);
        Assert.Equal(row(nameB).Item1 + 1, row(nameA).Item1);
        Assert.Equal("901", row(nameA).Item2);
        // A's own row, found by its place, is outlined and drags the rank camera; B's row is not
        // outlined.
        Transform own = rows()[row(nameA).Item1 - 1];
        Assert.Equal(Own, label(own, "Player").effectColor);
        Assert.Same(Scene.Lookup("UI2D/UIRank/RankCamera").GetComponent<UIDraggableCamera>(), own.gameObject.GetComponent<UIDragCamera>().draggableCamera);
        Assert.NotEqual(Own, label(rows()[row(nameB).Item1 - 1], "Player").effectColor);
        // State 2 orders by popularity, which puts A (902) above B.
        Game.Press("UI2D/UIRank/State/2");
        Game.Until(() => row(nameA).Item2 == "902");
        Assert.Equal(row(nameA).Item1 + 1, row(nameB).Item1);

        // The friends' ranking: the friend's team and one's own, with their pictures, re-sorted by state.
        connectFacebook();
        // Waits for the link, both rows and both pictures, which load separately from the list.
        Game.Until(() => a.Team.FBid == fbA && rows().Count == 2 && rows().All(t => t.Find("Pic").GetComponent<UITexture>().mainTexture != null));
        Assert.Equal(new[] { "No.1 " + nameA, "No.2 " + nameB }, rows().Select(t => label(t, "Player").text));
        // Each picture texture is named after the Facebook id it was loaded for.
        Assert.Equal(new[] { fbA, fbB }, rows().Select(t => t.Find("Pic").GetComponent<UITexture>().mainTexture.name));
        // Pressing State 1 re-sorts the shown friends by Lv at once, with no new wait.
        Game.Press("UI2D/UIRank/State/1");
        Assert.Equal(new[] { "No.1 " + nameB, "No.2 " + nameA }, rows().Select(t => label(t, "Player").text));
        Assert.Equal(new[] { "902", "901" }, rows().Select(t => label(t, "Record").text));
        // After the teams' kind, the friends' kind asks for the friends' teams again.
        Game.Press("UI2D/UIRank/Kind/2");
        // Lets the teams' request finish before the server data is changed.
        Game.Until(() => !UIWaitingHttp.Visible);
        // Raises B's Lv on the server only, so a 903 in the friends' list proves kind 3 fetched
        // again instead of reusing its earlier rows.
        lock (GameServer.Server.Accounts)
            b.Team.Lv = 903;
        Game.Press("UI2D/UIRank/Kind/3");
        Game.Until(() => rows().Count == 2 && label(rows()[0], "Record").text == "903");
        Assert.Equal(new[] { "No.1 " + nameB, "No.2 " + nameA }, rows().Select(t => label(t, "Player").text));

        Game.Press("UI2D/UIRank/OpenStore");
        Assert.True(Scene.Lookup("UI2D/UIStore").activeInHierarchy);
        // The store hides PlayerModels while it is open, and Close shows them again.
        Assert.False(Scene.Lookup("PlayerModels").activeInHierarchy);
        // Twelve increases reach 600. Each decrease steps down by 50, and twelve more from 550
        // stop at 50 rather than -50.
        for (int i = 0; i < 12; i++)
            Game.Press("UI2D/UIStore/Increase");
        Assert.Equal(string.Format(TextConst.S(121), 600, 100), Game.Label("UI2D/UIStore/Rate"));
        Game.Press("UI2D/UIStore/Decrease");
        Assert.Equal(string.Format(TextConst.S(121), 550, 91), Game.Label("UI2D/UIStore/Rate"));
        for (int i = 0; i < 12; i++)
            Game.Press("UI2D/UIStore/Decrease");
        Assert.Equal(string.Format(TextConst.S(121), 50, 8), Game.Label("UI2D/UIStore/Rate"));
        Game.Press("UI2D/UIStore/Close");
        Assert.False(Scene.Lookup("UI2D/UIStore").activeInHierarchy);
        Assert.True(Scene.Lookup("PlayerModels").activeInHierarchy);
        Game.Press("UI2D/UIRank/Close");
        Assert.False(Scene.Lookup("UI2D/UIRank").activeInHierarchy);
        Assert.True(UIMain.Visible);
    }

    [Fact]
    public void TeamRanksSortByEachStateAndThePlayersKindHasAFifthState()
    {
        string name = unique("S");
        // Each record differs (Lv 911, popularity 914, cup wins 913, PvP wins 912), so the shown
        // value proves which state sorts.
        GameServer.Account account = hub(unique("fb"), string.Empty, name, 911, 914, 913, 912);
        Game.Press("UIMain/TopRight/3");
        Game.Press("UI2D/UIRank/Kind/2");
        Assert.False(Scene.Lookup("UI2D/UIRank/State/5").activeInHierarchy);
        // The teams' kind labels its four state buttons with texts 85 onward, and the fifth button
        // is hidden.
        for (int i = 0; i < 4; i++)
            Assert.Equal(TextConst.S(85 + i), Game.Label("UI2D/UIRank/State/" + (i + 1) + "/Label"));
        // States are visited out of order. The lookup maps states 1..4 to 911, 914, 913 and 912;
        // e.g. state 3 expects 913, the cup wins. The pressed button turns yellow.
        foreach (int state in new[] { 3, 4, 2, 1 })
        {
            Game.Press("UI2D/UIRank/State/" + state);
            Game.Until(() => row(name).Item2 == (910 + new[] { 1, 4, 3, 2 }[state - 1]).ToString());
            Assert.Equal(Color.yellow, Scene.Lookup("UI2D/UIRank/State/" + state).GetComponent<UIButton>().defaultColor);
        }

        // The players' kind shows a fifth state (assists) and ranks the players by it; back on teams that
        // state falls back to Lv.
        lock (GameServer.Server.Accounts)
            account.Team.Players[1].PVPRecord.Assists = 7;
        // Kind 1, the players' ranking, shows all five states, labelled with texts 50 to 54.
        Game.Press("UI2D/UIRank/Kind/1");
        Assert.True(Scene.Lookup("UI2D/UIRank/State/5").activeInHierarchy);
        for (int i = 0; i < 5; i++)
            Assert.Equal(TextConst.S(50 + i), Game.Label("UI2D/UIRank/State/" + (i + 1) + "/Label"));
        Game.Press("UI2D/UIRank/State/5");
        // Player rows are named team.player, and the second player's seven assists show under
        // state 5.
        Game.Until(() => row(name + "." + TeamManager.PlayerName(account.Team.Players[1].ID)).Item2 == "7");
        Game.Press("UI2D/UIRank/Kind/2");
        // Returning to teams with state 5 chosen falls back to state 1, shown by the Lv 911 and
        // the yellow buttons.
        Game.Until(() => row(name).Item2 == "911");
        Assert.Equal(Color.yellow, Scene.Lookup("UI2D/UIRank/State/1").GetComponent<UIButton>().defaultColor);
        Assert.Equal(Color.yellow, Scene.Lookup("UI2D/UIRank/Kind/2").GetComponent<UIButton>().defaultColor);
    }

    [Fact]
    public void LinkingAFacebookAccountOfAnotherTeamLogsInAgainUnlinked()
    {
        string fb = unique("fb");
        GameServer.Account owner = hub(unique("fb"), string.Empty, unique("O"), 1, 0, 0, 0);
        // Another team already owns the Facebook id the new device will sign in with.
        owner.Team.FBid = fb;
        GameServer.Account other = hub(fb, string.Empty, unique("N"), 1, 0, 0, 0);
        Game.Press("UIMain/TopRight/3");
        // Keeps the session from before linking; a different one shows that the game logged in
        // again.
        string session = TeamManager.Team.sessionID;
        connectFacebook();
        // The id is taken locally at once, before the server answers.
        Assert.Equal(fb, TeamManager.Team.FBid);
        Game.Until(() => TeamManager.Team.sessionID != session);
        Game.Until(() => UIMain.Visible && !UILoading.Visible);
        // After the new login, neither the device nor its server account keeps the id, while the
        // first owner stays linked.
        Assert.Equal(string.Empty, TeamManager.Team.FBid);
        Assert.Equal(string.Empty, other.Team.FBid);
        Assert.Equal(fb, owner.Team.FBid);
    }

    [Fact]
    public void TheDayGiftGivesDiamondsOnceADay()
    {
        GameServer.Account account = hub(unique("fb"), string.Empty, unique("G"), 1, 0, 0, 0);
        Game.Press("UIMain/TopRight/3");
        // The expected balance is the current diamonds plus the server's daily gift.
        int diamond = TeamManager.Team.Diamond + GameServer.Server.DayGiftDiamond;
        Game.Press("UI2D/UIRank/DayGift");
        Game.Until(() => TeamManager.Team.Diamond == diamond);
        Assert.Equal(diamond.ToString(), Game.Label("UIMain/TopLeft/Diamond/Label"));
        Assert.Equal(string.Format(TextConst.S(115), GameServer.Server.DayGiftDiamond), Game.Label("UIHint/Label"));
        // The server stamps a gift date, and the device holds the same value.
        Assert.True(account.Team.GiftDate > 0);
        Assert.Equal(account.Team.GiftDate, TeamManager.Team.GiftDate);

        // A second claim the same day is refused.
        Game.Press("UI2D/UIRank/DayGift");
        // Scene.Lookup can return null before the message is first shown, so it is checked before
        // activeInHierarchy.
        Game.Until(() => Scene.Lookup("UI2D/UIMessage") != null && Scene.Lookup("UI2D/UIMessage").activeInHierarchy);
        Assert.Contains("come back tomorrow", Game.Label("UIMessage/Window/Message"));
        // The refused claim leaves the diamonds unchanged on both sides.
        Assert.Equal(diamond, TeamManager.Team.Diamond);
        Assert.Equal(diamond, account.Team.Diamond);
    }
}
