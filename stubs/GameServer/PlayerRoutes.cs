// The server stand-in's paths of one area: player card: equipping and upgrades.
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    public static partial class Server
    {
        private static void mapPlayer(WebApplication app)
        {
        }
    }
}
