/*
 * Drives the schedule window of a new team through the running game and the in-process server to
 * check four things: what the window shows, how stakes and bets are refused, how bets are judged
 * and when they are paid. The tests that need the window open it through OpenSchedule, press
 * buttons by scene path and wait with Game.Until for the server's answers.
 * TeamManager.ScheduleData and the server clock are shared by all tests. The tests that move the
 * clock set it back to 18 June 12:00 in a finally block, the time Game starts with, and the test
 * that swaps the table puts the fetched one back.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class BetsTests
{
    /// <summary>
    /// Path prefix of the panel for the day picked on the week page; its Game0, Game1 and further
    /// children each show one game of that day.
    /// </summary>
    const string Event = "UISchedule/Window/GameEvent/";

    // A new device's team of country 5 (300 diamonds), on the hub; then the hub's PVP button opens the
    // schedule once DataLoader has fetched schedule.json from the data host.
    static void OpenSchedule(string device)
    {
        Game.NewTeam(device);
        // ScheduleData is static and may still hold a table from an earlier test; clearing it
        // makes the wait below last until this start has fetched its own.
        TeamManager.ScheduleData = null;
        Game.Press("UIMain/TopRight/1");
        Game.Until(() => TeamManager.ScheduleData != null && UISchedule.Visible);
    }

    static void ConfirmBet()
    {
        // Shows the confirm dialog directly, with UISchedule's askBet bound by name through
        // reflection as its answer, so pressing Yes runs askBet even where the game showed a hint
        // instead of a dialog; renaming askBet makes CreateDelegate throw here.
        UIDialog.Get.ShowDialog(string.Empty, string.Empty, (HandleAsk)Delegate.CreateDelegate(typeof(HandleAsk), UISchedule.Get, "askBet"));
        Game.Press("UIDialog/Window/Mode1/Yes");
    }

    static string Hint()
    {
        GameObject hint = Scene.Lookup("UIHint");
        // Null when the hint is gone or hidden, so an assertion can tell no hint from an empty
        // one.
        return hint != null && hint.activeInHierarchy ? Game.Label("UIHint/Label") : null;
    }

    static string Sprite(string path)
    {
        return Scene.Lookup(path).GetComponent<UISprite>().spriteName;
    }

    [Fact]
    public void PvpShowsTheWeekTheDaysGamesTheGroupsAndTheCup()
    {
        OpenSchedule("schedule");

        Assert.Equal(64, TeamManager.ScheduleData.Length);
        Assert.False(Scene.Lookup("PlayerModels").activeInHierarchy);
        TScheduleData first = TeamManager.ScheduleData[4];
        Assert.Equal(string.Format("{0}/{1} {2}:00", first.Month, first.Date, first.Hour), Game.Label("UISchedule/Window/Page1/Week/4/LabelTime"));
        Assert.Equal(TeamManager.CountryFlag(8), Sprite("UISchedule/Window/Page1/Week/4/SpriteCountry0"));
        // Week rows are named by a schedule index: rows 4 and 17 exist, 5 has none.
        Assert.Null(Scene.Lookup("UISchedule/Window/Page1/Week/5"));

        Game.Press("UISchedule/Window/Page1/Week/17");
        Assert.Equal(TeamManager.CountryName(7) + " vs " + TeamManager.CountryName(5), Game.Label(Event + "Game0/UILabelGame"));
        Assert.Equal(TeamManager.CountryName(4) + " vs " + TeamManager.CountryName(6), Game.Label(Event + "Game1/UILabelGame"));
        Assert.False(Scene.Lookup(Event + "Game3").activeInHierarchy);
        Assert.Equal(TeamManager.CountryFlag(7), Sprite(Event + "Game0/Event0/0/SpriteFlag0"));
        // The first event of Game0 shows text 136 filled with 2.5 and its rate as text 135 with
        // 2.01; Page2 of the game panel brings up the Event1 rows.
        Assert.Equal(string.Format(TextConst.S(136), 2.5f), Game.Label(Event + "Game0/Event0/0/Label"));
        Assert.Equal(string.Format(TextConst.S(135), 2.01f), Game.Label(Event + "Game0/Event0/0/LabelRate"));
        Game.Press(Event + "PageButton/Page2");
        Assert.True(Scene.Lookup(Event + "Game0/Event1").activeInHierarchy);
        Assert.Equal(string.Format(TextConst.S(135), 3.38f), Game.Label(Event + "Game1/Event1/12/LabelRate"));
        Game.Press("UISchedule/Window/Prve");

        Game.Press("UISchedule/Window/PageButton/2");
        Game.Press("UISchedule/Window/Page2/Group1");
        // Scores come one per line with a newline after the last, so the split ends in an empty
        // string.
        Assert.Equal(new[] { "3:1", "1:0", "0:0", "--:--", "--:--", "--:--", "" }, Game.Label("UISchedule/Window/Page2/Date/LabelScore").Split('\n'));
        Assert.StartsWith(TeamManager.CountryName(0) + "\n" + TeamManager.CountryName(2), Game.Label("UISchedule/Window/Page2/Date/LabelTeam1"));

        Game.Press("UISchedule/Window/PageButton/3");
        Assert.Equal(TeamManager.CountryName(24), Game.Label("UISchedule/Window/Page3/64/UILabelTeam1"));
        Assert.Equal(TeamManager.CountryFlag(20), Sprite("UISchedule/Window/Page3/64/SpriteFlag1"));
        Assert.Equal("--", Game.Label("UISchedule/Window/Page3/49/UILabelScore1"));

        Game.Press("UISchedule/Window/Close");
        Assert.False(UISchedule.Visible);
        Assert.True(UIMain.Visible);
    }

    [Fact]
    public void ABetTakesTheStakeAndAWonBetIsPaidOnce()
    {
        OpenSchedule("bet");
        // Kept so the finally block can put entry 17 back after Finished is set on it below.
        TScheduleData client = TeamManager.ScheduleData[17];
        try
        {
            Game.Press("UISchedule/Window/Page1/Week/17");
            Game.Press(Event + "Game0/BetBar/0");
            // One press of BetBar/0 raises the stake of Game0 to 100, shown through text 134.
            Assert.Equal(string.Format(TextConst.S(134), 100), Game.Label(Event + "Game0/BetBar/UILabelBet"));
            Game.Press(Event + "Game0/Event0/0");
            Assert.Equal(TextConst.S(180), Hint());

            // OnBet took the bet before the clock refused it; Yes is answered as if the kickoff were ahead.
            ConfirmBet();
            Game.Until(() => TeamManager.Team.Bets.Length == 1);
            // The bet costs the 100 staked: 300 - 100 = 200, shown on the hub's diamond label as
            // well.
            Assert.Equal(200, TeamManager.Team.Diamond);
            Assert.Equal("200", Game.Label("UIMain/TopLeft/Diamond/Label"));
            Assert.Equal(TextConst.S(138), Hint());
            // The bet is recorded against schedule entry 17 with kind 0 and the 100 staked.
            Assert.Equal(new TBet { Index = 17, Kind = 0, Diamond = 100 }, TeamManager.Team.Bets[0]);
            Game.Press(Event + "PageButton/Page2");
            Game.Press(Event + "Game0/Event1/2");
            ConfirmBet();
            Game.Until(() => TeamManager.Team.Bets.Length == 2);
            // The second bet takes 50 more: 200 - 50 = 150.
            Assert.Equal(150, TeamManager.Team.Diamond);

            // Australia 2:3 Netherlands, finished at 18:00: Australia given 2.5 wins, 0-1 goals does not.
            Game.Clock(6, 18, 18);
            // Marks entry 17 finished, so Page4 judges its two bets: row 0 (the 2.5 handicap)
            // shows text 188, row 1 (0-1 goals) text 187.
            TeamManager.ScheduleData[17].Finished = 1;
            Game.Press("UISchedule/Window/Prve");
            Game.Press("UISchedule/Window/PageButton/4");
            Assert.Equal("1." + TextConst.S(173), Game.Label("UISchedule/Window/Page4/View/Anchor/Offset/0/Label0"));
            Assert.Equal("2." + TextConst.S(174), Game.Label("UISchedule/Window/Page4/View/Anchor/Offset/1/Label0"));
            Assert.Equal(TextConst.S(188), Game.Label("UISchedule/Window/Page4/View/Anchor/Offset/0/Label5"));
            Assert.Equal(TextConst.S(187), Game.Label("UISchedule/Window/Page4/View/Anchor/Offset/1/Label5"));
            Game.Press("UISchedule/Window/PageButton/Award");
            // Award waits on the server; 193 is added to the 150, the won bet is marked Get and
            // the lost one stays unmarked.
            Game.Until(() => TeamManager.Team.Diamond > 150);
            Assert.Equal(150 + 193, TeamManager.Team.Diamond);
            Assert.Equal(string.Format(TextConst.S(190), 193), Hint());
            Assert.True(TeamManager.Team.Bets[0].Get);
            Assert.False(TeamManager.Team.Bets[1].Get);
            Assert.False(Scene.Lookup("UISchedule/Window/PageButton/Award").activeInHierarchy);

            // Leaving Page4 and coming back rebuilds its rows: the paid bet now shows text 189 and
            // Award stays hidden, so the bet cannot be paid a second time.
            Game.Press("UISchedule/Window/PageButton/1");
            Game.Press("UISchedule/Window/PageButton/4");
            Assert.Equal(TextConst.S(189), Game.Label("UISchedule/Window/Page4/View/Anchor/Offset/0/Label5"));
            Assert.False(Scene.Lookup("UISchedule/Window/PageButton/Award").activeInHierarchy);
        }
        finally
        {
            // Puts back the saved entry and the noon clock for the tests that follow.
            TeamManager.ScheduleData[17] = client;
            Game.Clock(6, 18, 12);
        }
    }

    [Fact]
    public void StakesAndBetsAreRefusedWithTheirHints()
    {
        OpenSchedule("refusals");
        Game.Press("UISchedule/Window/Page1/Week/17");
        // Six raises of the Game0 stake stop at 300 with hint 128; six cuts then leave it at 50,
        // the lowest it goes here.
        for (int i = 0; i < 6; i++)
            Game.Press(Event + "Game0/BetBar/0");
        Assert.Equal(TextConst.S(128), Hint());
        Assert.Equal(string.Format(TextConst.S(134), 300), Game.Label(Event + "Game0/BetBar/UILabelBet"));
        for (int i = 0; i < 6; i++)
            Game.Press(Event + "Game0/BetBar/1");
        Assert.Equal(string.Format(TextConst.S(134), 50), Game.Label(Event + "Game0/BetBar/UILabelBet"));

        // 40 diamonds are fewer than the 50 staked, so the bet is refused with hint 64.
        TeamManager.Team.Diamond = 40;
        Game.Press(Event + "Game0/Event0/0");
        Assert.Equal(TextConst.S(64), Hint());

        // With 9000 diamonds, 160 presses of BetBar/10 on Game1 stop at a stake of 8000 with hint
        // 175, so this cap is not the diamonds held.
        TeamManager.Team.Diamond = 9000;
        for (int i = 0; i < 160; i++)
            Game.Press(Event + "Game1/BetBar/10");
        Assert.Equal(string.Format(TextConst.S(175), 8000), Hint());
        Assert.Equal(string.Format(TextConst.S(134), 8000), Game.Label(Event + "Game1/BetBar/UILabelBet"));

        Game.Press("UISchedule/Window/Prve");
        // Game 4 is already finished at the noon clock, so its bet is refused with hint 139 and no
        // bet is recorded.
        Game.Press("UISchedule/Window/Page1/Week/4");
        Game.Press(Event + "Game0/Event0/0");
        Assert.Equal(TextConst.S(139), Hint());
        Assert.Empty(TeamManager.Team.Bets);
    }

    [Fact]
    public void GetBetResultJudgesTheHandicapSidesAndTheTotalGoals()
    {
        // Swaps in its own four-entry table and needs no open window; the finally block puts the
        // fetched table back.
        TScheduleData[] schedule = TeamManager.ScheduleData;
        TeamManager.ScheduleData = new[]
        {
            new TScheduleData { Finished = 1, Result0 = 1, Result1 = 1, Score0 = 0.5f },
            new TScheduleData { Finished = 1, Result0 = 0, Result1 = 1, Score1 = 0.5f },
            new TScheduleData { Finished = 1, Result0 = 3, Result1 = 1, Score1 = 2.5f },
            new TScheduleData { Finished = 0, Result0 = 3 },
        };
        try
        {
            // Result codes as checked below: 2 won, 1 lost, 3 won and already paid (Get), 0 not
            // finished, -1 an index outside the table (4 and -1 here).
            Func<int, int, bool, int> result = (index, kind, get) => TeamManager.GetBetResult(new TBet { Index = index, Kind = kind, Get = get });
            // Kinds 2 to 4 go by total goals: entry 0 has 2 and wins only kind 3, entry 1 has 1
            // and wins only kind 2, entry 2 has 4 and wins only kind 4.
            Assert.Equal(new[] { 2, 1, 1, 2, 1 }, new[] { 0, 1, 2, 3, 4 }.Select(kind => result(0, kind, false)));
            Assert.Equal(new[] { 1, 2, 2, 1, 1 }, new[] { 0, 1, 2, 3, 4 }.Select(kind => result(1, kind, false)));
            Assert.Equal(new[] { 2, 2, 1, 1, 2 }, new[] { 0, 1, 2, 3, 4 }.Select(kind => result(2, kind, false)));
            Assert.Equal(3, result(0, 0, true));
            // Get on a lost bet leaves it at 1.
            Assert.Equal(1, result(0, 1, true));
            Assert.Equal(0, result(3, 0, false));
            Assert.Equal(-1, result(4, 0, false));
            Assert.Equal(-1, result(-1, 0, false));
        }
        finally
        {
            TeamManager.ScheduleData = schedule;
        }
    }

    [Fact]
    public void AGameTakesBetsUntilTwoHoursAfterItsKickoffAndPaysFromThen()
    {
        OpenSchedule("clock");
        try
        {
            // Spain 0:2 Chile kicks off at 19:00: at 20:00 a bet on Chile (given 1.5) is taken but not paid.
            Game.Clock(6, 18, 20);
            Game.Press("UISchedule/Window/Page1/Week/17");
            Game.Press(Event + "Game1/Event0/11");
            ConfirmBet();
            Game.Until(() => TeamManager.Team.Bets.Length == 1);
            // Calls the award handler directly while the game is still open for bets at 20:00, so
            // nothing is paid and the one bet of 50 leaves 300 - 50 = 250.
            UISchedule.Get.OnScheduleAward();
            Game.Until(() => !UIWaitingHttp.Visible);
            Assert.Equal(250, TeamManager.Team.Diamond);

            Game.Clock(6, 18, 21);
            // At 21:00, two hours after kickoff, the same answer is refused with a message box,
            // and the award then pays 95.
            ConfirmBet();
            Game.Until(() => Game.Shown("UIMessage/Window/Message"));
            Assert.Equal("This game is over.", Game.Label("UIMessage/Window/Message"));
            UISchedule.Get.OnScheduleAward();
            Game.Until(() => TeamManager.Team.Diamond > 250);
            Assert.Equal(250 + 95, TeamManager.Team.Diamond);

            // A row bets on its own game, also where an entry with no team lies between the day's rows.
            TeamManager.ScheduleData[18].Team0 = 0;
            Game.Press("UISchedule/Window/Prve");
            Game.Press("UISchedule/Window/Page1/Week/17");
            Game.Press(Event + "Game1/Event0/10");
            ConfirmBet();
            Game.Until(() => TeamManager.Team.Bets.Length == 2);
            Assert.Equal(19, TeamManager.Team.Bets[1].Index);
        }
        finally
        {
            Game.Clock(6, 18, 12);
        }
    }
}
