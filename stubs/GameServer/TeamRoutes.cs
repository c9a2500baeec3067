// The server stand-in's paths of one area: team name and buying power.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public static partial class Server
    {
        private static void mapTeam(WebApplication app)
        {
            app.MapPost("/teamname", ctx => handle(ctx, true, teamName));
            app.MapPost("/buypower", ctx => handle(ctx, true, buyPower));
        }

        // teamname: the team takes the name, and the answer is the name as the team keeps it.
        private static object teamName(HttpContext ctx, Account account, IFormCollection form)
        {
            created(account).Team.TeamName = form["TeamName"].ToString();
            return account.Team.TeamName;
        }

        // buypower: 120 power for (count+2)/2*50 diamonds, and one more buy counted.
        private static object buyPower(HttpContext ctx, Account account, IFormCollection form)
        {
            TTeam team = created(account).Team;
            int price = (team.PowerBuyCount + 2) / 2 * 50;
            if (team.Diamond < price)
                throw new Refusal("Not enough diamonds.");
            account.Team.Diamond -= price;
            account.Team.Power += 120;
            account.Team.PowerBuyCount++;
            return new TResultBuyPower { Diamond = account.Team.Diamond, Power = account.Team.Power, PowerBuyCount = account.Team.PowerBuyCount };
        }
    }
}
