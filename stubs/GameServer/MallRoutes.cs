// The server stand-in's paths of one area: mall: money and diamond packs.
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public static partial class Server
    {
        /// <summary>The diamonds of each pack, in the order of UnibillDemo.ItemIds.</summary>
        public static readonly int[] PackDiamonds = { 60, 320, 700, 1500, 4000 };

        private static void mapMall(WebApplication app)
        {
            app.MapPost("/buymoney", ctx => handle(ctx, true, buyMoney));
            app.MapPost("/buydiamond", ctx => handle(ctx, true, buyDiamond));
        }

        // buymoney: the game's own price in diamonds of the amount; money is capped at the game's maximum.
        private static object buyMoney(HttpContext ctx, Account account, IFormCollection form)
        {
            created(account);
            int money = number(form, "Money");
            if (money <= 0)
                throw new Refusal("Bad Money.");
            TeamManager.TrainTime = TrainTime;
            int diamond = TeamManager.ComputeMoneyDiamond(money);
            if (account.Team.Diamond < diamond)
                throw new Refusal("Not enough diamonds.");
            account.Team.Diamond -= diamond;
            account.Team.Money = Math.Min(TeamManager.MaxMoney(), account.Team.Money + money);
            return new TDayGiftResult { Diamond = account.Team.Diamond, Money = account.Team.Money };
        }

        // buydiamond: a pack the store has reported paid adds its diamonds.
        private static object buyDiamond(HttpContext ctx, Account account, IFormCollection form)
        {
            created(account);
            int pack = Array.IndexOf(UnibillDemo.ItemIds, form["id"].ToString());
            if (pack < 0)
                throw new Refusal("This pack does not exist.");
            account.Team.Diamond += PackDiamonds[pack];
            return new TDayGiftResult { Diamond = account.Team.Diamond, Money = account.Team.Money };
        }
    }
}
