// The server stand-in's paths of one area: world Cup schedule and bets.
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace GameServer
{
    public static partial class Server
    {
        /// <summary>The data host's schedule.json: the games that bets are placed on and paid by.</summary>
        public static TScheduleData[] Schedule;

        /// <summary>The server's clock (UTC) that finishes the schedule's games; the tests set it.</summary>
        public static Func<DateTime> Clock = () => DateTime.UtcNow;

        private static void mapBets(WebApplication app)
        {
            Schedule = JsonConvert.DeserializeObject<TScheduleData[]>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "gamedata", "schedule.json")));
            app.MapGet("/gamedata/schedule.json", () => Results.Text(JsonConvert.SerializeObject(
                Schedule.Select(game => { game.Finished = finished(game) ? 1 : 0; return game; })), "application/json"));
            app.MapPost("/bet", ctx => handle(ctx, true, bet));
            app.MapPost("/betaward", ctx => handle(ctx, true, betAward));
        }

        // A game is Finished once two hours have passed since its kickoff (UTC, 2014) on the server's clock.
        private static bool finished(TScheduleData game)
        {
            return Clock() >= new DateTime(2014, game.Month, game.Date, game.Hour, 0, 0, DateTimeKind.Utc).AddHours(2);
        }

        // bet: a stake of 50 to 8000 diamonds on a game of the schedule not yet finished, kinds 0-1 the
        // handicap's sides, 2-4 the total goals; the stake is taken at once.
        private static object bet(HttpContext ctx, Account account, IFormCollection form)
        {
            TTeam team = created(account).Team;
            int index = number(form, "Index");
            int kind = number(form, "Kind");
            int diamond = number(form, "Diamond");
            if (index < 0 || index >= Schedule.Length || kind < 0 || kind > 4)
                throw new Refusal("This bet does not exist.");
            if (finished(Schedule[index]))
                throw new Refusal("This game is over.");
            if (diamond < 50 || diamond > 8000)
                throw new Refusal("A bet is 50 to 8000 diamonds.");
            if (diamond > team.Diamond)
                throw new Refusal("Not enough diamonds.");
            account.Team.Diamond -= diamond;
            account.Team.Bets = team.Bets.Append(new TBet { Index = index, Kind = kind, Diamond = diamond }).ToArray();
            return new TBetResult { Bets = account.Team.Bets, Diamond = account.Team.Diamond };
        }

        // betaward: every won bet not yet collected pays its stake times its odds times 0.965.
        private static object betAward(HttpContext ctx, Account account, IFormCollection form)
        {
            TTeam team = created(account).Team;
            for (int i = 0; i < team.Bets.Length; i++)
            {
                TScheduleData game = Schedule[team.Bets[i].Index];
                if (team.Bets[i].Get || !won(game, team.Bets[i].Kind))
                    continue;
                float[] odds = { game.Rate0, game.Rate1, game.Sum0, game.Sum1, game.Sum2 };
                account.Team.Diamond += (int)Math.Floor(team.Bets[i].Diamond * odds[team.Bets[i].Kind] * 0.965f);
                team.Bets[i].Get = true;
            }
            return new TBetResult { Bets = team.Bets, Diamond = account.Team.Diamond };
        }

        // TeamManager.GetBetResult's rules: a side with its handicap added scores more, or the total goals
        // are 0-1, 2-3, or 4 and more.
        private static bool won(TScheduleData game, int kind)
        {
            float goals = game.Result0 + game.Result1;
            if (!finished(game))
                return false;
            switch (kind)
            {
                case 0:
                    return game.Result0 + game.Score0 > game.Result1;
                case 1:
                    return game.Result1 + game.Score1 > game.Result0;
                case 2:
                    return goals < 2;
                case 3:
                    return goals > 1 && goals < 4;
                default:
                    return goals > 3;
            }
        }
    }
}
