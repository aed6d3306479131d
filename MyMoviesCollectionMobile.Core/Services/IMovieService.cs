/*
 * Reads movies from TMDb: paged discovery, lookup by id and text search, each in a given language.
 */
using System;
using System.Threading.Tasks;
using TMDbLib.Objects.Discover;
using TMDbLib.Objects.General;
using TMDbLib.Objects.Movies;
using TMDbLib.Objects.Search;

namespace MyMoviesCollectionMobile.Core.Services
{
    public interface IMovieService
    {
        /// <summary>
        /// Discovery is sorted by sortBy and also takes a primary release date.
        /// </summary>
        Task<SearchContainer<SearchMovie>> List(int page, string language, DiscoverMovieSortBy sortBy, DateTime primaryReleaseDate);

        Task<Movie> FindById(int id, string language);

        Task<SearchContainer<SearchMovie>> Search(string query, int page, string language);
    }
}
