// The server stand-in's paths of one area: mall: money and diamond packs.
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    public static partial class Server
    {
        private static void mapMall(WebApplication app)
        {
        }
    }
}
