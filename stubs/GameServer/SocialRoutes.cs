// The server stand-in's paths of one area: rankings, Facebook link and the daily gift.
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    public static partial class Server
    {
        private static void mapSocial(WebApplication app)
        {
        }
    }
}
