// Stand-in for the Facebook SDK (a sign-in service): Init calls back, Login signs in the stand-in's own
// user, API("/me") and API("/me/friends") answer JSON built from that user and friends list, Logout signs
// out. The user comes from the settings FB_USER_ID and FB_USER_NAME, the friends from FB_FRIENDS
// ("id:name;id:name").
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook;

public class FBResult
{
    public FBResult(string text, string error = null)
    {
        Text = text;
        Error = error;
    }

    public string Error { get; private set; }
    public string Text { get; private set; }
}

public static class FB
{
    private static string userId = string.Empty;

    public static bool IsLoggedIn
    {
        get { return !string.IsNullOrEmpty(userId); }
    }

    public static string UserId
    {
        get { return userId; }
    }

    private static string setting(string name, string fallback)
    {
        string value = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(value) ? fallback : value;
    }

    /// <summary>
    /// Calls onInitComplete at once and ignores onHideUnity and authResponse, whereas the SDK's
    /// Init sets itself up first.
    /// </summary>
    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        if (onInitComplete != null)
            onInitComplete();
    }

    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        userId = setting("FB_USER_ID", "100001");
        if (callback != null)
            callback(new FBResult(Newtonsoft.Json.JsonConvert.SerializeObject(new { user_id = userId })));
    }

    public static void Logout()
    {
        userId = string.Empty;
    }

    /// <summary>
    /// Does nothing and never calls callback, whereas the SDK's PublishInstall reports the install
    /// to Facebook.
    /// </summary>
    public static void PublishInstall(FacebookDelegate callback = null)
    {
    }

    /// <summary>
    /// Ignores method and answers from local settings, whereas the SDK sends the query to the Graph
    /// API.
    /// </summary>
    public static void API(string query, HttpMethod method, FacebookDelegate callback = null)
    {
        if (callback == null)
            return;
        if (!IsLoggedIn)
        {
            callback(new FBResult(string.Empty, "An active access token must be used to query information about the current user."));
            return;
        }
        object answer;
        if (query == "/me")
        {
            answer = new { id = userId, name = setting("FB_USER_NAME", "Facebook User") };
        }
        else if (query == "/me/friends")
        {
            var friends = setting("FB_FRIENDS", string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(f => f.Split(new[] { ':' }, 2)).Select(f => new Dictionary<string, string> { { "id", f[0] }, { "name", f.Length > 1 ? f[1] : f[0] } });
            answer = new { data = friends.ToArray() };
        }
        else
        {
            callback(new FBResult(string.Empty, "Unknown path " + query));
            return;
        }
        callback(new FBResult(Newtonsoft.Json.JsonConvert.SerializeObject(answer)));
    }
}

namespace Facebook
{
    public enum HttpMethod
    {
        GET = 0,
        POST = 1,
        DELETE = 2,
    }

    public delegate void FacebookDelegate(FBResult result);

    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);
}
