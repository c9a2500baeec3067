// The server stand-in's paths by area; each area maps its own.
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    public static partial class Server
    {
        // Team name and buying power.
        private static void mapTeam(WebApplication app)
        {
        }

        // Player card: equipping and upgrades.
        private static void mapPlayer(WebApplication app)
        {
        }

        // Stage screen, match start and end, season reset.
        private static void mapSeason(WebApplication app)
        {
        }

        // Team management: bag, items, national team.
        private static void mapItems(WebApplication app)
        {
        }

        // Mall: money and diamond packs.
        private static void mapMall(WebApplication app)
        {
        }

        // World Cup schedule and bets.
        private static void mapBets(WebApplication app)
        {
        }

        // Rankings, Facebook link and the daily gift.
        private static void mapSocial(WebApplication app)
        {
        }
    }
}
