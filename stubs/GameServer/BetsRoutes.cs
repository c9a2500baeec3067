// The server stand-in's paths of one area: world Cup schedule and bets.
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    public static partial class Server
    {
        private static void mapBets(WebApplication app)
        {
        }
    }
}
