/*
 * Home screen holding four movie categories, each a MoviesCategoryViewModel built with the shared
 * services and a discover sort order. It listens on the messenger. When the user's movie list
 * finishes loading, every category is initialized again. When one movie is added, removed or rated
 * elsewhere, the matching entries in the other categories are updated in place. The search command
 * opens SearchMoviesViewModel with onlyMyMovies set to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using MyMoviesCollectionMobile.Core.Entities;
using MyMoviesCollectionMobile.Core.Messages;
using MyMoviesCollectionMobile.Core.Services;
using TMDbLib.Objects.Discover;

namespace MyMoviesCollectionMobile.Core.ViewModels
{
    public class MoviesViewModel : BaseViewModel
    {
        private readonly IMovieService _movieService;
        private readonly IUserService _userService;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// MvvmCross messenger subscriptions are weakly held and end once their token is collected,
        /// so the tokens are kept in fields for the view model's lifetime.
        /// </summary>
        private readonly MvxSubscriptionToken _myMoviesLoadedSubscriptionToken;
        private readonly MvxSubscriptionToken _myMoviesChangedSubscriptionToken;
        
        public MoviesViewModel(IMovieService movieService, IUserService userService, IMvxMessenger messenger)
        {
            _movieService = movieService;
            _userService = userService;
            _messenger = messenger;

            _myMoviesLoadedSubscriptionToken = messenger.Subscribe<MyMoviesLoadedMessage>(OnMyMoviesLoaded);
            _myMoviesChangedSubscriptionToken = messenger.Subscribe<MyMoviesChangedMessage>(OnMyMoviesChanged);

            // Initialize runs after subscribing; a message arriving before it finds
            // MoviesCategoryViewModels null and is skipped by the null checks.
            Initialize();
        }

        #region objects

        private List<MoviesCategoryViewModel> _moviesCategoryViewModels;

        #endregion

        #region data

        public List<MoviesCategoryViewModel> MoviesCategoryViewModels
        {
            get { return _moviesCategoryViewModels; }
            set
            {
                _moviesCategoryViewModels = value;
                RaisePropertyChanged(() => MoviesCategoryViewModels);
            }
        }

        #endregion

        #region commands

        private MvxCommand _goToSearchCommand;
        public ICommand GoToSearchCommand
        {
            get
            {
                return _goToSearchCommand ?? (_goToSearchCommand = new MvxCommand(DoGoToSearchCommand));
            }
        }

        private void DoGoToSearchCommand()
        {
            if (CanExecuteConnectedCommand(GoToSearchCommand))
                ShowViewModel<SearchMoviesViewModel>(new { onlyMyMovies = false });
        }

        #endregion

        #region methods

        private void Initialize()
        {
            var queriesViewModels = new List<MoviesCategoryViewModel>();
            queriesViewModels.Add(new MoviesCategoryViewModel(_movieService, _userService, _messenger, LanguageText("MorePopular"), DiscoverMovieSortBy.PopularityDesc));
            // Uses the same popularity ordering as the first category and differs only in the
            // extra DateTime.Now argument.
            queriesViewModels.Add(new MoviesCategoryViewModel(_movieService, _userService, _messenger, LanguageText("MostAnticipated"), DiscoverMovieSortBy.PopularityDesc, DateTime.Now));
            queriesViewModels.Add(new MoviesCategoryViewModel(_movieService, _userService, _messenger, LanguageText("HigherRevenues"), DiscoverMovieSortBy.RevenueDesc));
            queriesViewModels.Add(new MoviesCategoryViewModel(_movieService, _userService, _messenger, LanguageText("HigherRatings"), DiscoverMovieSortBy.VoteAverageDesc));

            MoviesCategoryViewModels = queriesViewModels;
        }

        #endregion

        #region events

        private void OnMyMoviesLoaded(MyMoviesLoadedMessage myMoviesLoadedMessage)
        {
            // Categories are re-initialized only once the shared list exists and is flagged as
            // loaded.
            if (MoviesCategoryViewModels != null && BaseMyMovies != null && BaseMyMoviesLoaded)
            {
                foreach (var viewModel in MoviesCategoryViewModels)
                    viewModel.Initialize();
            }
        }

        private void OnMyMoviesChanged(MyMoviesChangedMessage myMoviesChangedMessage)
        {
            // This screen ignores messages flagged UpdateOnlyMy.
            if (!myMoviesChangedMessage.UpdateOnlyMy)
            {
                if (MoviesCategoryViewModels != null && BaseMyMovies != null && BaseMyMoviesLoaded)
                {
                    foreach (var viewModel in MoviesCategoryViewModels)
                    {
                        // The category that sent the message is skipped; every other category is
                        // searched for an entry with the same TmdbId.
                        if (myMoviesChangedMessage.Sender != viewModel)
                        {
                            // Only the first matching entry in each category is updated.
                            var myMovieEntity = viewModel.Movies.FirstOrDefault(x => x.Entity.TmdbId == myMoviesChangedMessage.TmdbId);
                            if (myMovieEntity != null)
                            {
                                // Each field is written only when it differs. For example, a
                                // rating change from 3 to 4 with WasAdded unchanged assigns only
                                // Rating.
                                if (myMovieEntity.Entity.WasAdded != myMoviesChangedMessage.WasAdded)
                                    myMovieEntity.Entity.WasAdded = myMoviesChangedMessage.WasAdded;
                                if (myMovieEntity.Entity.Rating != myMoviesChangedMessage.Rating)
                                    myMovieEntity.Entity.Rating = myMoviesChangedMessage.Rating;
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
