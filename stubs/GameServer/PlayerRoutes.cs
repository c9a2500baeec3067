// The server stand-in's paths of one area: player card: equipping and upgrades.
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public static partial class Server
    {
        private static void mapPlayer(WebApplication app)
        {
            app.MapPost("/useitem", ctx => handle(ctx, true, useItem));
            app.MapPost("/playercolorupgrade", ctx => handle(ctx, true, playerColorUpgrade));
            app.MapPost("/playerstarupgrade", ctx => handle(ctx, true, playerStarUpgrade));
        }

        private static int playerIndex(Account account, IFormCollection form)
        {
            int index = number(form, "PlayerIndex");
            if (index < 0 || index >= created(account).Team.Players.Length)
                throw new Refusal("This player is not in the team.");
            return index;
        }

        // useitem: the bag's item moves into the player's equipment slot of its kind; an item that the
        // slot held goes back to the bag in its place. Without a player (PlayerIndex -1) a chest is opened.
        private static object useItem(HttpContext ctx, Account account, IFormCollection form)
        {
            if (number(form, "PlayerIndex") < 0)
                return openChest(ctx, account, form);
            int index = playerIndex(account, form);
            int itemIndex = number(form, "ItemIndex");
            if (itemIndex < 0 || itemIndex >= account.Team.Items.Length)
                throw new Refusal("This item is not in the bag.");
            TItemData item = Items.FirstOrDefault(i => i.ID == account.Team.Items[itemIndex].ID);
            if (item.Kind < 1 || item.Kind > 5)
                throw new Refusal("This item is not equipment.");
            int[] equipments = account.Team.Players[index].Equipments;
            if (item.Lv > account.Team.Players[index].Lv)
                throw new Refusal("The player's level is too low for this item.");
            TOpenGemResult result = new TOpenGemResult { DelIndex = itemIndex, PlayerIndex = index };
            if (equipments[item.Kind - 1] == 0)
                account.Team.DelItem(itemIndex);
            else
            {
                result.Del = 1;
                result.Item = new TItem { ID = equipments[item.Kind - 1], Num = 1 };
                account.Team.Items[itemIndex] = result.Item;
            }
            equipments[item.Kind - 1] = item.ID;
            result.Player = account.Team.Players[index];
            return result;
        }

        // playercolorupgrade: with every slot filled the player's colour goes up by one and the
        // equipment is used up.
        private static object playerColorUpgrade(HttpContext ctx, Account account, IFormCollection form)
        {
            int index = playerIndex(account, form);
            TPlayerAttribute player = account.Team.Players[index];
            if (player.Color >= GameConst.Max_PlayerColor)
                throw new Refusal("The player is at the highest colour.");
            if (player.Equipments == null || player.Equipments.Contains(0))
                throw new Refusal("The player needs all five pieces of equipment.");
            account.Team.Players[index].Color++;
            account.Team.Players[index].Equipments = new int[player.Equipments.Length];
            return new TOpenGemResult { PlayerIndex = index, Player = account.Team.Players[index] };
        }

        // playerstarupgrade: the player's books pay for one more star.
        private static object playerStarUpgrade(HttpContext ctx, Account account, IFormCollection form)
        {
            int index = playerIndex(account, form);
            TPlayerAttribute player = account.Team.Players[index];
            if (player.Star >= GameConst.Max_PlayerStar)
                throw new Refusal("The player is at the highest star.");
            int books = GameConst.GetUpgradeStarCount(player.Star, player.Lv);
            if (player.Books < books)
                throw new Refusal("The player has too few books.");
            account.Team.Players[index].Books -= books;
            account.Team.Players[index].Star++;
            return new TOpenGemResult { PlayerIndex = index, Player = account.Team.Players[index] };
        }
    }
}
