/*
 * Builds a paged list of discovered movies for one category, sorted by a given criterion and
 * filtered by an optional primary release date. When the shared user library (BaseMyMovies) is
 * already loaded, the constructor calls Initialize. Initialize resets paging, replaces Movies and
 * fetches the first page through the same path LoadMoreCommand uses. Each fetched result is
 * matched by TMDb id against the library, so movies the user already owns reuse the library
 * object. Toggling a movie updates its wrapper, calls the user service, edits the shared library
 * and publishes a change message.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using MyMoviesCollectionMobile.Core.Entities;
using MyMoviesCollectionMobile.Core.Messages;
using MyMoviesCollectionMobile.Core.Services;
using TMDbLib.Objects.Discover;
using Plugin.Share.Abstractions;
using Plugin.Share;
using MyMoviesCollectionMobile.Core.Entities.Enumerations;

namespace MyMoviesCollectionMobile.Core.ViewModels
{
	public class MoviesCategoryViewModel : BaseViewModel
	{
		private readonly IMovieService _movieService;
		private readonly IUserService _userService;
        private readonly IMvxMessenger _messenger;

		private bool _isLoadingMovies;
        private string _title;
        /// <summary>
        /// Next page number to request; Initialize sets it to 1 and it only advances after a page
        /// that returned results.
        /// </summary>
        private int _page;
		/// <summary>
		/// Stays true until a request returns an empty page, and DoLoadMoreCommand does nothing
		/// while it is false.
		/// </summary>
		private bool _canLoadMore;
		private DiscoverMovieSortBy _sortBy;
		private DateTime _primaryReleaseDate;
		private ObservableCollection<EntityWrap<MyMovie>> _movies;
		private MvxAsyncCommand _loadMoreCommand;

        public MoviesCategoryViewModel(IMovieService movieService, IUserService userService, IMvxMessenger messenger, string title, DiscoverMovieSortBy sortBy, DateTime? primaryReleaseDate = null)
		{
			_movieService = movieService;
			_userService = userService;
			_messenger = messenger;

			Title = title;
			SortBy = sortBy;
            // A null date becomes DateTime.MinValue, and that value is what gets passed to the
            // movie service on every fetch.
            PrimaryReleaseDate = primaryReleaseDate ?? DateTime.MinValue;

            // Starts true and is cleared only after a fetch completes without throwing.
            IsLoadingMovies = true;

            // If the library is not loaded yet, Movies stays null until Initialize is called from
            // elsewhere.
            if (BaseMyMovies != null && BaseMyMoviesLoaded)
            {
                // The returned Task is not awaited, so the constructor returns while the first
                // page is still loading.
                Initialize();
            }
        }

		public bool IsLoadingMovies
		{
			get { return _isLoadingMovies; }
			set
			{
				_isLoadingMovies = value;

				RaisePropertyChanged(() => IsLoadingMovies);
			}
		}

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;

                RaisePropertyChanged(() => Title);
            }
        }

		public int Page
		{
			get { return _page; }
			set
			{
				_page = value;

                RaisePropertyChanged(() => Page);
			}
		}

        public bool CanLoadMore
		{
            get { return _canLoadMore; }
			set
			{
                _canLoadMore = value;

				RaisePropertyChanged(() => CanLoadMore);
			}
		}

		public DiscoverMovieSortBy SortBy
		{
			get { return _sortBy; }
			set
			{
				_sortBy = value;

				RaisePropertyChanged(() => SortBy);
			}
		}

		public DateTime PrimaryReleaseDate
		{
			get { return _primaryReleaseDate; }
			set
			{
				_primaryReleaseDate = value;

				RaisePropertyChanged(() => PrimaryReleaseDate);
			}
		}

		public ObservableCollection<EntityWrap<MyMovie>> Movies
		{
			get { return _movies; }
			set
			{
				_movies = value;

				RaisePropertyChanged(() => Movies);
			}
		}

		public ICommand LoadMoreCommand
		{
			// Created once and cached, so the same instance is handed to
			// CanExecuteConnectedCommand and RetryCommand.
			get { return _loadMoreCommand ?? (_loadMoreCommand = new MvxAsyncCommand(DoLoadMoreCommand)); }
		}

        private async Task DoLoadMoreCommand()
        {
            if (CanExecuteConnectedCommand(LoadMoreCommand))
            {
                if (CanLoadMore)
                {
                    if (BaseMyMovies != null && BaseMyMoviesLoaded)
                    {
                        try
                        {
                            // The loading flag is raised again only for the first page; later
                            // pages are appended without it.
                            if (Page == 1)
                            {
                                if (!IsLoadingMovies)
                                {
                                    IsLoadingMovies = true;
                                }
                            }

                            // The current culture name is passed so results come back for the
                            // device's language.
                            var moviesResult = await _movieService.List(Page, CulturePlugin.CurrentCultureInfo().Name, SortBy, PrimaryReleaseDate);

                            if (moviesResult.Results.Count > 0)
                            {
                                foreach (var searchMovie in moviesResult.Results)
                                {
                                    // Reusing the library object keeps user data such as WasAdded
                                    // shared. For example, if the library holds TmdbId 550 and a
                                    // result has Id 550, that library object is wrapped; otherwise
                                    // a new MyMovie is built from the result.
                                    var movie = BaseMyMovies.FirstOrDefault(x => x.TmdbId == searchMovie.Id);
                                    if (movie == null)
                                    {
                                        movie = new MyMovie(searchMovie);
                                    }

                                    Movies.Add(new EntityWrap<MyMovie>(movie, this, DoToggleMovieCommand));
                                }

                                // Example: page 1 returns 20 movies, Movies grows by 20 and Page
                                // becomes 2.
                                Page++;

                                CanLoadMore = true;
                            }
                            else
                            {
                                // An empty page ends paging, and later LoadMore calls return early
                                // at the CanLoadMore check.
                                CanLoadMore = false;
                            }

                            IsLoadingMovies = false;

							// The rate prompt appears once the library holds more than five
							// movies. The setting is written false before the dialog opens, so the
							// prompt appears at most once.
							if (BaseMyMovies.Count() > 5)
                            {
                                if (Settings.GetValueOrDefault("NeedShowRateDialog", SettingsKeys.NeedShowRateDialogDefault))
                                {
                                    Settings.AddOrUpdateValue("NeedShowRateDialog", false);

                                    AlertDialogPlugin.ShowYesOrNo(LanguageText("RateAppDialogTitle"), LanguageText("RateAppDialogMessage"), LanguageText("RateNow"), LanguageText("DontWantToHelp"), async (bool action) =>
                                    {
                                        if (action)
                                        {
                                            await Share.OpenBrowser("market://details?id=com.jalverel.mymoviescollection");
                                        }
                                    });
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // Page and CanLoadMore are untouched on failure, so a retry requests
                            // the same page again.
                            RetryCommand(LoadMoreCommand);
                        }
                    }
                }
            }
        }

        private async void DoToggleMovieCommand(MyMovie movie)
        {
            if (CanExecuteConnectedCommand())
            {
                try
                {
                    // The target state is computed before anything changes and drives the library
                    // edit and the message below.
                    var wasAdded = !movie.WasAdded;

                    // The wrapper is looked up by TmdbId; if none matches, no wrapper entity is
                    // updated.
                    var movieWrap = Movies.FirstOrDefault(x => x.Entity.TmdbId == movie.TmdbId);
                    if (movieWrap != null)
                    {
                        movieWrap.Entity.WasAdded = wasAdded;
                    }

					ToastPlugin.Show(string.Format(movie.WasAdded ? LanguageText("AddedMovie") : LanguageText("RemovedMovie"), movie.Title));

					// The id returned by the service is stored on the movie; the library view
					// orders RecentlyAdded by this Id.
					movie.Id = await _userService.ToggleUserMovie(UserToken, movie.TmdbId, movie.Title, movie.OriginalTitle, movie.BackdropPath, movie.PosterPath, movie.VoteAverage);

					if (wasAdded)
					{
						BaseMyMovies.Add(movie);
					}
					else
					{
                        BaseMyMovies.RemoveAll(x => x.TmdbId == movie.TmdbId);
					}

					// Rating is always sent as 0 from this view.
					_messenger.Publish(new MyMoviesChangedMessage(this, movie.TmdbId, wasAdded, 0m));
				}
                catch (Exception)
                {
                    // Only the movie's flag is flipped back; the generic error message follows.
                    movie.WasAdded = !movie.WasAdded;
                    GenericErrorMessage();
                }
            }
        }

		/// <summary>
		/// Must run before LoadMoreCommand is used, because DoLoadMoreCommand appends to Movies and
		/// relies on Page and CanLoadMore being set.
		/// </summary>
		public async Task Initialize()
		{
			Page = 1;
			CanLoadMore = true;

			Movies = new ObservableCollection<EntityWrap<MyMovie>>();

			await DoLoadMoreCommand();
		}
	}
}
