// Stand-in for the Facebook SDK for Unity (Facebook.Unity): Init, login and the Graph API calls the
// game makes, answered locally. Login signs in the local user named by AOK_SIGNIN_USER (default
// "Player"); the user's friends are the names in AOK_FACEBOOK_FRIENDS (none when unset); there are
// no app requests. Results arrive asynchronously on the player loop. Event logging is dropped.
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.MiniJSON;
using Stubs.Sdk;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface IGraphResult : IResult { IList<object> ResultList { get; } }
    public interface ILoginResult : IResult { AccessToken AccessToken { get; } }
    public interface IAppRequestResult : IResult
    {
        string RequestID { get; }
        IEnumerable<string> To { get; }
    }

    internal class Result : IGraphResult, ILoginResult, IAppRequestResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public IList<object> ResultList { get; set; } = new List<object>();
        public AccessToken AccessToken { get; set; }
        public string RequestID { get; set; }
        public IEnumerable<string> To { get; set; }

        public static Result Of(Dictionary<string, object> data)
        {
            string raw = Json.Serialize(data);
            return new Result { RawResult = raw, ResultDictionary = (IDictionary<string, object>)Json.Deserialize(raw) };
        }
    }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions, DateTime? lastRefresh)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = permissions;
            LastRefresh = lastRefresh;
        }

        public static AccessToken CurrentAccessToken { get; internal set; }
        public string TokenString { get; }
        public DateTime ExpirationTime { get; }
        public IEnumerable<string> Permissions { get; }
        public string UserId { get; }
        public DateTime? LastRefresh { get; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;
        public static string AppId { get; private set; } = "";

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            // onHideUnity is never called and AppId stays empty, whereas the Facebook SDK takes
            // the app id from its settings.
            LocalUser.Post(() =>
            {
                IsInitialized = true;
                onInitComplete?.Invoke();
            });
        }

        public static void ActivateApp() { }
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) { }
        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null) { }
        public static void LogPurchase(decimal logPurchase, string currency = null, Dictionary<string, object> parameters = null) { }

        /// <summary>Signs in the local user with the permissions asked for.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            // No dialog is shown, so the result is never cancelled and every permission asked for
            // is granted. The Facebook SDK lets the user decline the login or single permissions.
            LocalUser.Post(() =>
            {
                if (!IsInitialized) { callback?.Invoke(new Result { Error = "FB.Init() has not been called" }); return; }
                string id = LocalUser.IdOf(LocalUser.Name);
                var token = new AccessToken("local-" + id, id, DateTime.UtcNow.AddDays(60), (permissions ?? new string[0]).ToList(), DateTime.UtcNow);
                AccessToken.CurrentAccessToken = token;
                Result r = Result.Of(new Dictionary<string, object> { ["access_token"] = token.TokenString, ["user_id"] = id });
                r.AccessToken = token;
                callback?.Invoke(r);
            });
        }

        public static void LogOut() => AccessToken.CurrentAccessToken = null;

        /// <summary>The request dialog: the local user sends it to all of their friends (cancelled when there are none).</summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
            int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            // filters, excludeIds, maxRecipients, data and title are ignored, so friends in
            // excludeIds still end up among the recipients. In the Facebook SDK these arguments
            // shape the dialog the user picks recipients from.
            LocalUser.Post(() =>
            {
                if (!IsLoggedIn) { callback?.Invoke(new Result { Error = "User is not logged in" }); return; }
                List<string> ids = (to ?? LocalUser.Friends.Select(LocalUser.IdOf)).ToList();
                if (ids.Count == 0) { callback?.Invoke(new Result { Cancelled = true, RawResult = "{\"cancelled\":true}" }); return; }
                string requestId = LocalUser.IdOf(message + DateTime.UtcNow.Ticks);
                Result r = Result.Of(new Dictionary<string, object> { ["request"] = requestId, ["to"] = string.Join(",", ids) });
                r.RequestID = requestId;
                r.To = ids;
                callback?.Invoke(r);
            });
        }

        /// <summary>A Graph API call answered from the local user and friends.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            // formData is ignored and a POST is answered like a GET, while the Graph API would
            // write data for a POST.
            LocalUser.Post(() => callback?.Invoke(Graph(query, method)));
        }

        private static Result Graph(string query, HttpMethod method)
        {
            if (!IsLoggedIn) return new Result { Error = "An active access token must be used to query information about the current user." };
            string path = query.Split('?')[0].Trim('/');
            string[] fields = query.Contains("fields=")
                ? query.Substring(query.IndexOf("fields=", StringComparison.Ordinal) + 7).Split('&')[0].Split(',')
                : new[] { "id", "name" };
            string me = LocalUser.Name;
            string[] friends = LocalUser.Friends;

            if (method == HttpMethod.DELETE) return Result.Of(new Dictionary<string, object> { ["success"] = true });
            if (path == "me/friends")
                return Result.Of(new Dictionary<string, object>
                {
                    ["data"] = friends.Select(f => (object)User(f, fields)).ToList(),
                    ["summary"] = new Dictionary<string, object> { ["total_count"] = friends.Length }
                });
            if (path == "me/apprequests") return Result.Of(new Dictionary<string, object> { ["data"] = new List<object>() });
            if (path == "me") return Result.Of(User(me, fields));
            string name = new[] { me }.Concat(friends).FirstOrDefault(n => LocalUser.IdOf(n) == path);
            if (name != null) return Result.Of(User(name, fields));
            return new Result { Error = $"Unsupported get request. Object with ID '{path}' does not exist" };
        }

        /// <summary>The picture of a user without a photo: a silhouette image (1x1 PNG) kept in the temp folder.</summary>
        private static string SilhouetteUrl()
        {
            string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "aok-facebook-silhouette.png");
            if (!System.IO.File.Exists(file))
                System.IO.File.WriteAllBytes(file, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
            return new Uri(file).AbsoluteUri;
        }

        private static Dictionary<string, object> User(string name, string[] fields)
        {
            var all = new Dictionary<string, object>
            {
                ["id"] = LocalUser.IdOf(name),
                ["name"] = name,
                ["first_name"] = name.Split(' ')[0],
                ["last_name"] = name.Contains(' ') ? name.Substring(name.IndexOf(' ') + 1) : "",
                ["locale"] = "en_US",
                ["is_verified"] = false,
                ["email"] = name.Replace(' ', '.').ToLowerInvariant() + "@localhost",
                ["picture"] = new Dictionary<string, object> { ["data"] = new Dictionary<string, object> { ["url"] = SilhouetteUrl(), ["is_silhouette"] = true } }
            };
            var result = new Dictionary<string, object>();
            foreach (string f in fields)
                if (all.TryGetValue(f.Trim(), out object v)) result[f.Trim()] = v;
            result["id"] = all["id"];
            return result;
        }
    }
}
