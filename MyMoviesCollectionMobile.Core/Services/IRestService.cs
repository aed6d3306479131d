/*
 * Sends typed GET and POST requests and deserializes each response into T.
 */
using System.Threading.Tasks;
using EShyMedia.ClientApi.SimpleRestClient;

namespace MyMoviesCollectionMobile.Core.Services
{
    public interface IRestService
    {
        Task<T> MakeGetRequestAsync<T>(string url, RestParameters restParameters);

        Task<T> MakePostRequestAsync<T>(string url, RestParameters restParameters);
    }
}
