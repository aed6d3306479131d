/*
 * Shows the user's own library for one category by filtering and sorting the shared BaseMyMovies
 * list in memory, with no remote fetch. When the library is loaded, the constructor calls
 * Initialize. Initialize and ReloadCommand rebuild Movies from the list using the chosen ordering.
 * Removing a movie first updates the shared list, the visible collection and listeners through a
 * published message, and only then calls the user service. If that call throws, the movie is put
 * back, the list is rebuilt and a second message announces the restored state.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using MyMoviesCollectionMobile.Core.Entities;
using MyMoviesCollectionMobile.Core.Entities.Enumerations;
using MyMoviesCollectionMobile.Core.Messages;
using MyMoviesCollectionMobile.Core.Services;

namespace MyMoviesCollectionMobile.Core.ViewModels
{
	public class MyMoviesCategoryViewModel : BaseViewModel
	{
		private readonly IUserService _userService;
        private readonly IMvxMessenger _messenger;

		private bool _isLoadingMovies;
        private string _title;
		private MyMoviesOrdenation _ordenation;
		private ObservableCollection<EntityWrap<MyMovie>> _movies;
        /// <summary>
        /// Created once and cached, so RetryCommand receives the same command instance.
        /// </summary>
        private MvxCommand _reloadCommand;

        public MyMoviesCategoryViewModel(IUserService userService, IMvxMessenger messenger, string title, MyMoviesOrdenation ordenation)
		{
            _userService = userService;
            _messenger = messenger;

            Title = title;
            Ordenation = ordenation;

            IsLoadingMovies = true;

            // Unlike the discover view, Initialize here is synchronous and Movies is filled before
            // the constructor returns.
            if (BaseMyMovies != null && BaseMyMoviesLoaded)
            {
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

		public MyMoviesOrdenation Ordenation
		{
			get { return _ordenation; }
			set
			{
                _ordenation = value;

				RaisePropertyChanged(() => Ordenation);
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

		public ICommand ReloadCommand
		{
			get { return _reloadCommand ?? (_reloadCommand = new MvxCommand(DoReloadCommand)); }
		}

		private void DoReloadCommand()
		{
            try
            {
                IsLoadingMovies = true;

                // When the library is not loaded, Movies keeps its current contents and the
                // loading flag is still cleared.
                if (BaseMyMovies != null && BaseMyMoviesLoaded)
                {
                    var sortedList = new System.Collections.Generic.List<Entities.MyMovie>();

                    switch (Ordenation)
                    {
                        // RecentlyAdded, and any value not listed, sort by Id descending.
                        case MyMoviesOrdenation.RecentlyAdded:
                        default:
                            sortedList = BaseMyMovies.OrderByDescending(x => x.Id).ToList();
                            break;
                        case MyMoviesOrdenation.Alphabetical:
                            sortedList = BaseMyMovies.OrderBy(x => x.Title).ToList();
                            break;
                        case MyMoviesOrdenation.Favorites:
                            sortedList = BaseMyMovies.Where(x => x.IsFavorite).ToList();
                            break;
                        case MyMoviesOrdenation.HigherRatings:
                            // The comparison is strict: a rating of 3.5 is excluded, while 4 is
                            // kept and appears before 3.6.
                            sortedList = BaseMyMovies.Where(x => x.Rating > 3.5m).OrderByDescending(x => x.Rating).ToList();
                            break;
                        case MyMoviesOrdenation.MostWatched:
                            // Only movies watched at least once are kept, and only the 50 most
                            // watched are shown.
                            sortedList = BaseMyMovies.Where(x => x.WatchedTimes > 0).OrderByDescending(x => x.WatchedTimes).Take(50).ToList();
                            break;
                        case MyMoviesOrdenation.NotWatched:
                            sortedList = BaseMyMovies.Where(x => x.WatchedTimes == 0).ToList();
                            break;
                    }

                    // The whole collection is replaced rather than edited in place, and every
                    // wrapper routes its toggle to DoToggleMovieCommand.
                    Movies = new ObservableCollection<EntityWrap<MyMovie>>(sortedList.Select(x => new EntityWrap<MyMovie>(x, this, DoToggleMovieCommand)).ToList());
                }

				IsLoadingMovies = false;
            }
            catch (Exception)
            {
                RetryCommand(ReloadCommand);
            }
		}

		private async void DoToggleMovieCommand(MyMovie movie)
		{
            if (CanExecuteConnectedCommand())
            {
                try
                {
                    // The flag is flipped before the service call, so the toast and the list
                    // change immediately.
                    movie.WasAdded = !movie.WasAdded;

                    ToastPlugin.Show(string.Format(movie.WasAdded ? LanguageText("AddedMovie") : LanguageText("RemovedMovie"), movie.Title));

                    // Only a removal changes the lists; a movie whose flag becomes true stays
                    // where it is.
                    if (!movie.WasAdded)
                    {
                        BaseMyMovies.RemoveAll(x => x.TmdbId == movie.TmdbId);

                        var movieWrap = Movies.FirstOrDefault(x => x.Entity.TmdbId == movie.TmdbId);
                        if (movieWrap != null)
                        {
                            Movies.Remove(movieWrap);
                        }
                    }

                    // Listeners receive the change before the service call finishes, and the catch
                    // block publishes a second message if the call fails.
                    _messenger.Publish(new MyMoviesChangedMessage(this, movie.TmdbId, movie.WasAdded, movie.Rating));

                    await _userService.ToggleUserMovie(UserToken, movie.TmdbId, movie.Title, movie.OriginalTitle, movie.BackdropPath, movie.PosterPath, movie.VoteAverage);
                }
                catch (Exception)
                {
                    // This undoes the earlier change. The flag is restored and the movie is
                    // appended back to BaseMyMovies, the reload re-sorts it into place, and the
                    // restored state is published.
                    movie.WasAdded = !movie.WasAdded;
                    BaseMyMovies.Add(movie);
                    DoReloadCommand();
                    _messenger.Publish(new MyMoviesChangedMessage(this, movie.TmdbId, movie.WasAdded, movie.Rating));
                    GenericErrorMessage();
                }
            }
		}

		public void Initialize()
		{
			// An empty collection is set first, so Movies is not null even if the library is not
			// loaded yet.
			Movies = new ObservableCollection<EntityWrap<MyMovie>>();
			DoReloadCommand();
		}
	}
}
