// Stand-in of the game's server and of its data host (a game's server is not rebuilt here): it listens on
// 127.0.0.1, routes by path whatever the host name, keeps each device's team in memory (run as a program,
// also in the file GAME_SERVER_DATA names), applies each request's effect to it and answers in the JSON
// shape the client parses; refusals are "{err: ...}".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace GameServer
{
    /// <summary>A device's account: its team, its session and the attacks waiting to be reported.</summary>
    public class Account
    {
        public TTeam Team;
        public Queue<TAttackInfo> Attacks = new Queue<TAttackInfo>();
    }

    /// <summary>A request the server turns down; the client reads it as {err: Message}.</summary>
    public class Refusal : Exception
    {
        public Refusal(string message) : base(message)
        {
        }
    }

    public static partial class Server
    {
        public const string Version = "Futsal 1.4.0";
        private const string SessionCookie = "session";

        public static readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        private static readonly Dictionary<string, Account> sessions = new Dictionary<string, Account>();
        private static readonly Random random = new Random();
        // The file that keeps the accounts between runs, written after each request; none in the tests.
        private static string dataFile;

        /// <summary>How long /polling holds a request before it answers.</summary>
        public static TimeSpan PollTime = TimeSpan.FromSeconds(3);

        public static TCountry[] Countrys;
        public static TGreatPlayer[] GreatPlayers;
        public static TItemData[] Items;
        public static TStageLv[] StageLvs;
        public static TTrainTime[] TrainTime;
        public static TExp[] Exps;

        public static void Main(string[] args)
        {
            string port = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
            dataFile = Environment.GetEnvironmentVariable("GAME_SERVER_DATA");
            if (File.Exists(dataFile))
                JsonConvert.PopulateObject(File.ReadAllText(dataFile), Accounts);
            WebApplication app = Start(string.IsNullOrEmpty(port) ? 5080 : int.Parse(port), true);
            Console.WriteLine("Game server stand-in listening on " + app.Urls.First());
            app.WaitForShutdown();
        }

        /// <summary>
        /// Loads the game data and starts listening on 127.0.0.1 at port (0 picks a free one); with log, each
        /// request's method and path are written to the console.
        /// </summary>
        public static WebApplication Start(int port, bool log = false)
        {
            loadTables();
            WebApplicationBuilder builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            WebApplication app = builder.Build();
            if (log)
                app.Use((ctx, next) => { Console.WriteLine(ctx.Request.Method + " " + ctx.Request.Path); return next(ctx); });
            map(app);
            app.StartAsync().Wait();
            return app;
        }

        private static T table<T>(string name)
        {
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "GameData", name + ".json")));
        }

        private static void loadTables()
        {
            Countrys = table<TCountry[]>("countrys");
            GreatPlayers = table<TGreatPlayer[]>("greatplayers");
            Items = table<TItemData[]>("items");
            StageLvs = table<TStageLv[]>("stagelv");
            TrainTime = table<TTrainTime[]>("traintime");
            Exps = table<TExp[]>("exps");
        }

        private static void map(WebApplication app)
        {
            app.MapGet("/version", () => Version);
            app.MapGet("/gamedata/{name}", (string name) =>
            {
                string file = Path.Combine(AppContext.BaseDirectory, "gamedata", Path.GetFileName(name));
                return File.Exists(file) ? Results.Text(File.ReadAllText(file), "application/json") : Results.NotFound();
            });
            app.MapGet("/polling", polling);
            app.MapPost("/devicelogin", ctx => handle(ctx, false, deviceLogin));
            app.MapPost("/checksession", ctx => handle(ctx, false, deviceLogin));
            app.MapPost("/createrole", ctx => handle(ctx, true, createRole));
            app.MapPost("/gainpower", ctx => handle(ctx, true, gainPower));
            mapTeam(app);
            mapPlayer(app);
            mapSeason(app);
            mapItems(app);
            mapMall(app);
            mapBets(app);
            mapSocial(app);
        }

        /// <summary>
        /// Runs a request of a signed-in device: the form's sessionID (the last one given) or the session
        /// cookie names the account. The answer is written as it is when a string, else as JSON.
        /// </summary>
        private static async Task handle(HttpContext ctx, bool signedIn, Func<HttpContext, Account, IFormCollection, object> action)
        {
            IFormCollection form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : FormCollection.Empty;
            string answer;
            lock (Accounts)
            {
                try
                {
                    Account account = find(ctx, form);
                    if (signedIn && account == null)
                        throw new Refusal("Please login first.");
                    object result = action(ctx, account, form);
                    answer = result as string ?? JsonConvert.SerializeObject(result);
                }
                catch (Refusal refusal)
                {
                    answer = "{err: " + refusal.Message + "}";
                }
                if (dataFile != null)
                    File.WriteAllText(dataFile, JsonConvert.SerializeObject(Accounts));
            }
            await ctx.Response.WriteAsync(answer);
        }

        private static Account find(HttpContext ctx, IFormCollection form)
        {
            string session = form["sessionID"].LastOrDefault();
            if (string.IsNullOrEmpty(session))
                session = ctx.Request.Cookies[SessionCookie];
            Account account;
            return session != null && sessions.TryGetValue(session, out account) ? account : null;
        }

        /// <summary>The account's team, refused while the device has not created one.</summary>
        private static Account created(Account account)
        {
            if (account.Team.Lv == 0)
                throw new Refusal("You have not created.");
            return account;
        }

        private static int number(IFormCollection form, string name)
        {
            int value;
            if (!int.TryParse(form[name].LastOrDefault(), out value))
                throw new Refusal("Bad " + name + ".");
            return value;
        }

        /// <summary>Ends every session, as a server restart does; devices must check their session again.</summary>
        public static void DropSessions()
        {
            lock (Accounts)
            {
                sessions.Clear();
                foreach (Account account in Accounts.Values)
                    account.Team.sessionID = string.Empty;
            }
        }

        /// <summary>Queues an attack on the device's defending team, reported by its next poll.</summary>
        public static void Attack(string identifier, TAttackInfo attack)
        {
            lock (Accounts)
                Accounts[identifier].Attacks.Enqueue(attack);
        }

        // devicelogin and checksession: the device's team (a new one at Lv 0 for a new Identifier) with a new
        // session; the first login of a UTC day sets the day's power buys back to 0.
        private static object deviceLogin(HttpContext ctx, Account ignored, IFormCollection form)
        {
            string identifier = form["Identifier"].LastOrDefault();
            if (string.IsNullOrEmpty(identifier))
                throw new Refusal("No Identifier.");
            Account account;
            if (!Accounts.TryGetValue(identifier, out account))
            {
                account = new Account { Team = new TTeam(0) };
                account.Team.Identifier = identifier;
                account.Team.CreateTime = DateTime.UtcNow;
                Accounts.Add(identifier, account);
            }
            sessions.Remove(account.Team.sessionID ?? string.Empty);
            account.Team.sessionID = Guid.NewGuid().ToString("N");
            if (account.Team.LoginTime.Date < DateTime.UtcNow.Date)
                account.Team.PowerBuyCount = 0;
            account.Team.LoginTime = DateTime.UtcNow;
            sessions[account.Team.sessionID] = account;
            ctx.Response.Cookies.Append(SessionCookie, account.Team.sessionID);
            if (ctx.Request.Path == "/checksession")
                return new TSessionResult { sessionID = account.Team.sessionID };
            return account.Team;
        }

        private static async Task polling(HttpContext ctx)
        {
            await Task.Delay(PollTime);
            string answer = string.Empty;
            lock (Accounts)
            {
                Account account = find(ctx, FormCollection.Empty);
                if (account != null && account.Attacks.Count > 0)
                {
                    TAttackInfo attack = account.Attacks.Dequeue();
                    account.Team.Money = Math.Max(0, account.Team.Money + attack.Money);
                    account.Team.Popularity = Math.Max(0, account.Team.Popularity + attack.Popularity);
                    answer = JsonConvert.SerializeObject(new TAttackInformation
                    {
                        Money = account.Team.Money,
                        Popularity = account.Team.Popularity,
                        AttackInfo = new[] { attack },
                    });
                }
            }
            await ctx.Response.WriteAsync(answer);
        }

        public static int MaxPower(TTeam team)
        {
            return 60 + team.Lv / 2;
        }

        // Every ten minutes since PowerCD earn one power, up to the team's maximum.
        private static object gainPower(HttpContext ctx, Account account, IFormCollection form)
        {
            TTeam team = created(account).Team;
            DateTime now = DateTime.UtcNow;
            int earned = (int)((now - team.PowerCD.ToUniversalTime()).TotalSeconds / 600);
            int power = Math.Min(MaxPower(team), team.Power + Math.Max(0, earned));
            account.Team.PowerCD = power >= MaxPower(team) ? now : team.PowerCD.ToUniversalTime().AddSeconds(earned * 600);
            account.Team.Power = Math.Max(team.Power, power);
            return new TGainResult { Power = account.Team.Power, PowerCD = account.Team.PowerCD };
        }

        /// <summary>The player of the table as a new member of a team, at Lv 1 with five empty equipment slots.</summary>
        public static TPlayerAttribute NewPlayer(int id, int position)
        {
            TGreatPlayer great = GreatPlayers.First(p => p.ID == id);
            TPlayerAttribute player = new TPlayerAttribute(0);
            player.ID = id;
            player.Lv = 1;
            player.Star = great.Star;
            player.Position = position;
            player.SkillA = great.SkillA;
            player.SkillALv = 1;
            player.SkillB = great.SkillB;
            player.SkillBLv = 1;
            player.Equipments = new int[5];
            return player;
        }

        /// <summary>A league season: the team's group of four, the team first, no game played.</summary>
        public static TGameTeam[] NewSeason(int country, int[] others)
        {
            return new[] { country }.Concat(others).Select(no => new TGameTeam { No = no, Games = new TGame[0] }).ToArray();
        }

        /// <summary>The country number in the form's field, refused outside the table.</summary>
        private static int countryNumber(IFormCollection form, string field)
        {
            int no = number(form, field);
            if (no < 0 || no >= Countrys.Length)
                throw new Refusal("This country does not exist.");
            return no;
        }

        /// <summary>The ids of a country's five players, Id0 to Id4.</summary>
        private static int[] countryPlayers(int no)
        {
            TCountry country = Countrys[no];
            return new[] { country.Id0, country.Id1, country.Id2, country.Id3, country.Id4 };
        }

        // createrole: the chosen country's five players as starters, a season in its World Cup group,
        // starting money, power and diamonds, one item of each equipment kind and a player pack.
        private static object createRole(HttpContext ctx, Account account, IFormCollection form)
        {
            int no = countryNumber(form, "No");
            if (account.Team.Lv > 0)
                throw new Refusal("The team is already created.");
            int[] ids = countryPlayers(no);
            account.Team.Country = no;
            account.Team.Jersey = no;
            account.Team.Lv = 1;
            account.Team.Money = 5000;
            account.Team.Power = MaxPower(account.Team);
            account.Team.PowerCD = DateTime.UtcNow;
            account.Team.Diamond = 300;
            account.Team.MaxItemNum = 20;
            account.Team.MaxPlayerNum = 20;
            account.Team.Players = ids.Select((id, position) => NewPlayer(id, position)).ToArray();
            account.Team.TeamStart = new[] { 0, 1, 2, 3, 4 };
            account.Team.PVETeams = NewSeason(no, Enumerable.Range(no / 4 * 4, 4).Where(c => c != no).ToArray());
            account.Team.PVECup = new TGameTeam[0];
            account.Team.Items = Enumerable.Range(1, 5)
                .Select(kind => Items.Where(i => i.Kind == kind).OrderBy(i => i.Lv).FirstOrDefault())
                .Append(Items.First(i => i.UseTarget == 1 && i.Effect == 8))
                .Where(i => i.ID > 0).Select(i => new TItem { ID = i.ID, Num = 1 }).ToArray();
            return account.Team;
        }
    }
}
