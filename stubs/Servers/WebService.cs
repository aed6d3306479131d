// Replacement for the app's web service: users, passwords and tokens, and each user's films and
// people, in memory; the paths and fields of Endpoints and UserService.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public class WebService : StubServer
    {
        private static readonly CultureInfo ServiceCulture = new CultureInfo("pt-BR");
        private static readonly string[] StorageFields = { "hasDvdStorage", "hasBluRayStorage", "hasDigitalCopyStorage", "hasSdQuality", "hasHdQuality", "hasFullHdQuality", "hasUltraHdQuality" };
        private readonly List<JObject> _users = new List<JObject>();
        private int _lastId;

        public WebService(int port = 0) : base(port)
        {
        }

        protected override object Answer(string path, NameValueCollection fields)
        {
            lock (_users)
            {
                var endpoint = path.Substring(path.LastIndexOf('/') + 1);
                JObject user;
                switch (endpoint)
                {
                    case "register":
                        if (_users.Any(u => (string)u["email"] == fields["email"]))
                            return Errors("This e-mail is already registered.");
                        user = new JObject
                        {
                            ["id"] = ++_lastId, ["name"] = fields["name"], ["email"] = fields["email"], ["password"] = fields["password"],
                            ["facebookId"] = fields["facebookId"], ["token"] = Guid.NewGuid().ToString("N"), ["movies"] = new JArray(), ["people"] = new JArray()
                        };
                        _users.Add(user);
                        return Public(user);
                    case "login-by-form":
                        user = _users.FirstOrDefault(u => (string)u["email"] == fields["email"] && (string)u["password"] == fields["password"]);
                        return user == null ? Errors("Wrong e-mail or password.") : Public(user);
                    case "login-by-facebook":
                        user = _users.FirstOrDefault(u => !string.IsNullOrEmpty(fields["facebookId"]) && (string)u["facebookId"] == fields["facebookId"]);
                        return user == null ? Errors("Unknown Facebook user.") : Public(user);
                    case "user-details":
                        user = ByToken(fields);
                        return user == null ? Errors("Unknown token.") : Public(user);
                }

                user = ByToken(fields) ?? throw new UnauthorizedAccessException();
                var isPerson = endpoint.Contains("person") || endpoint.Contains("people");
                var items = (JArray)user[isPerson ? "people" : "movies"];
                var item = items.FirstOrDefault(x => (string)x["tmdbId"] == fields["tmdbId"]);
                switch (endpoint)
                {
                    case "list-user-movies":
                    case "list-user-movies-people":
                        return items;
                    case "user-movie-details":
                        return item;
                    case "toggle-user-movie":
                    case "toggle-user-movies-person":
                        if (item != null)
                        {
                            item.Remove();
                            return 0;
                        }
                        item = new JObject { ["id"] = ++_lastId, ["tmdbId"] = int.Parse(fields["tmdbId"]) };
                        foreach (var field in isPerson ? new[] { "name", "profilePath" } : new[] { "title", "originalTitle", "backdropPath", "posterPath" })
                            item[field] = fields[field];
                        if (!isPerson)
                            item["voteAverage"] = decimal.Parse(fields["voteAverage"], ServiceCulture);
                        items.Add(item);
                        return (int)item["id"];
                    case "edit-user-movie-rating":
                        return Edit(item, () =>
                        {
                            item["rating"] = decimal.Parse(fields["rating"], ServiceCulture);
                            item["isFavorite"] = bool.Parse(fields["isFavorite"]);
                            item["watchedTimes"] = int.Parse(fields["watchedTimes"]);
                        });
                    case "edit-user-movie-storage":
                        return Edit(item, () =>
                        {
                            foreach (var field in StorageFields)
                                item[field] = bool.Parse(fields[field]);
                        });
                    case "edit-user-movie-observations":
                    case "edit-user-movies-person-observations":
                        return Edit(item, () => item["observations"] = fields["observations"]);
                }
                throw new InvalidOperationException("Unknown path " + path);
            }
        }

        private JObject ByToken(NameValueCollection fields) => _users.FirstOrDefault(u => (string)u["token"] == fields["token"]);

        private static bool Edit(JToken item, Action edit)
        {
            if (item != null)
                edit();
            return item != null;
        }

        private static object Public(JObject user) => new { id = user["id"], name = user["name"], email = user["email"], facebookId = user["facebookId"], token = user["token"] };

        private static object Errors(string error) => new { errors = new[] { error } };
    }
}
