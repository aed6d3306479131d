/*
 * Wraps the shared TMDbClient that App registers, for film queries: a discovery list sorted by the
 * caller's choice and optionally limited by release date, one film by id with its videos and
 * credits, and a title search. Each method awaits one client call and returns TMDb's result object
 * as it comes.
 */
using System;
using System.Threading.Tasks;
using TMDbLib.Client;
using TMDbLib.Objects.Discover;
using TMDbLib.Objects.General;
using TMDbLib.Objects.Movies;
using TMDbLib.Objects.Search;

namespace MyMoviesCollectionMobile.Core.Services
{
    public class MovieService : IMovieService
    {
        private readonly TMDbClient _client;

        public MovieService(TMDbClient client)
        {
            _client = client;
        }

        /// <summary>
        /// A primaryReleaseDate other than DateTime.MinValue keeps only the films released after it.
        /// </summary>
        public async Task<SearchContainer<SearchMovie>> List(int page, string language, DiscoverMovieSortBy sortBy, DateTime primaryReleaseDate)
        {
            // The discover request is built step by step: OrderBy sets the sort and the date
            // filter below is chained onto the same builder before Query sends it.
            var discover = _client.DiscoverMoviesAsync().OrderBy(sortBy);

            // Callers pass DateTime.MinValue to mean no date limit, so the filter is added only
            // for a later date.
            if (primaryReleaseDate > DateTime.MinValue)
                discover = discover.WherePrimaryReleaseDateIsAfter(primaryReleaseDate);

            return await discover.Query(language, page);
        }

        public async Task<Movie> FindById(int id, string language)
        {
            // The flags ask TMDb to embed the videos and credits in the same response, so the
            // details need no second call.
            return await _client.GetMovieAsync(id, language, null, MovieMethods.Videos | MovieMethods.Credits);
        }

        public async Task<SearchContainer<SearchMovie>> Search(string query, int page, string language)
        {
            // The client takes the language before the page, the reverse of this method's
            // parameters.
            return await _client.SearchMovieAsync(query, language, page);
        }
    }
}
