// The server stand-in's paths of one area: stage screen, match start and end, season reset.
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    public static partial class Server
    {
        private static void mapSeason(WebApplication app)
        {
        }
    }
}
