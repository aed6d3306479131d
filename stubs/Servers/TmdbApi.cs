// Replacement for TMDb's web API (version 3), over the films and people of tmdb.json: discover,
// film and person details, popular people and search, in pages of four.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public class TmdbApi : StubServer
    {
        /// <summary>
        /// Four results per page here, where TMDb's list and search endpoints give twenty.
        /// </summary>
        public const int PageSize = 4;

        private readonly JObject _data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "tmdb.json")));

        public TmdbApi(int port = 0) : base(port)
        {
        }

        private IEnumerable<JToken> Movies => _data["movies"];

        private IEnumerable<JToken> People => _data["people"];

        /// <summary>
        /// No api_key is read, where TMDb answers 401 to a request without a valid one.
        /// </summary>
        protected override object Answer(string path, NameValueCollection fields)
        {
            var parts = path.Trim('/').Split('/');
            switch (parts[1] + "/" + parts[2])
            {
                case "discover/movie":
                    var sort = (fields["sort_by"] ?? "popularity.desc").Split('.');
                    var after = fields["primary_release_date.gte"];
                    var movies = Movies.Where(m => after == null || string.CompareOrdinal((string)m["release_date"], after) >= 0);
                    movies = sort[1] == "desc" ? movies.OrderByDescending(m => (decimal)m[sort[0]]) : movies.OrderBy(m => (decimal)m[sort[0]]);
                    return Page(movies.Select(MovieItem), fields);
                case "search/movie":
                    return Page(Movies.Where(m => Matches(m, "title", fields) || Matches(m, "original_title", fields)).Select(MovieItem), fields);
                case "search/person":
                    return Page(People.Where(p => Matches(p, "name", fields)).Select(PersonItem), fields);
                case "person/popular":
                    return Page(People.OrderByDescending(p => (decimal)p["popularity"]).Select(PersonItem), fields);
            }

            var id = int.Parse(parts[2]);
            if (parts[1] == "movie")
            {
                var movie = (JObject)Movies.Single(m => (int)m["id"] == id).DeepClone();
                // Videos and credits are always attached here, as is movie_credits for a person
                // below, where TMDb adds each only when append_to_response names it.
                movie["videos"] = new JObject { ["id"] = id, ["results"] = new JArray(movie["videos"].Select(key => new JObject { ["id"] = key, ["key"] = key, ["site"] = "YouTube", ["type"] = "Trailer" })) };
                movie["credits"] = new JObject
                {
                    ["id"] = id,
                    ["cast"] = new JArray(movie["cast"].Select((c, order) =>
                    {
                        var person = People.Single(p => (int)p["id"] == (int)c["id"]);
                        return new JObject { ["id"] = c["id"], ["character"] = c["character"], ["name"] = person["name"], ["profile_path"] = person["profile_path"], ["order"] = order };
                    }))
                };
                movie.Remove("cast");
                return movie;
            }

            var details = (JObject)People.Single(p => (int)p["id"] == id).DeepClone();
            details["movie_credits"] = new JObject
            {
                ["id"] = id,
                ["cast"] = new JArray(Movies.SelectMany(m => m["cast"].Where(c => (int)c["id"] == id).Select(c =>
                {
                    var role = MovieItem(m);
                    role["character"] = c["character"];
                    return role;
                })))
            };
            return details;
        }

        private static bool Matches(JToken item, string field, NameValueCollection fields) => ((string)item[field]).IndexOf(fields["query"] ?? "", StringComparison.OrdinalIgnoreCase) >= 0;

        private static JObject MovieItem(JToken movie)
        {
            var item = new JObject { ["genre_ids"] = new JArray(movie["genres"].Select(g => g["id"])) };
            foreach (var field in new[] { "id", "title", "original_title", "overview", "backdrop_path", "poster_path", "release_date", "popularity", "vote_average" })
                item[field] = movie[field];
            return item;
        }

        private static JObject PersonItem(JToken person) => new JObject { ["id"] = person["id"], ["name"] = person["name"], ["profile_path"] = person["profile_path"], ["popularity"] = person["popularity"] };

        private static object Page(IEnumerable<JObject> results, NameValueCollection fields)
        {
            var all = results.ToList();
            var page = Math.Max(1, int.Parse(fields["page"] ?? "1"));
            return new
            {
                page,
                total_results = all.Count,
                total_pages = (all.Count + PageSize - 1) / PageSize,
                results = all.Skip((page - 1) * PageSize).Take(PageSize)
            };
        }
    }
}
