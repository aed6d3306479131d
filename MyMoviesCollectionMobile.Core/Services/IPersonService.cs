/*
 * Declares asynchronous person lookups as a paged list, a paged text search and a fetch by id,
 * each taking a language.
 */
using System.Threading.Tasks;
using TMDbLib.Objects.General;
using TMDbLib.Objects.People;
using TMDbLib.Objects.Search;

namespace MyMoviesCollectionMobile.Core.Services
{
    /// <summary>
    /// Same page and language rules as IMovieService.
    /// </summary>
    public interface IPersonService
    {
        Task<SearchContainer<SearchPerson>> List(int page, string language);

        /// <summary>
        /// Returns the full Person rather than a SearchPerson, and MyPerson has a constructor for
        /// each.
        /// </summary>
        Task<Person> FindById(int id, string language);

        Task<SearchContainer<SearchPerson>> Search(string query, int page, string language);
    }
}
