/*
 * Builds the "my movies" screen: a subtitle with the total count and six category view models, one
 * per MyMoviesOrdenation value, all sharing this view model's user service and messenger. The
 * constructor stores the services, subscribes to loaded and changed messages, and then builds the
 * subtitle and category list. A loaded message re-initializes every category, while a changed
 * message re-initializes every category except the one that published it. Both handlers touch the
 * categories only when the shared BaseMyMovies list exists and is flagged loaded, and they refresh
 * the subtitle either way.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using MyMoviesCollectionMobile.Core.Entities.Enumerations;
using MyMoviesCollectionMobile.Core.Messages;
using MyMoviesCollectionMobile.Core.Services;

namespace MyMoviesCollectionMobile.Core.ViewModels
{
    public class MyMoviesViewModel : BaseViewModel
    {
        #region Services

        private readonly IUserService _userService;
        private readonly IMvxMessenger _messenger;

        #endregion

        /// <summary>
        /// Holding the MvvmCross subscription tokens keeps the two message subscriptions alive for
        /// as long as this view model lives.
        /// </summary>
        private readonly MvxSubscriptionToken _myMoviesLoadedSubscriptionToken;
        private readonly MvxSubscriptionToken _myMoviesChangedSubscriptionToken;

        #region Properties

        private string _subtitle;

        public string Subtitle
        {
            get => _subtitle;
            set
            {
                _subtitle = value;

                RaisePropertyChanged(() => Subtitle);
            }
        }

        private List<MyMoviesCategoryViewModel> _myMoviesCategoryViewModels;
        public List<MyMoviesCategoryViewModel> MyMoviesCategoryViewModels
        {
            get => _myMoviesCategoryViewModels;
            set
            {
                _myMoviesCategoryViewModels = value;

                RaisePropertyChanged(() => MyMoviesCategoryViewModels);
            }
        }

        #endregion

        #region Commands

        private MvxCommand _goToSearchCommand;
        /// <summary>
        /// Created on first access and then cached, so every binding gets the same command
        /// instance.
        /// </summary>
        public ICommand GoToSearchCommand => _goToSearchCommand ?? (_goToSearchCommand = new MvxCommand(DoGoToSearchCommand));

        private void DoGoToSearchCommand()
        {
            // Navigation happens only when CanExecuteConnectedCommand returns true for this
            // command.
            if (CanExecuteConnectedCommand(GoToSearchCommand, false))
            {
                // Opens search as a modal limited to the user's own movies; the anonymous object's
                // property names become the navigation parameters of the search view model.
                ShowViewModel<SearchMoviesViewModel>(new { presentAsModal = true, onlyMyMovies = true });
            }
        }

        #endregion

        #region Constructor

        public MyMoviesViewModel(
            IUserService userService,
            IMvxMessenger messenger)
        {
            _userService = userService;
            _messenger = messenger;

            _myMoviesLoadedSubscriptionToken = messenger.Subscribe<MyMoviesLoadedMessage>(OnMyMoviesLoaded);
            _myMoviesChangedSubscriptionToken = messenger.Subscribe<MyMoviesChangedMessage>(OnMyMoviesChanged);

            // Initialize must come after the fields are assigned, because every category is built
            // with _userService and _messenger.
            Initialize();
        }

        #endregion

        private void UpdateSubtitle()
        {
            // Shows 0 until the shared list both exists and is flagged loaded; for example, 12
            // loaded movies gives the localized "Total" text followed by ": 12".
            Subtitle = $"{LanguageText("Total")}: {(BaseMyMovies != null && BaseMyMoviesLoaded ? BaseMyMovies.Count : 0)}";
        }

        private void Initialize()
        {
            UpdateSubtitle();

            // Each category gets a localized title and its own ordering, and this list order is
            // the order exposed through MyMoviesCategoryViewModels.
            MyMoviesCategoryViewModels = new List<MyMoviesCategoryViewModel>
            {
                new MyMoviesCategoryViewModel(_userService, _messenger, LanguageText("RecentlyAdded"), MyMoviesOrdenation.RecentlyAdded),
                new MyMoviesCategoryViewModel(_userService, _messenger, LanguageText("AlphabeticalOrder"), MyMoviesOrdenation.Alphabetical),
                new MyMoviesCategoryViewModel(_userService, _messenger, LanguageText("Favorites"), MyMoviesOrdenation.Favorites),
                new MyMoviesCategoryViewModel(_userService, _messenger, LanguageText("HigherRatings"), MyMoviesOrdenation.HigherRatings),
                new MyMoviesCategoryViewModel(_userService, _messenger, LanguageText("MostWatched"), MyMoviesOrdenation.MostWatched),
                new MyMoviesCategoryViewModel(_userService, _messenger, LanguageText("NotWatched"), MyMoviesOrdenation.NotWatched)
            };
        }

        private void OnMyMoviesLoaded(MyMoviesLoadedMessage myMoviesLoadedMessage)
        {
            // Categories are rebuilt only once the shared list is present and loaded; otherwise
            // only the subtitle is refreshed.
            if (MyMoviesCategoryViewModels != null && BaseMyMovies != null && BaseMyMoviesLoaded)
            {
                foreach (var myMoviesCategoryViewModel in MyMoviesCategoryViewModels)
                {
                    myMoviesCategoryViewModel.Initialize();
                }
            }

            // Runs even when the guard fails, so the total falls back to 0 while the list is
            // missing.
            UpdateSubtitle();
        }

        private void OnMyMoviesChanged(MyMoviesChangedMessage myMoviesChangedMessage)
        {
            // A change published by one category rebuilds each of its siblings from the shared
            // list, which keeps every ordering in step with the latest data.
            if (MyMoviesCategoryViewModels != null && BaseMyMovies != null && BaseMyMoviesLoaded)
            {
                foreach (var myMoviesCategoryViewModel in MyMoviesCategoryViewModels)
                {
                    // Don't refresh the one that ordered the alteration
                    if (myMoviesChangedMessage.Sender != myMoviesCategoryViewModel)
                    {
                        myMoviesCategoryViewModel.Initialize();
                    }
                }
            }

            UpdateSubtitle();
        }
    }
}
