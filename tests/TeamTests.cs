/*
 * Covers team creation and the hub against the game server. Each test starts or creates a game
 * under its own name, drives UI paths, and compares TeamManager.Team with the server's copy of the
 * same account. OnServer and ServerTeam read or change that copy under the lock on
 * Server.Accounts. Tests that change the server also set the local team by hand, so both sides
 * start from the same values. Game.Until waits for asynchronous replies.
 */
using System;
using System.Diagnostics;
using System.Linq;
using GameServer;
using UnityEngine;
using Xunit;

public class TeamTests
{

    /// <summary>
    /// Runs change on the current device's server account while holding the accounts lock, so the
    /// server never sees a half-made change.
    /// </summary>
    private static void OnServer(Action<Account> change)
    {
        lock (Server.Accounts)
            change(Game.Account);
    }

    /// <summary>
    /// Reads the current device's team from the server under the accounts lock.
    /// </summary>
    private static TTeam ServerTeam()
    {
        lock (Server.Accounts)
            return Game.Account.Team;
    }

    [Fact]
    public void PickingACountryShowsItsPlayersAndFinishCreatesTheTeam()
    {
        Game.Start("new-team");
        TCountry country = TeamManager.Countrys[5];
        // Country 5's five player ids, in the order the new team must hold them.
        int[] ids = { country.Id0, country.Id1, country.Id2, country.Id3, country.Id4 };

        Game.Press("UICountry/Window/Countrys/5");
        // Choosing a country swaps the list for its detail view.
        Assert.False(Game.Shown("UICountry/Window/Countrys"));
        Assert.Equal(TeamManager.CountryName(5), Game.Label("UICountry/Window/Detail/CountryInfo/Name"));
        for (int k = 0; k < 5; k++)
        {
            string player = "UICountry/Window/Detail/Players/Player" + k + "/";
            // Attributes are worked out from the player's ID and table star, to compare with the
            // six labels.
            var info = new TPlayerAttribute { ID = ids[k], Star = TeamManager.DPlayers[ids[k]].Star };
            TeamManager.GetAttribute(ref info);
            Assert.Equal(TeamManager.PlayerName(ids[k]), Game.Label(player + "Name"));
            Assert.Equal(TeamManager.PlayerTitle(ids[k]), Game.Label(player + "Title"));
            Assert.Equal(TeamManager.PlayerType(ids[k]), Game.Label(player + "LabelType"));
            Assert.Equal("No " + TeamManager.DPlayers[ids[k]].No, Game.Label(player + "No"));
            float[] attrs = { info.Attr.Shoot, info.Attr.Speed, info.Attr.Steal, info.Attr.Power, info.Attr.Reaction, info.Attr.Control };
            for (int j = 0; j < 6; j++)
                Assert.Equal(string.Format(TextConst.S(16 + j), attrs[j]), Game.Label(player + j + "Attr"));
        }

        // Back returns to the list with the same country button.
        Game.Press("UICountry/Window/Detail/Back");
        Assert.True(Game.Shown("UICountry/Window/Countrys/5"));
        Assert.False(Game.Shown("UICountry/Window/Detail"));

        Game.Press("UICountry/Window/Countrys/5");
        Game.Press("UICountry/Window/Detail/Finish");
        Game.Until(() => UIMain.Visible);

        TTeam team = TeamManager.Team;
        Assert.False(UICountry.Visible);
        Assert.Equal(1, team.Lv);
        Assert.Equal(5, team.Country);
        Assert.Equal(ids, team.Players.Select(p => p.ID));
        // The five players start in positions 0 to 4, each with five empty equipment slots.
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, team.TeamStart);
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, team.Players.Select(p => p.Position));
        Assert.All(team.Players, p => Assert.Equal(new int[5], p.Equipments));
        // There are four PVE opponents with distinct countries, the first being the team's own
        // country 5; after GetPVETeam, the one fought is the second.
        Assert.Equal(4, team.PVETeams.Length);
        Assert.Equal(5, team.PVETeams[0].No);
        Assert.Equal(4, team.PVETeams.Select(t => t.No).Distinct().Count());
        Assert.True(TeamManager.GetPVETeam());
        Assert.Equal(team.PVETeams[1].No, TeamManager.Team.FightCountry);
        Assert.True(team.Money > 0 && team.Power > 0 && team.Diamond > 0 && team.MaxItemNum > 0);
        Assert.NotEmpty(team.Items);
        Assert.All(team.Items, i => Assert.True(TeamManager.DItems.ContainsKey(i.ID)));
        // A new team opens the tutorial at its first text, 101.
        Assert.Equal(TeamManager.TutorialText(101), Game.Label("UITutorial/Window/Text"));
    }

    [Fact]
    public void ACountryOutsideTheTableIsRefusedWithItsMessage()
    {
        Game.Start("no-country");
        // Only buttons 0..31 exist, so pressing 33 opens nothing; OnCreateTeam is called directly
        // to send the request anyway.
        Game.Press("UICountry/Window/Countrys/33");
        Assert.False(Game.Shown("UICountry/Window/Detail"));
        UICountry.Get.OnCreateTeam();
        Game.Until(() => Game.Shown("UIMessage/Window/Message"));

        // The server refuses the request, neither side gets a team, and the country screen stays
        // open.
        Assert.Equal("This country does not exist.", Game.Label("UIMessage/Window/Message"));
        Assert.Equal(0, TeamManager.Team.Lv);
        Assert.Equal(0, ServerTeam().Lv);
        Assert.True(UICountry.Visible);
    }

    [Fact]
    public void TheHubShowsTheTeamAndRegainsPowerOverTime()
    {
        Game.NewTeam("hub");
        TTeam team = TeamManager.Team;
        // A new team has no name yet and starts at Lv 1.
        Assert.Equal(string.Empty, Game.Label("UIMain/TopLeft/TeamName/Label"));
        Assert.Equal("1", Game.Label("UIMain/TopLeft/Lv/Label"));
        Assert.Equal(team.Money.ToString(), Game.Label("UIMain/TopLeft/Money/Label"));
        Assert.Equal(team.Power + "/" + TeamManager.MaxPower(), Game.Label("UIMain/TopLeft/Power/Label"));
        Assert.Equal(team.Diamond.ToString(), Game.Label("UIMain/TopLeft/Diamond/Label"));
        for (int i = 0; i < 5; i++)
            Assert.Equal(TextConst.S(305 + i) + "\n" + TeamManager.PlayerName(team.Players[i].ID), Game.Label("UIMain/Bottom/" + i + "/Name"));

        // Power comes back at one point per 10 minutes. With the cooldown 25 minutes old, 50
        // becomes 52 and the cooldown moves on 20 minutes, keeping the spare 5 toward the next
        // point.
        DateTime cd = DateTime.UtcNow.AddMinutes(-25);
        OnServer(a => { a.Team.Power = 50; a.Team.PowerCD = cd; });
        // Also set locally, so the hub starts from the same power and cooldown as the server.
        TeamManager.Team.Power = 50;
        TeamManager.Team.PowerCD = cd;
        Game.Until(() => Game.Label("UIMain/TopLeft/Power/Label") == "52/" + TeamManager.MaxPower());

        Assert.Equal(52, ServerTeam().Power);
        Assert.Equal(cd.AddMinutes(20), ServerTeam().PowerCD.ToUniversalTime());
        Assert.Equal(cd.AddMinutes(20), TeamManager.Team.PowerCD.ToUniversalTime());
    }

    [Fact]
    public void APollReportingAnAttackShowsItAndSetsMoneyAndPopularity()
    {
        Game.NewTeam("polling");
        int money = TeamManager.Team.Money;
        string identifier = TeamManager.Team.Identifier;
        // Drops the local team, players and item atlas and rebuilds the scene, so the hub must
        // reload the team from the server.
        TeamManager.Team = new TTeam(0);
        Player.Reset();
        TextureManager.ItemAltas.Clear();
        Scene.Build();
        Game.Until(() => UIMain.Visible);
        Assert.Equal(money.ToString(), Game.Label("UIMain/TopLeft/Money/Label"));

        // For 1.5 seconds of polling with nothing pending, no message shows and the money stays
        // the same.
        Stopwatch clock = Stopwatch.StartNew();
        Game.Until(() => clock.Elapsed.TotalSeconds > 1.5);
        Assert.False(Game.Shown("UIMessage"));
        Assert.Equal(money, TeamManager.Team.Money);

        // The server records an attack on this team, and the next poll reports it.
        Server.Attack(identifier, new TAttackInfo { AttackTeam = "Lions", Score1 = 1, Score2 = 3, Money = -200, Popularity = 7 });
        Game.Until(() => Game.Shown("UIMessage"));

        // The message names the attacker. Money drops by 200 and popularity becomes 7, both in the
        // team and on the hub label.
        Assert.Equal(string.Format(TextConst.S(36), "Lions", TextConst.S(37)), Game.Label("UIMessage/Window/Message"));
        Assert.Equal(money - 200, TeamManager.Team.Money);
        Assert.Equal(7, TeamManager.Team.Popularity);
        Assert.Equal((money - 200).ToString(), Game.Label("UIMain/TopLeft/Money/Label"));
    }

    [Fact]
    public void TheTeamNameIsSentAndTheHubShowsTheServersAnswer()
    {
        Game.NewTeam("team-name");
        Game.Press("UIMain/TopLeft/TeamName");
        Assert.True(Game.Shown("UITeamName/Window"));
        // A new team's edit box starts empty.
        Assert.Equal(string.Empty, UITeamName.Get.EditTeamName.value);

        Assert.True(Scene.Type("UITeamName/Window/TeamNameEdit", "Tigers"));
        Game.Press("UITeamName/Window/Finish");
        // Waits for the server's answer to reach the hub label.
        Game.Until(() => Game.Label("UIMain/TopLeft/TeamName/Label") == "Tigers");

        Assert.False(Game.Shown("UITeamName/Window"));
        Assert.Equal("Tigers", TeamManager.Team.TeamName);
        Assert.Equal("Tigers", ServerTeam().TeamName);
        Game.Press("UIMain/TopLeft/TeamName");
        // Opening the dialog again fills it with the stored name.
        Assert.Equal("Tigers", UITeamName.Get.EditTeamName.value);
    }

    [Fact]
    public void AnEmptyOrBadLengthTeamNameShowsItsMessageWithoutARequest()
    {
        Game.NewTeam("bad-name");
        Game.Press("UIMain/TopLeft/TeamName");
        // An empty name gets text 98; a single character and 21 characters both get text 99.
        string[] names = { string.Empty, "A", new string('x', 21) };
        int[] messages = { 98, 99, 99 };
        for (int i = 0; i < names.Length; i++)
        {
            Scene.Type("UITeamName/Window/TeamNameEdit", names[i]);
            Game.Press("UITeamName/Window/Finish");
            Assert.True(Game.Shown("UIMessage"));
            Assert.Equal(TextConst.S(messages[i]), Game.Label("UIMessage/Window/Message"));
            Game.Press("UIMessage/Window/OK");
        }
        // One more frame, so a request, had one been sent, would show the waiting screen.
        Game.Frames(1);

        Assert.False(UIWaitingHttp.Visible);
        Assert.Equal(string.Empty, ServerTeam().TeamName);
        Assert.Equal(string.Empty, TeamManager.Team.TeamName);
    }

    [Fact]
    public void BuyingPowerConfirmsThePriceAndShowsTheNewPowerAndDiamonds()
    {
        Game.NewTeam("buy-power");
        int diamond = TeamManager.Team.Diamond, power = TeamManager.Team.Power;
        Game.Press("UIMain/TopLeft/Power");
        Assert.Equal(TextConst.S(278), Game.Label("UIDialog/Window/Header/Title"));
        // The first buy costs 50 diamonds for 120 power, with 0 of 10 buys used.
        Assert.Equal(string.Format(TextConst.S(279), 50, 120, 0, 10), Game.Label("UIDialog/Window/LabelDialog"));

        Game.Press("UIDialog/Window/Mode1/Yes");
        // Waits for the diamond label to show the 50 spent; power then shows 120 more, and the buy
        // is counted on both sides.
        Game.Until(() => Game.Label("UIMain/TopLeft/Diamond/Label") == (diamond - 50).ToString());

        Assert.Equal(power + 120 + "/" + TeamManager.MaxPower(), Game.Label("UIMain/TopLeft/Power/Label"));
        Assert.Equal(1, TeamManager.Team.PowerBuyCount);
        Assert.Equal(1, ServerTeam().PowerBuyCount);
        Assert.Equal(diamond - 50, ServerTeam().Diamond);
    }

    [Fact]
    public void BuyingPowerWithoutTheDiamondsIsRefusedAndTenBuysShowTheHint()
    {
        Game.NewTeam("no-power");
        // Four buys made and 149 diamonds, one short of the 150 the fifth buy costs.
        OnServer(a => { a.Team.PowerBuyCount = 4; a.Team.Diamond = 149; });
        TeamManager.Team.PowerBuyCount = 4;
        TeamManager.Team.Diamond = 149;
        int power = TeamManager.Team.Power;
        Game.Press("UIMain/TopLeft/Power");
        Assert.Equal(string.Format(TextConst.S(279), 150, 120, 4, 10), Game.Label("UIDialog/Window/LabelDialog"));
        Game.Press("UIDialog/Window/Mode1/Yes");
        Game.Until(() => Game.Shown("UIMessage"));

        Assert.Equal("Not enough diamonds.", Game.Label("UIMessage/Window/Message"));
        Assert.Equal(149, ServerTeam().Diamond);
        Assert.Equal(power, ServerTeam().Power);
        // A refused buy leaves the diamonds, the power and the count unchanged.
        Assert.Equal(4, TeamManager.Team.PowerBuyCount);

        // At 10 buys the hub shows a hint instead of the purchase dialog.
        TeamManager.Team.PowerBuyCount = 10;
        Game.Press("UIMain/TopLeft/Power");
        Assert.Equal(TextConst.S(280), Game.Label("UIHint/Label"));
        Assert.False(Game.Shown("UIDialog/Window"));
    }

    [Fact]
    public void TheFirstLoginOfADaySetsThePowerBuysBackToZero()
    {
        Game.NewTeam("new-day");
        OnServer(a => a.Team.PowerBuyCount = 10);
        // A restart on the same day keeps the count.
        Game.Restart();
        Assert.Equal(10, TeamManager.Team.PowerBuyCount);

        // Moving the last login back a day makes the next login reset the count to 0.
        OnServer(a => a.Team.LoginTime = a.Team.LoginTime.AddDays(-1));
        Game.Restart();
        Assert.Equal(0, TeamManager.Team.PowerBuyCount);
    }
}
