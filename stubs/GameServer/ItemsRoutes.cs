// The server stand-in's paths of one area: team management: bag, items, national team.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace GameServer
{
    public static partial class Server
    {
        private static void mapItems(WebApplication app)
        {
            app.MapPost("/itemcolorupgrade", ctx => handle(ctx, true, itemColorUpgrade));
            app.MapPost("/changecountry", ctx => handle(ctx, true, changeCountry));
        }

        private static int bagIndex(TTeam team, IFormCollection form)
        {
            int index = number(form, "ItemIndex");
            if (index < 0 || index >= team.Items.Length)
                throw new Refusal("This item is not in the bag.");
            return index;
        }

        // useitem on a chest (PlayerIndex -1): one chest less, and by the chest's rates one of its
        // items ID1..ID5 (effect 5) or players ID1..ID5 (effect 8; a player already held gains a book).
        // The answer carries the whole bag, as two items of one ID are two cells.
        private static object openChest(HttpContext ctx, Account account, IFormCollection form)
        {
            TTeam team = created(account).Team;
            int index = bagIndex(team, form);
            TItemData chest = Items.FirstOrDefault(i => i.ID == team.Items[index].ID);
            if (chest.UseTarget != 1 || (chest.Effect != 5 && chest.Effect != 8))
                throw new Refusal("This item cannot be opened.");
            int[] ids = { chest.ID1, chest.ID2, chest.ID3, chest.ID4, chest.ID5 };
            int[] rates = { chest.Rate1, chest.Rate2, chest.Rate3, chest.Rate4, chest.Rate5 };
            int roll = random.Next(rates.Sum());
            int got = 0;
            while (roll >= rates[got])
                roll -= rates[got++];

            var result = new TOpenGemResult { DelIndex = index, Del = team.Items[index].Num - 1, AddIndex = -1, PlayerIndex = -1 };
            List<TItem> items = team.Items.ToList();
            if (result.Del > 0)
                items[index] = new TItem { ID = chest.ID, Num = result.Del, Color = team.Items[index].Color };
            else
                items.RemoveAt(index);
            if (chest.Effect == 5)
            {
                result.ID = ids[got];
                result.Item = new TItem { ID = ids[got], Num = 1 };
                result.AddIndex = items.Count;
                items.Add(result.Item);
            }
            else
            {
                result.PlayerIndex = Array.FindIndex(team.Players, p => p.ID == ids[got]);
                if (result.PlayerIndex >= 0)
                    team.Players[result.PlayerIndex].Books++;
                else
                {
                    result.PlayerIndex = team.Players.Length;
                    team.AddPlayer(NewPlayer(ids[got], GreatPlayers.First(p => p.ID == ids[got]).Position));
                }
                result.Player = team.Players[result.PlayerIndex];
            }
            team.Items = result.Items = items.ToArray();
            account.Team = team;
            return result;
        }

        // itemcolorupgrade: the item takes the next colour (up to 3) by consuming another item of its ID
        // and colour; Del/DelIndex name the one consumed, AddIndex/Item the raised one after that.
        private static object itemColorUpgrade(HttpContext ctx, Account account, IFormCollection form)
        {
            TTeam team = created(account).Team;
            int index = bagIndex(team, form);
            TItem item = team.Items[index];
            TItemData data = Items.FirstOrDefault(i => i.ID == item.ID);
            if (data.Kind < 1 || data.Kind > 5 || item.Color >= 3)
                throw new Refusal("This item cannot be upgraded.");
            TItem[] bag = team.Items;
            int other = Enumerable.Range(0, bag.Length).Where(i => i != index && bag[i].ID == item.ID && bag[i].Color == item.Color).DefaultIfEmpty(-1).First();
            if (other < 0)
                throw new Refusal("Upgrading takes a second " + data.NameEN + " of the same colour.");
            item.Color++;
            team.Items[index] = item;
            team.DelItem(other);
            account.Team = team;
            return new TOpenGemResult { ID = item.ID, DelIndex = other, Del = 0, AddIndex = other < index ? index - 1 : index, Item = item, PlayerIndex = -1 };
        }

        // changecountry: the team plays as a country whose five players it all holds; the answer is the country's number.
        private static object changeCountry(HttpContext ctx, Account account, IFormCollection form)
        {
            TTeam team = created(account).Team;
            int no = countryNumber(form, "Country");
            if (!countryPlayers(no).All(id => team.Players.Any(p => p.ID == id)))
                throw new Refusal("Hold all five players of " + Countrys[no].NameEN + " first.");
            account.Team.Country = no;
            return no.ToString();
        }
    }
}
