// The server stand-in's paths of one area: team name and buying power.
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    public static partial class Server
    {
        private static void mapTeam(WebApplication app)
        {
        }
    }
}
