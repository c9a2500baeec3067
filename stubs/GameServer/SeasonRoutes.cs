// The server stand-in's paths of one area: stage screen, match start and end, season reset.
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public static partial class Server
    {
        // The fight each device started with /pvestart and has not ended yet: its FightCount.
        private static readonly Dictionary<Account, int> fights = new Dictionary<Account, int>();

        private static void mapSeason(WebApplication app)
        {
            app.MapPost("/pvestart", ctx => handle(ctx, true, pveStart));
            app.MapPost("/pveend", ctx => handle(ctx, true, pveEnd));
            app.MapPost("/resetseason", ctx => handle(ctx, true, resetSeason));
        }

        /// <summary>
        /// The season's next fight as the client's TeamManager.GetPVETeam reads it: FightCount 0-2 in the
        /// group while the last game was won, 3-7 in the cup while the team's cup game is unplayed (0-0),
        /// with the opponent and the team's cup entry; -1 when the season has no fight left.
        /// </summary>
        private static int nextFight(TTeam team, out int country, out int cup)
        {
            country = -1;
            cup = -1;
            TGame[] games = team.PVETeams[0].Games;
            if (games.Length < 3)
            {
                if (games.Length > 0 && games[games.Length - 1].Score1 <= games[games.Length - 1].Score2)
                    return -1;
                country = team.PVETeams[games.Length + 1].No;
                return games.Length;
            }
            int[] starts = { 0, 8, 12, team.PVECup.Length == 16 && team.PVECup[14].No == team.Country ? 14 : 15 };
            int round = new[] { 8, 12, 14, 16 }.ToList().IndexOf(team.PVECup.Length);
            if (round < 0 || team.PVECup[starts[round]].No != team.Country)
                return -1;
            cup = starts[round];
            TGame game = team.PVECup[cup].Games[0];
            if (game.Score1 != 0 || game.Score2 != 0)
                return -1;
            country = game.No2;
            return round == 3 ? (cup == 14 ? 6 : 7) : round + 3;
        }

        // That many countries other than the team's, drawn at random.
        private static int[] drawCountries(int except, int count)
        {
            return Enumerable.Range(0, Countrys.Length).Where(c => c != except).OrderBy(c => random.Next()).Take(count).ToArray();
        }

        // pvestart: the next fight, its StagePower charged.
        private static object pveStart(HttpContext ctx, Account account, IFormCollection form)
        {
            TTeam team = created(account).Team;
            int country, cup;
            int count = nextFight(team, out country, out cup);
            if (count < 0)
                throw new Refusal("The season has no game left.");
            if (team.Power < StageLvs[count].StagePower)
                throw new Refusal("Not enough power.");
            account.Team.Power -= StageLvs[count].StagePower;
            fights[account] = count;
            return new TPveStartResult { FightCount = count, FightCountry = country, Power = account.Team.Power };
        }

        // In the cup a drawn game goes to penalties: one more goal for either side.
        private static TGame penalties(TGame game)
        {
            if (game.Score1 == game.Score2)
            {
                if (random.Next(2) == 0)
                    game.Score1++;
                else
                    game.Score2++;
            }
            return game;
        }

        // A played game's score: 0 to 3 goals a side.
        private static TGame play(int no2)
        {
            return new TGame { No2 = no2, Score1 = random.Next(4), Score2 = random.Next(4) };
        }

        // A group game between PVETeams a and b: both teams keep it, the winner earns 3 points, a draw 1 each.
        private static void groupGame(TGameTeam[] group, int a, int b, TGame game)
        {
            group[a].Games = group[a].Games.Append(game).ToArray();
            group[b].Games = group[b].Games.Append(new TGame { No2 = group[a].No, Score1 = game.Score2, Score2 = game.Score1 }).ToArray();
            group[a].Score += game.Score1 > game.Score2 ? 3 : game.Score1 == game.Score2 ? 1 : 0;
            group[b].Score += game.Score2 > game.Score1 ? 3 : game.Score1 == game.Score2 ? 1 : 0;
        }

        // A cup game: the team's is left unplayed (0-0) for the team to play, the others are played at once.
        private static TGameTeam cupGame(int no, int no2, bool played)
        {
            return new TGameTeam { No = no, Games = new[] { played ? penalties(play(no2)) : new TGame { No2 = no2 } } };
        }

        private static int winner(TGameTeam entry, bool won)
        {
            return (entry.Games[0].Score1 > entry.Games[0].Score2) == won ? entry.No : entry.Games[0].No2;
        }

        // The next cup round after the team won the game at from: the round's winners paired in order, the
        // team's game first; after the semi-finals (12, 13) the losers' third-place game (14) comes before
        // the final (15).
        private static TGameTeam[] nextRound(TGameTeam[] cup, int from, int to)
        {
            List<TGameTeam> round = new List<TGameTeam>();
            if (to - from == 2)
                round.Add(cupGame(winner(cup[from], false), winner(cup[from + 1], false), true));
            for (int i = from; i < to; i += 2)
                round.Add(cupGame(winner(cup[i], true), winner(cup[i + 1], true), i != from));
            return cup.Concat(round).ToArray();
        }

        // pveend: the started fight's score (Score1 ours, Score2 theirs) is added to the season: in the group
        // with the round's other game, and a won third group game draws the cup of 16 (8 games, the team's
        // first); in the cup each win adds the next round. A win earns the stage's money, experience, the
        // opponent's jersey, one of the stage's items and diamonds; a draw or a loss a fifth of the money.
        // A won piece of equipment takes a cell of its own; other items add to the Num of a cell of their ID.
        private static object pveEnd(HttpContext ctx, Account account, IFormCollection form)
        {
            TTeam team = created(account).Team;
            int count;
            if (!fights.TryGetValue(account, out count))
                throw new Refusal("No game was started.");
            fights.Remove(account);
            int country, cup;
            nextFight(team, out country, out cup);
            TGame game = new TGame { No2 = country, Score1 = number(form, "Score1"), Score2 = number(form, "Score2") };
            if (count < 3)
            {
                int[] others = Enumerable.Range(1, 3).Where(i => i != count + 1).ToArray();
                groupGame(team.PVETeams, 0, count + 1, game);
                groupGame(team.PVETeams, others[0], others[1], play(team.PVETeams[others[1]].No));
                if (count == 2 && game.Score1 > game.Score2)
                {
                    int[] draw = drawCountries(team.Country, 15);
                    account.Team.PVECup = Enumerable.Range(0, 8).Select(i => i == 0 ? cupGame(team.Country, draw[0], false) : cupGame(draw[2 * i - 1], draw[2 * i], true)).ToArray();
                }
            }
            else
            {
                game = penalties(game);
                team.PVECup[cup].Games[0] = game;
                if (game.Score1 > game.Score2 && cup < 14)
                    account.Team.PVECup = nextRound(team.PVECup, cup, new[] { 8, 12, 14 }[count - 3]);
                if (game.Score1 > game.Score2 && cup == 15)
                    account.Team.CupWin++;
            }
            TStageLv stage = StageLvs[count];
            TStageResult result = new TStageResult { ItemIDs = new int[0], PlayerLvs = new TPlayerLv[0] };
            if (game.Score1 > game.Score2)
            {
                account.Team.Money += stage.Money;
                account.Team.Diamond += count + 1;
                int[] found = new[] { stage.ItemID1, stage.ItemID2, stage.ItemID3, stage.ItemID4 }.Where(id => Items.Any(i => i.ID == id)).ToArray();
                result.ItemIDs = new[] { country + 1, found[random.Next(found.Length)] };
                foreach (int id in result.ItemIDs)
                {
                    int kind = Items.First(i => i.ID == id).Kind;
                    int index = kind >= 1 && kind <= 5 ? -1 : account.Team.Items.ToList().FindIndex(i => i.ID == id);
                    if (index >= 0)
                        account.Team.Items[index].Num++;
                    else
                        account.Team.Items = account.Team.Items.Append(new TItem { ID = id, Num = 1 }).ToArray();
                }
                account.Team.Exp += stage.TeamExp;
                while (account.Team.Lv < Exps.Length && account.Team.Exp >= Exps[account.Team.Lv].TeamExp)
                    account.Team.Lv++;
                result.PlayerLvs = team.TeamStart.Select(index => playerExp(account.Team.Players, index, stage.PlayerExp)).ToArray();
            }
            else
                account.Team.Money += stage.Money / 5;
            result.Lv = account.Team.Lv;
            result.Exp = account.Team.Exp;
            result.Money = account.Team.Money;
            result.Diamond = account.Team.Diamond;
            result.Power = account.Team.Power;
            result.CupWin = account.Team.CupWin;
            result.Items = account.Team.Items;
            result.PVETeams = account.Team.PVETeams;
            result.PVECup = account.Team.PVECup;
            return result;
        }

        // A starter's experience: each level takes its row's LvExp, and the rest is kept towards the next.
        private static TPlayerLv playerExp(TPlayerAttribute[] players, int index, int exp)
        {
            players[index].Exp += exp;
            while (players[index].Lv < Exps.Length && players[index].Exp >= Exps[players[index].Lv - 1].LvExp)
            {
                players[index].Exp -= Exps[players[index].Lv - 1].LvExp;
                players[index].Lv++;
            }
            return new TPlayerLv { Index = index, Lv = players[index].Lv, Exp = players[index].Exp };
        }

        // resetseason: for 6 power, a new group of three other countries drawn at random and no cup.
        private static object resetSeason(HttpContext ctx, Account account, IFormCollection form)
        {
            TTeam team = created(account).Team;
            if (team.Power < 6)
                throw new Refusal("Not enough power.");
            account.Team.Power -= 6;
            account.Team.PVETeams = NewSeason(team.Country, drawCountries(team.Country, 3));
            account.Team.PVECup = new TGameTeam[0];
            fights.Remove(account);
            return new TSeasonResult { Power = account.Team.Power, PVETeams = account.Team.PVETeams, PVECup = account.Team.PVECup };
        }
    }
}
