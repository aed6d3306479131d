// Starts the two replacement servers on 127.0.0.1, at the ports given (or any free ones), and
// prints the settings that point the app at them.
using System;
using System.Threading;

namespace Servers
{
    public static class LocalServers
    {
        private static WebService _webService;
        private static TmdbApi _tmdbApi;

        /// <summary>
        /// Starts both once in this process and points this process's app at them.
        /// </summary>
        public static void Start(int webServicePort = 0, int tmdbPort = 0)
        {
            if (_webService != null)
                return;

            _webService = new WebService(webServicePort);
            _tmdbApi = new TmdbApi(tmdbPort);
            Environment.SetEnvironmentVariable("MYMOVIES_API_URL", _webService.Address + "api/");
            Environment.SetEnvironmentVariable("MYMOVIES_TMDB_HOST", new Uri(_tmdbApi.Address).Authority);
        }

        public static void Main(string[] args)
        {
            Start(args.Length > 0 ? int.Parse(args[0]) : 0, args.Length > 1 ? int.Parse(args[1]) : 0);
            Console.WriteLine("MYMOVIES_API_URL=" + Environment.GetEnvironmentVariable("MYMOVIES_API_URL"));
            Console.WriteLine("MYMOVIES_TMDB_HOST=" + Environment.GetEnvironmentVariable("MYMOVIES_TMDB_HOST"));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
