// The server stand-in's paths of one area: team management: bag, items, national team.
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    public static partial class Server
    {
        private static void mapItems(WebApplication app)
        {
        }
    }
}
