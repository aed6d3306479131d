/*
 * Wraps the shared TMDbClient for people: TMDb's popular list by page, one person by id and a name
 * search. Each method awaits a single client call and returns TMDb's object as it comes.
 */
using System.Threading.Tasks;
using TMDbLib.Client;
using TMDbLib.Objects.General;
using TMDbLib.Objects.People;
using TMDbLib.Objects.Search;

namespace MyMoviesCollectionMobile.Core.Services
{
    public class PersonService : IPersonService
    {
        private readonly TMDbClient _client;

        public PersonService(TMDbClient client)
        {
            _client = client;
        }

        /// <summary>
        /// TMDb's popular people.
        /// </summary>
        public async Task<SearchContainer<SearchPerson>> List(int page, string language)
        {
            return await _client.GetPersonPopularListAsync(page, language);
        }

        public async Task<Person> FindById(int id, string language)
        {
            // MovieCredits asks TMDb to embed the person's film credits in the same response.
            return await _client.GetPersonAsync(id, language, PersonMethods.MovieCredits);
        }

        public async Task<SearchContainer<SearchPerson>> Search(string query, int page, string language)
        {
            // As in the film search, the client takes the language before the page.
            return await _client.SearchPersonAsync(query, language, page);
        }
    }
}
