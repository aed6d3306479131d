using System;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using MyMoviesCollectionMobile.Core.Entities;
using MyMoviesCollectionMobile.Core.Services;
using TMDbLib.Client;

namespace MyMoviesCollectionMobile.Core
{
    public class App : MvxApplication
    {
        /// <summary>
        /// TMDb is reached at its own host, or at the host:port in the MYMOVIES_TMDB_HOST environment
        /// variable, over plain HTTP, when it is set.
        /// </summary>
        public override void Initialize()
        {
            var tmdbHost = Environment.GetEnvironmentVariable("MYMOVIES_TMDB_HOST");

            Mvx.RegisterSingleton(tmdbHost == null ? new TMDbClient(SystemConstants.TmdbApiKey) : new TMDbClient(SystemConstants.TmdbApiKey, false, tmdbHost));
            Mvx.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            Mvx.LazyConstructAndRegisterSingleton<IRestService, RestService>();
            Mvx.LazyConstructAndRegisterSingleton<IUserService, UserService>();
            Mvx.LazyConstructAndRegisterSingleton<IMovieService, MovieService>();
            Mvx.LazyConstructAndRegisterSingleton<IPersonService, PersonService>();

            RegisterAppStart(new AppStart(Mvx.Resolve<IUserService>()));
        }
    }
}
