/*
 * Plays the stage season end to end: the stage screen and its four tabs, resetting the group for
 * six power, starting a match, scoring, passing, pausing, and the /pveend result that books games,
 * money, items and the next fight. The helpers chain. startMatch leaves the match screen waiting
 * on its Start button, finish presses it, forces three goals through goal and waits for the
 * result's money line, and a won result's Next Stage button feeds back into startMatch. Goals are
 * made by moving the loose ball into a goal's trigger, so the goal named decides who scores. The
 * last test calls TeamManager's season rules directly on hand-built groups and cups.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class SeasonTests
{
    /// <summary>
    /// Tab 0 shows the next fight.
    /// </summary>
    private const string Tab0 = "UIStage/Center/Tabs/Tab0/";

    // A new device that created team 5, in Traditional Chinese (the one table with the stage texts).
    private static void newTeam(string device)
    {
        Game.NewTeam(device);
        TeamManager.LanguageKind = 3;
    }

    // From the hub (or the result screen's Next Stage), the stage's Start, up to the match screen.
    private static GameController startMatch(string button = "UIMain/TopRight/0")
    {
        Game.Press(button);
        // The stage screen's Start is pressed only when coming from the hub; the result's Next
        // Stage press goes straight to the match.
        if (button == "UIMain/TopRight/0")
            Game.Press(Tab0 + "Button/Start");
        // Returns only once the match UI, its Start button and the field all exist, so callers can
        // press Start at once.
        Game.Until(() => UIGame.Visible && Game.Shown("UIGame/UIGameStart/Start") && Game.Shown("Field"));
        return UIGame.Get.Game;
    }

    // The ball, let go, put into the goal's trigger: the next physics step scores (a step after the
    // kick-off, when the ball has left the goal of the last goal).
    private static void goal(GameController game, string name)
    {
        // The first frame lets the kick-off settle before the ball is moved.
        Player.Frame();
        // Both the ball's owner and the controller's owner are cleared so no player carries the
        // ball back out of the trigger.
        game.Ball.Owner = null;
        game.BallOwner = null;
        game.Ball.transform.position = Scene.Lookup("Field/" + name).transform.position;
        // This second frame is the physics step that registers the goal.
        Player.Frame();
    }

    // Three goals into a goal, then the /pveend reply (which always earns money).
    private static void finish(GameController game, string name)
    {
        Game.Press("UIGame/UIGameStart/Start");
        for (int i = 0; i < 3; i++)
            goal(game, name);
        // Three goals for one side end the match, which the wait on the result's money line
        // depends on.
        Assert.Equal(3, UIGame.Get.Scores.Max());
        Game.Until(() => Game.Shown("UIGame/UIGameResult/Money"));
    }

    [Fact]
    public void TheStageScreenShowsTheNextFightTheGroupTheCupAndTheTutorials()
    {
        newTeam("stage");
        Game.Press("UIMain/TopRight/0");

        TTeam team = TeamManager.Team;
        // The next opponent is the group's second entry; entry 0 is the player's own country.
        TCountry enemy = TeamManager.Countrys[team.PVETeams[1].No];
        Assert.Equal(TeamManager.GetPVETitle(0), Game.Label(Tab0 + "Title/Label"));
        Assert.NotEqual(string.Empty, Game.Label(Tab0 + "Title/Label"));
        Assert.Equal(TeamManager.CountryName(team.PVETeams[1].No), Game.Label(Tab0 + "Country/Header/Title"));
        Assert.Equal(TeamManager.CountryFlag(team.PVETeams[1].No), Scene.Lookup(Tab0 + "Country/Flag").GetComponent<UISprite>().spriteName);
        int[] ids = { enemy.Id0, enemy.Id1, enemy.Id2, enemy.Id3, enemy.Id4 };
        for (int i = 0; i < 5; i++)
            Assert.Equal(TeamManager.PlayerName(ids[i]), Game.Label(Tab0 + "Players/" + i + "/Header/Label"));
        // The award sprite is named from the opponent's country number plus one.
        Assert.Equal("ui_item_" + (team.PVETeams[1].No + 1), Scene.Lookup(Tab0 + "Items/0/UISprite").GetComponent<UISprite>().spriteName);
        // Start costs six power, shown as -6, and Reset stays hidden while the season can still be
        // played.
        Assert.Equal("-6", Game.Label(Tab0 + "Button/Power/Label"));
        Assert.True(Game.Shown(Tab0 + "Button/Start"));
        Assert.False(Game.Shown(Tab0 + "Button/Reset"));

        Game.Press("UIStage/Center/TopLine/Tabs/Tab1");
        // Group rows 1 to 4 show entries 0 to 3, each as a country name followed by 0.
        for (int i = 0; i < 4; i++)
            Assert.Equal(TeamManager.CountryName(team.PVETeams[i].No) + "0", Game.Label("UIStage/Center/Tabs/Tab1/Group1/" + (i + 1) + "/UILabel"));

        // A one-entry cup whose first game is against country 7 at 2-1 fills cell 49's second team
        // and first score.
        TeamManager.Team.PVECup = new[] { new TGameTeam { No = 3, Games = new[] { new TGame { No2 = 7, Score1 = 2, Score2 = 1 } } } };
        Game.Press("UIStage/Center/TopLine/Tabs/Tab2");
        Assert.Equal(TeamManager.CountryName(7), Game.Label("UIStage/Center/Tabs/Tab2/49/UILabelTeam2"));
        Assert.Equal("2", Game.Label("UIStage/Center/Tabs/Tab2/49/UILabelScore1"));

        Game.Press("UIStage/Center/TopLine/Tabs/Tab3");
        // The five tutorial headers take texts 314 to 318.
        for (int i = 0; i < 5; i++)
            Assert.Equal(TextConst.S(314 + i), Game.Label("UIStage/Center/Tabs/Tab3/Tutorial" + i + "/Header/Title"));
    }

    [Fact]
    public void ResetAsksChargesSixPowerAndShowsANewGroupButNotUnderSixPower()
    {
        newTeam("reset");
        Game.Press("UIMain/TopRight/0");
        Game.Press("UIStage/Center/TopLine/Tabs/Tab1");
        // Reset first asks with text 304; only Yes charges the six power, and the test waits for
        // that drop.
        Game.Press("UIStage/Center/Tabs/Tab1/Reset");
        Assert.Equal(TextConst.S(304), Game.Label("UIDialog/Window/LabelDialog"));
        int power = TeamManager.Team.Power;
        Game.Press("UIDialog/Window/Mode1/Yes");
        Game.Until(() => TeamManager.Team.Power == power - 6);

        TGameTeam[] group = TeamManager.Team.PVETeams;
        // The new group has four different countries with the player's own first and no games yet,
        // and Tab 0 then names the new second entry.
        Assert.Equal(4, group.Select(t => t.No).Distinct().Count());
        Assert.Equal(TeamManager.Team.Country, group[0].No);
        Assert.All(group, t => Assert.Empty(t.Games));
        Assert.Equal(TeamManager.CountryName(group[3].No) + "0", Game.Label("UIStage/Center/Tabs/Tab1/Group1/4/UILabel"));
        Assert.Equal(TeamManager.CountryName(group[1].No), Game.Label(Tab0 + "Country/Header/Title"));

        // One short of six power, no dialog opens and hint 167 is formatted with the six needed.
        TeamManager.Team.Power = 5;
        Game.Press("UIStage/Center/Tabs/Tab1/Reset");
        Assert.False(Game.Shown("UIDialog"));
        Assert.Equal(string.Format(TextConst.S(167), 6), Game.Label("UIHint/Label"));
    }

    [Fact]
    public void AMatchPlaysItselfToItsEndAndPveEndAppliesTheResult()
    {
        newTeam("match");
        int power = TeamManager.Team.Power, money = TeamManager.Team.Money;
        TGameTeam enemy = TeamManager.Team.PVETeams[1];
        GameController game = startMatch();

        // Starting the match has already taken the six power.
        Assert.Equal(power - 6, TeamManager.Team.Power);
        // The opponent appears on the Score1 side, and each side fields five players.
        Assert.Equal(TeamManager.CountryName(enemy.No), Game.Label("UIGame/TopInfo/Score1/TeamName"));
        Assert.Equal(TeamManager.CountryFlag(enemy.No), Scene.Lookup("UIGame/TopInfo/Score1/Flag").GetComponent<UISprite>().spriteName);
        Assert.Equal(TeamManager.GetPVETitle(0), Game.Label("UIGame/UIGameStart/Header/Title"));
        Assert.Equal(new[] { 5, 5 }, game.Teams.Select(t => t.Count));

        Game.Press("UIGame/UIGameStart/Start");
        // Counts possession changes while polling; owner starts at 0, so a team-1 owner counts at
        // once, and team-0 owners count only after team 1 had the ball.
        int changes = 0, owner = 0;
        Game.Until(() =>
        {
            changes += game.BallOwner && game.BallOwner.Team != owner ? 1 : 0;
            owner = game.BallOwner ? game.BallOwner.Team : owner;
            return Game.Shown("UIGame/UIGameResult");
        }, 60);

        int[] scores = UIGame.Get.Scores;
        // A match ends either at three goals or when the clock runs out.
        Assert.True(scores.Max() == 3 || UIGame.Get.GameTime <= 0);
        Assert.True(changes > 0, "possession never changed");
        // Text 76, 77 or 78 follows the score comparison: a win, a loss, or equal scores.
        Assert.Equal(TextConst.S(scores[0] > scores[1] ? 76 : scores[0] < scores[1] ? 77 : 78), Game.Label("UIGame/UIGameResult/GameResultText"));
        Assert.Equal(TeamManager.Records.Sum(r => r.Shoot).ToString(), Game.Label("UIGame/UIGameResult/Records1/Record1"));
        Assert.Equal(scores[1].ToString(), Game.Label("UIGame/UIGameResult/Records2/Record12"));
        Assert.EndsWith("%", Game.Label("UIGame/UIGameResult/Records1/Record4"));
        Assert.True(TeamManager.Records.Sum(r => r.RunDistance + r.DribbleDistance) > 0);

        // The /pveend reply lands after the result screen; it books this game as PVETeams[0]'s
        // only game, with opponent and scores in order, and one game for every other group team
        // too.
        Game.Until(() => TeamManager.Team.PVETeams[0].Games.Length == 1);
        TGame played = TeamManager.Team.PVETeams[0].Games[0];
        Assert.Equal((enemy.No, scores[0], scores[1]), (played.No2, played.Score1, played.Score2));
        Assert.All(TeamManager.Team.PVETeams, t => Assert.Single(t.Games));
        // Money rises by 500 for a win and 100 otherwise, and Next Stage appears only after a win.
        Assert.Equal(money + (scores[0] > scores[1] ? 500 : 100), TeamManager.Team.Money);
        Assert.Equal(scores[0] > scores[1], Game.Shown("UIGame/UIGameResult/NextStage"));
    }

    [Fact]
    public void AGoalIsTheBallInAGoalsTriggerAndPlayRestartsFromTheCentre()
    {
        newTeam("goal");
        GameController game = startMatch();
        Game.Press("UIGame/UIGameStart/Start");

        // Goal1 scores for team 0.
        goal(game, "Goal1");

        Assert.Equal(new[] { 1, 0 }, UIGame.Get.Scores);
        Assert.Equal("1", Game.Label("UIGame/TopInfo/Score0/Score"));
        Assert.True(Game.Shown("UIGame/Goal"));
        Assert.True(Scene.Lookup("Goal(Clone)").GetComponent<ParticleSystem>().isPlaying);
        // The conceding team 1 restarts within 2 units of the centre with the ball attached to its
        // new owner, and Turn0 is shown.
        Assert.Equal(1, game.BallOwner.Team);
        Assert.True(Vector3.Distance(game.Ball.transform.position, Vector3.zero) < 2);
        Assert.True(Game.Shown("UIGame/Turn0"));
        Assert.Equal(game.BallOwner.gameObject, game.Ball.Owner);

        // Setting the clock to 0.1 seconds and running 0.2 ends play, and the 1-0 lead shows as
        // the win text.
        UIGame.Get.GameTime = 0.1f;
        Game.Frames(0.2f);
        Assert.False(game.Playing);
        Assert.Equal(TextConst.S(76), Game.Label("UIGame/UIGameResult/GameResultText"));
    }

    [Fact]
    public void ATeamButtonPassesAndPauseStopsTimeAndTheZoomUntilExit()
    {
        newTeam("pass");
        GameController game = startMatch();
        Game.Press("UIGame/UIGameStart/Start");
        PlayerBehaviour passer = game.BallOwner;
        // Team button 2 targets the third player of team 0.
        PlayerBehaviour receiver = game.Teams[0][2];

        Game.Press("UIGame/Team/2");
        // The pass animation starts at once and the ball heads for the receiver, who owns it
        // within the wait.
        Assert.True(passer.GetComponent<Animation>().IsPlaying(PlayerActions.Pass));
        Assert.Equal(receiver.gameObject, game.Ball.followObject);
        Game.Until(() => game.BallOwner, 5);
        Assert.Equal(receiver, game.BallOwner);

        // Pause sets the time scale to 0, so the ball stays exactly where it was over a full
        // second.
        Game.Press("UIGame/Pause");
        Vector3 ball = game.Ball.transform.position;
        Game.Frames(1);
        Assert.Equal(0, Time.timeScale);
        Assert.True(game.IsPause && Game.Shown("UIGame/UIGameInformation"));
        Assert.Equal(ball, game.Ball.transform.position);
        // RoomIn pressed while paused leaves the label reading Room In.
        Game.Press("UIGame/RoomIn");
        Assert.Equal("Room\nIn", Game.Label("UIGame/RoomIn/Label"));

        // Unpaused, RoomIn flips the label to Room Out and brings the camera within 13 units of
        // the ball; pressing again sends it back beyond 30 units from the centre.
        Game.Press("UIGame/Pause");
        Game.Press("UIGame/RoomIn");
        Game.Frames(1);
        Assert.Equal("Room\nOut", Game.Label("UIGame/RoomIn/Label"));
        Assert.True(Vector3.Distance(UIController.Get.SceneCamera.transform.position, game.Ball.transform.position) < 13);
        Game.Press("UIGame/RoomIn");
        Assert.True(Vector3.Distance(UIController.Get.SceneCamera.transform.position, Vector3.zero) > 30);

        Game.Press("UIGame/Pause");
        // Leaving through the pause panel needs the confirm dialog; afterwards the time scale is
        // back to 1, the hub shows and the field object is gone.
        Game.Press("UIGame/UIGameInformation/Exit");
        Game.Press("UIDialog/Window/Mode1/Yes");
        Game.Frames(1);
        Assert.Equal(1, Time.timeScale);
        Assert.False(UIGame.Visible);
        Assert.True(UIMain.Visible);
        Assert.Null(Scene.Lookup("Field"));
    }

    [Fact]
    public void WinningEveryGameGoesThroughTheGroupAndTheCupWithNextStage()
    {
        newTeam("cup");
        GameController game = startMatch();
        // FightCount and cup size after each straight win: the first two wins leave no cup, the
        // third builds an 8-entry cup, and later wins grow it to 12, 14 and 16 while FightCount
        // goes 4, 5, 7, 8.
        int[] counts = { 1, 2, 3, 4, 5, 7, 8 };
        int[] cups = { 0, 0, 8, 12, 14, 16, 16 };
        for (int i = 0; i < counts.Length; i++)
        {
            finish(game, "Goal1");
            Assert.Equal(TextConst.S(76), Game.Label("UIGame/UIGameResult/GameResultText"));
            Assert.Equal(cups[i], TeamManager.Team.PVECup.Length);
            Assert.Equal(counts[i], TeamManager.Team.FightCount);
            Assert.Equal(TeamManager.GetPVETitle(counts[i]), Game.Label("UIGame/UIGameResult/NextGame"));
            Assert.True(Game.Shown("UIGame/UIGameResult/ItemAward0"));
            // The seventh win ends the season, so Next Stage shows only for the first six and the
            // loop starts no further match.
            Assert.Equal(i < 6, Game.Shown("UIGame/UIGameResult/NextStage"));
            if (i < 6)
                startMatch("UIGame/UIGameResult/NextStage");
        }
        // The champion sits in the cup's last entry, CupWin counts one, and the group score reads
        // 9.
        Assert.Equal(TeamManager.Team.Country, TeamManager.Team.PVECup[15].No);
        Assert.Equal(1, TeamManager.Team.CupWin);
        Assert.Equal(9, TeamManager.Team.PVETeams[0].Score);
    }

    [Fact]
    public void ALossEndsTheSeasonAndTheStageOffersReset()
    {
        newTeam("loss");
        GameController game = startMatch();
        // Goal0 gives the opponent the three goals.
        finish(game, "Goal0");
        Assert.Equal(TextConst.S(77), Game.Label("UIGame/UIGameResult/GameResultText"));
        Assert.False(Game.Shown("UIGame/UIGameResult/NextStage"));

        Game.Press("UIGame/UIGameResult/Exit");
        Game.Press("UIMain/TopRight/0");
        // After the loss the stage offers Reset instead of Start and titles itself with
        // GetPVETitle(8); resetting brings Start back and FightCount to 0.
        Assert.True(Game.Shown(Tab0 + "Button/Reset"));
        Assert.False(Game.Shown(Tab0 + "Button/Start"));
        Assert.Equal(TeamManager.GetPVETitle(8), Game.Label(Tab0 + "Title/Label"));
        Game.Press(Tab0 + "Button/Reset");
        Game.Press("UIDialog/Window/Mode1/Yes");
        Game.Until(() => Game.Shown(Tab0 + "Button/Start"));
        Assert.Equal(0, TeamManager.Team.FightCount);
    }

    [Fact]
    public void AWonPieceOfEquipmentTakesACellOfItsOwnAndIsEquippedAlone()
    {
        newTeam("won-gear");
        // Stage 0's items made all its first one, a Basic Shirt (kind 1, the card's slot 0).
        TStageLv stage = GameServer.Server.StageLvs[0];
        GameServer.Server.StageLvs[0].ItemID2 = GameServer.Server.StageLvs[0].ItemID3 = stage.ItemID1;
        try
        {
            finish(startMatch(), "Goal1");
            // The won piece must land in a second, separate bag entry rather than raise the count
            // of the existing one.
            Game.Until(() => TeamManager.Team.Items.Count(i => i.ID == stage.ItemID1) == 2);
        }
        finally
        {
            GameServer.Server.StageLvs[0] = stage;
        }
        Game.Press("UIGame/UIGameResult/Exit");
        Game.Press("UIMain/Bottom/0");
        Game.Press("UIPlayer/Window/Item/0");
        // Equipping row 0 into slot 0 takes one of the two out of the server bag, leaving exactly
        // one entry of that item with Num 1.
        Game.Press("UIEquipment/Center/View/Anchor/Offset/0/0");
        Game.Until(() => !UIEquipment.Visible && !UIWaitingHttp.Visible);

        Assert.Contains(stage.ItemID1, Game.Account.Team.Players[0].Equipments);
        Assert.Single(Game.Account.Team.Items, i => i.ID == stage.ItemID1 && i.Num == 1);
    }

    /// <summary>
    /// Builds a group or cup entry with one game against the next country number, scored as given.
    /// </summary>
    private static TGameTeam entry(int no, int score1 = 0, int score2 = 0)
    {
        return new TGameTeam { No = no, Games = new[] { new TGame { No2 = no + 1, Score1 = score1, Score2 = score2 } } };
    }

    [Fact]
    public void GetPVETeamReadsTheGroupAndTheCupAndTitlesAndStageRowsFollow()
    {
        newTeam("rules");
        Game.Press("UIMain/TopRight/0");
        // Five power is too little for Start: a dialog titled with text 278 opens, and No leaves
        // the stage screen up.
        TeamManager.Team.Power = 5;
        Game.Press(Tab0 + "Button/Start");
        Assert.Equal(TextConst.S(278), Game.Label("UIDialog/Window/Header/Title"));
        Game.Press("UIDialog/Window/Mode1/No");
        Assert.True(UIStage.Visible);

        // Own country 2 heads the group with a 1-0 game, and GetPVETeam reports a next fight with
        // FightCount 1 against country 6; turning that game into 1-1 makes it return false and set
        // FightCount to 8.
        TeamManager.Team.Country = 2;
        TGameTeam[] group = { entry(2, 1, 0), entry(4), entry(6), entry(8) };
        TeamManager.Team.PVETeams = group;
        Assert.True(TeamManager.GetPVETeam());
        Assert.Equal((1, 6), (TeamManager.Team.FightCount, TeamManager.Team.FightCountry));
        group[0].Games[0].Score2 = 1;
        Assert.False(TeamManager.GetPVETeam());
        Assert.Equal(8, TeamManager.Team.FightCount);

        // Three group games and a 16-entry cup with country 2 at entries 0 and 14 give FightCount
        // 6 against country 3, entry 14's opponent; scoring entry 14's game 2-0, or cutting the
        // cup to 14 entries, makes GetPVETeam return false.
        group[0].Games = new TGame[3];
        TeamManager.Team.PVECup = Enumerable.Range(0, 16).Select(i => entry(i == 0 || i == 14 ? 2 : 20)).ToArray();
        Assert.True(TeamManager.GetPVETeam());
        Assert.Equal((6, 3), (TeamManager.Team.FightCount, TeamManager.Team.FightCountry));
        TeamManager.Team.PVECup[14].Games[0].Score1 = 2;
        Assert.False(TeamManager.GetPVETeam());
        TeamManager.Team.PVECup = TeamManager.Team.PVECup.Take(14).ToArray();
        Assert.False(TeamManager.GetPVETeam());

        // Titles by fight count: 2 formats text 297 with 3, 4 formats text 298 with 8, 7 is text
        // 301, and 9 has none.
        Assert.Equal(string.Format(TextConst.S(297), 3), TeamManager.GetPVETitle(2));
        Assert.Equal(string.Format(TextConst.S(298), 8), TeamManager.GetPVETitle(4));
        Assert.Equal(TextConst.S(301), TeamManager.GetPVETitle(7));
        Assert.Equal(string.Empty, TeamManager.GetPVETitle(9));

        // Stage rows are found at 32 times the first argument plus the second: (1, 4) reads row 36
        // and (2, 3) reads row 67, while (3, 0) and (5, 0) both read row 95.
        Assert.Equal(TeamManager.StageLvs[32 + 4].StageLv, TeamManager.getStageLv(1, 4));
        Assert.Equal(TeamManager.StageLvs[64 + 3].StarLv, TeamManager.getStarLv(2, 3));
        Assert.Equal(TeamManager.StageLvs[95].StarNum, TeamManager.getStarNum(3, 0));
        Assert.Equal(TeamManager.StageLvs[95].StagePower, TeamManager.getStagePower(5, 0));

        // A negative fight count makes the power check fail without opening its dialog.
        TeamManager.Team.FightCount = -1;
        Assert.False(TeamManager.CheckPVEPower());
        Assert.False(Game.Shown("UIDialog"));
    }
}
