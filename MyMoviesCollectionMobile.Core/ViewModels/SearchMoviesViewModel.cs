/*
 * Searches movies either within the user's own collection (BaseMyMovies) or through the movie
 * service, and shows the results as wrapped items whose toggle adds them to or removes them from
 * that collection. Remote results reuse matching collection entries so their added state shows.
 * Each toggle updates BaseMyMovies and then publishes a MyMoviesChangedMessage. Messages of that
 * type from other senders come back through OnMyMoviesChanged, which syncs the added state and
 * rating of visible items. Init picks the search mode, and Subtitle shows the result count after
 * each search.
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
using TMDbLib.Objects.General;
using TMDbLib.Objects.Search;

namespace MyMoviesCollectionMobile.Core.ViewModels
{
    public class SearchMoviesViewModel : BaseViewModel
    {
        private readonly IMovieService _movieService;
        private readonly IUserService _userService;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Kept in a field because MvvmCross messenger subscriptions are weak by default and end
        /// once the token is collected.
        /// </summary>
        private readonly MvxSubscriptionToken _myMoviesChangedSubscriptionToken;
        private string _subtitle;
        private bool _onlyMyMovies;
        private ObservableCollection<EntityWrap<MyMovie>> _movies;

        public SearchMoviesViewModel(IMovieService movieService, IUserService userService, IMvxMessenger messenger)
        {
            _movieService = movieService;
            _userService = userService;
            _messenger = messenger;
            _myMoviesChangedSubscriptionToken =
                messenger.Subscribe<MyMoviesChangedMessage>(OnMyMoviesChanged);
            // Runs after subscribing, so Movies is non-null once construction finishes.
            Initialize();
        }

        /// <summary>
        /// True limits searches to BaseMyMovies; false queries the movie service.
        /// </summary>
        public void Init(bool onlyMyMovies)
        {
            OnlyMyMovies = onlyMyMovies;
        }

        public string Subtitle
        {
            get
            {
                return _subtitle;
            }
            set
            {
                _subtitle = value;
                RaisePropertyChanged(() => Subtitle);
            }
        }

        public bool OnlyMyMovies
        {
            get
            {
                return _onlyMyMovies;
            }
            set
            {
                _onlyMyMovies = value;
                RaisePropertyChanged(() => OnlyMyMovies);
            }
        }

        public ObservableCollection<EntityWrap<MyMovie>> Movies
        {
            get
            {
                return _movies;
            }
            set
            {
                _movies = value;
                RaisePropertyChanged(() => Movies);
            }
        }

        private MvxAsyncCommand<string> _searchCommand;

        public ICommand SearchCommand
        {
            get
            {
                return _searchCommand ?? (_searchCommand = new MvxAsyncCommand<string>(DoSearchCommand));
            }
        }

        private async Task DoSearchCommand(string query)
        {
            // Searches only when connected, when no other search is running and once the user's
            // collection has loaded, because both search branches read BaseMyMovies.
            if (CanExecuteConnectedCommand() && !IsLoadingInnerContent && BaseMyMovies != null && BaseMyMoviesLoaded)
            {
                try
                {
                    IsLoadingInnerContent = true;
                    // Clears previous results before any branch, so a blank query or one with no
                    // matches leaves the list empty.
                    Movies = new ObservableCollection<EntityWrap<MyMovie>>();
                    if (string.IsNullOrWhiteSpace(query))
                    {
                        ToastPlugin.Show(LanguageText("NoResultsFound"));
                    }
                    else if (OnlyMyMovies)
                    {
                        // Case-insensitive substring match on Title or OriginalTitle. For example,
                        // the query "Star" matches a title "Lone star" because both sides are
                        // lowercased, and the wrappers hold the same MyMovie objects as
                        // BaseMyMovies.
                        var searchResults = BaseMyMovies.Where(x => x.Title.ToLower().Contains(query.ToLower()) || x.OriginalTitle.ToLower().Contains(query.ToLower()));
                        if (searchResults != null && searchResults.Any())
                        {
                            Movies =
                                new ObservableCollection<EntityWrap<MyMovie>>(searchResults.Select(
                                    x => new EntityWrap<MyMovie>(x, this, DoToggleMovieCommand)).ToList());
                        }
                        else
                        {
                            ToastPlugin.Show(LanguageText("NoResultsFound"));
                        }
                    }
                    else
                    {
                        // Requests only the first results page, in the language named by the
                        // current culture.
                        var searchResults = await _movieService.Search(query, 1, CulturePlugin.CurrentCultureInfo().Name);

                        if (searchResults.Results.Count > 0)
                        {
                            foreach (var searchMovie in searchResults.Results)
                            {
                                // Reuses the collection entry with the same TmdbId so its added
                                // state and rating carry over; otherwise a fresh MyMovie is built
                                // from the search result.
                                var myMovie = BaseMyMovies.FirstOrDefault(x => x.TmdbId == searchMovie.Id) ??
                                              new MyMovie(searchMovie);
                                Movies.Add(new EntityWrap<MyMovie>(myMovie, this, DoToggleMovieCommand));
                            }
                        }
                        else
                        {
                            ToastPlugin.Show(LanguageText("NoResultsFound"));
                        }
                    }
                    // Sets the subtitle to the localized "Total" label and the count (for example,
                    // ": 3" after the label for three results), or to empty when there are none.
                    UpdateSubtitle();
                    IsLoadingInnerContent = false;
                }
                catch (Exception e)
                {
                    // The busy flag is cleared on failure as well; otherwise the guard above would
                    // block every later search.
                    IsLoadingInnerContent = false;
                    GenericErrorMessage();
                }
             
            }
        }


        /// <summary>
        /// Declared async void, so no exception can reach a caller and all failures are handled by
        /// the catch below.
        /// </summary>
        private async void DoToggleMovieCommand(MyMovie movie)
        {
            if (CanExecuteConnectedCommand())
            {
                try
                {
                    // Holds the state after toggling: a movie that is not currently added gives
                    // true.
                    var wasAdded = !movie.WasAdded;

                    var entity = Movies.FirstOrDefault(x => x.Entity.TmdbId == movie.TmdbId);
                    if (entity != null)
                    {
                        // When this wrapped entity is the same object as movie, movie.WasAdded
                        // already holds the new state by the time the toast reads it.
                        entity.Entity.WasAdded = wasAdded;
                    }

                    ToastPlugin.Show(string.Format((movie.WasAdded ? LanguageText("AddedMovie") : LanguageText("RemovedMovie")), movie.Title));

                    // Stores the id returned by the service on the movie before the local
                    // collection is updated.
                    movie.Id = await
                        _userService.ToggleUserMovie(UserToken, movie.TmdbId, movie.Title, movie.OriginalTitle,
                            movie.BackdropPath, movie.PosterPath, movie.VoteAverage);

                    if (wasAdded)
                    {
                        BaseMyMovies.Add(movie);
                    }
                    else
                    {
                        // Removes every entry with this TmdbId, so no duplicate remains.
                        BaseMyMovies.RemoveAll(x => x.TmdbId == movie.TmdbId);
                    }

                    // Published with this view model as sender, so its own OnMyMoviesChanged skips
                    // the message.
                    _messenger.Publish(new MyMoviesChangedMessage(this, movie.TmdbId, wasAdded));
                }
                catch (Exception e)
                {
                    // Flips WasAdded back, undoing the earlier change when movie is the wrapped
                    // entity; BaseMyMovies is left as it was when the failure occurred.
                    movie.WasAdded = !movie.WasAdded;
                    GenericErrorMessage();
                }
            }
        }


        #region Methods

        private void UpdateSubtitle()
        {
            // Initialize calls this while Movies is still null, hence the null check.
            if (Movies != null && Movies.Any())
            {
                Subtitle = string.Format("{0}: {1}", LanguageText("Total"), Movies.Count);
            }
            else
            {
                Subtitle = "";
            }
        }

        private void Initialize()
        {
            UpdateSubtitle();
            Movies = new ObservableCollection<EntityWrap<MyMovie>>();
        }

        #endregion

        #region Messenger

        private void OnMyMoviesChanged(MyMoviesChangedMessage myMoviesChangedMessage)
        {
            // Ignores messages flagged UpdateOnlyMy, messages sent by this instance, and messages
            // that arrive before the results list and the collection are available.
            if (!myMoviesChangedMessage.UpdateOnlyMy && Movies != null && BaseMyMovies != null && BaseMyMoviesLoaded && myMoviesChangedMessage.Sender != this)
            {
                var myMovie = Movies.FirstOrDefault(x => x.Entity.TmdbId == myMoviesChangedMessage.TmdbId);
                if (myMovie != null)
                {
                    // Only the visible item with the matching TmdbId is touched; its added state
                    // and rating are copied from the message when they differ.
                    if (myMovie.Entity.WasAdded != myMoviesChangedMessage.WasAdded)
                    {
                        myMovie.Entity.WasAdded = myMoviesChangedMessage.WasAdded;
                    }
                    if (myMovie.Entity.Rating != myMoviesChangedMessage.Rating)
                    {
                        myMovie.Entity.Rating = myMoviesChangedMessage.Rating;
                    }
                }
            }
        }

        #endregion      
    }
}
