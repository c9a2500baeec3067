// The server stand-in's paths of one area: rankings, Facebook link and the daily gift.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace GameServer
{
    public static partial class Server
    {
        /// <summary>The diamonds of the daily gift.</summary>
        public const int DayGiftDiamond = 10;

        private static void mapSocial(WebApplication app)
        {
            app.MapPost("/rank", ctx => handle(ctx, true, rank));
            app.MapPost("/fbrank", ctx => handle(ctx, true, fbRank));
            app.MapPost("/linkfb", ctx => handle(ctx, true, linkFB));
            app.MapPost("/daygift", ctx => handle(ctx, true, dayGift));
            // The picture host's profile pictures: a blank picture for every id.
            app.MapGet("/{id}/picture", () => Results.Bytes(new byte[0], "image/png"));
        }

        // The created teams of the accounts as others see them: without their session.
        private static List<TTeam> shown(IEnumerable<Account> accounts)
        {
            return accounts.Where(a => a.Team.Lv > 0).Select(a =>
            {
                TTeam team = a.Team;
                team.sessionID = string.Empty;
                return team;
            }).ToList();
        }

        // rank: every team the server holds; the client ranks them by its kind (Kind) and state (State).
        private static object rank(HttpContext ctx, Account account, IFormCollection form)
        {
            created(account);
            number(form, "Kind");
            number(form, "State");
            return shown(Accounts.Values);
        }

        // fbrank: the teams linked to the Facebook ids of FBids (a JSON list); the client adds its own.
        private static object fbRank(HttpContext ctx, Account account, IFormCollection form)
        {
            string[] ids = JsonConvert.DeserializeObject<string[]>(form["FBids"].LastOrDefault() ?? "[]");
            return shown(Accounts.Values.Where(a => a != account && !string.IsNullOrEmpty(a.Team.FBid) && ids.Contains(a.Team.FBid)));
        }

        // linkfb: links the Facebook account (FBid, FBName, FBData) to the team: "0"; "1" when it belongs to another team.
        private static object linkFB(HttpContext ctx, Account account, IFormCollection form)
        {
            created(account);
            string fbid = form["FBid"].LastOrDefault();
            if (string.IsNullOrEmpty(fbid))
                throw new Refusal("Bad FBid.");
            if (Accounts.Values.Any(a => a != account && a.Team.FBid == fbid))
                return "1";
            account.Team.FBid = fbid;
            account.Team.Name = form["FBName"].LastOrDefault() ?? account.Team.Name;
            account.Team.FBdata = form["FBData"].LastOrDefault() ?? account.Team.FBdata;
            return "0";
        }

        // daygift: the day's diamonds, once a day; GiftDate keeps the day of the last claim (yyyyMMdd).
        private static object dayGift(HttpContext ctx, Account account, IFormCollection form)
        {
            int today = int.Parse(DateTime.UtcNow.ToString("yyyyMMdd"));
            if (created(account).Team.GiftDate == today)
                throw new Refusal("Today's gift is already received, please come back tomorrow.");
            account.Team.GiftDate = today;
            account.Team.Diamond += DayGiftDiamond;
            return new TDayGiftResult { GiftDate = today, Diamond = account.Team.Diamond, Money = account.Team.Money };
        }
    }
}
