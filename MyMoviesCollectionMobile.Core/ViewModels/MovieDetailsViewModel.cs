/*
 * Shows one movie and the signed-in user's record of it. Init loads the full movie in the current
 * culture, derives trailer links from its first video, and takes the matching MyMovie from the
 * shared BaseMyMovies list or keeps an empty one. ToggleMovieCommand adds the movie to the
 * collection or removes it. Edits to MyMovie's rating, favourite flag, watch count and storage
 * flags are caught through its PropertyChanged event and saved as they happen, while observations
 * are saved only by their own command. Rating and collection changes are broadcast as
 * MyMoviesChangedMessage so other lists can update.
 */
using System;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using MyMoviesCollectionMobile.Core.Entities;
using MyMoviesCollectionMobile.Core.Messages;
using MyMoviesCollectionMobile.Core.Services;
using Plugin.Share;
using TMDbLib.Objects.General;
using TMDbLib.Objects.Movies;

namespace MyMoviesCollectionMobile.Core.ViewModels
{
    public class MovieDetailsViewModel : BaseViewModel
    {
        private readonly IMovieService _movieService;
        private readonly IUserService _userService;
        private readonly IMvxMessenger _messenger;
        
        public MovieDetailsViewModel(IMovieService movieService, IUserService userService, IMvxMessenger messenger)
        {
            _movieService = movieService;
            _userService = userService;
            _messenger = messenger;

            // Empty placeholders so bindings have objects to read before Init finishes loading.
            Movie = new Movie();
            MyMovie = new MyMovie();
        }

        /// <summary>
        /// Receives navigation parameters; the title and backdrop are shown at once, before the
        /// full movie arrives.
        /// </summary>
        public async void Init(int tmdbId, string title, string backdropPath)
        {
            if (CanExecuteConnectedCommand())
            {
                try
                {
                    IsLoading = true;
                    
                    Title = title;
                    BackdropPath = backdropPath;

                    Movie = await _movieService.FindById(tmdbId, CulturePlugin.CurrentCultureInfo().Name);

                    // A blank backdrop passed in falls back to the one on the loaded movie.
                    if (string.IsNullOrWhiteSpace(BackdropPath))
                        BackdropPath = Movie.BackdropPath;

                    // Only the first video is used; its Key is placed into the thumbnail and watch
                    // address formats.
                    if (Movie.Videos != null && Movie.Videos.Results != null && Movie.Videos.Results.Any())
                    {
                        TrailerThumbnail = string.Format("https://img.youtube.com/vi/{0}/0.jpg", Movie.Videos.Results.FirstOrDefault().Key);
                        TrailerUrl = string.Format("https://www.youtube.com/watch?v={0}", Movie.Videos.Results.FirstOrDefault().Key);
                    }

                    // When the movie is not in the cached list, the placeholder from the
                    // constructor is kept, and WasAdded then depends on that object's Id being
                    // above zero.
                    var myMovie = BaseMyMovies.Find(x => x.TmdbId == tmdbId);
                    if (myMovie != null)
                        MyMovie = myMovie;

                    WasAdded = MyMovie.Id > 0;

                    IsLoading = false;
                    // The handler is attached last, after the final MyMovie is chosen, so only
                    // later edits by the user reach the save calls.
                    MyMovie.PropertyChanged += OnMyMoviePropertyChanged;
                }
                catch (Exception ex)
                {
                    // Any load failure shows the generic error and closes the screen rather than
                    // leaving it half filled.
                    GenericErrorMessage();
                    DoCloseCommand();
                }
            }
        }

        #region objects

        private string _title;
        private string _backdropPath;
        private Movie _movie;
        private MyMovie _myMovie;
        private bool _wasAdded;
        private string _trailerThumbnail;
        private string _trailerUrl;

        #endregion

        #region data

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public string BackdropPath
        {
            get { return _backdropPath; }
            set
            {
                _backdropPath = value;
                RaisePropertyChanged(() => BackdropPath);
            }
        }

        public Movie Movie
        {
            get { return _movie; }
            set
            {
                _movie = value;
                RaisePropertyChanged(() => Movie);
            }
        }

        public MyMovie MyMovie
        {
            get { return _myMovie; }
            set
            {
                _myMovie = value;
                RaisePropertyChanged(() => MyMovie);
            }
        }

        public bool WasAdded
        {
            get { return _wasAdded; }
            set
            {
                _wasAdded = value;
                RaisePropertyChanged(() => WasAdded);
            }
        }

        public string TrailerThumbnail
        {
            get { return _trailerThumbnail; }
            set
            {
                _trailerThumbnail = value;
                RaisePropertyChanged(() => TrailerThumbnail);
            }
        }

        public string TrailerUrl
        {
            get { return _trailerUrl; }
            set
            {
                _trailerUrl = value;
                RaisePropertyChanged(() => TrailerUrl);
            }
        }

        #endregion

        #region commands

        private MvxAsyncCommand _toggleMovieCommand;
        public ICommand ToggleMovieCommand
        {
            get
            {
                return _toggleMovieCommand ?? (_toggleMovieCommand = new MvxAsyncCommand(DoToggleMovieCommand));
            }
        }

        private async System.Threading.Tasks.Task DoToggleMovieCommand()
        {
            if (CanExecuteConnectedCommand(ToggleMovieCommand))
            {
                // Kept so the previous record can be restored if the toggle fails.
                var myMovie = MyMovie;

                try
                {
                    // The change is applied before the server call. The flag flips, the old record
                    // is unhooked so it no longer triggers saves, and a new MyMovie built from
                    // Movie replaces it.
                    WasAdded = !WasAdded;
                    MyMovie.PropertyChanged -= OnMyMoviePropertyChanged;
                    MyMovie = new MyMovie(Movie) {WasAdded = WasAdded};

                    // The localized text is a format string that receives the movie title.
                    ToastPlugin.Show(string.Format(WasAdded ? LanguageText("AddedMovie") : LanguageText("RemovedMovie"), Movie.Title));

                    var id = await _userService.ToggleUserMovie(UserToken, Movie.Id, Movie.Title, Movie.OriginalTitle, Movie.BackdropPath, Movie.PosterPath, Movie.VoteAverage);
                    MyMovie.Id = id;

                    // The shared list is kept in step: the new record is appended on add, and
                    // every entry with this TmdbId is removed on remove.
                    if (WasAdded)
                        BaseMyMovies.Add(MyMovie);
                    else
                        BaseMyMovies.RemoveAll(x => x.TmdbId == Movie.Id);

                    // Subscribers to MyMoviesChangedMessage learn the new collection state and
                    // rating.
                    _messenger.Publish(new MyMoviesChangedMessage(this, Movie.Id, WasAdded, MyMovie.Rating));

                    MyMovie.PropertyChanged += OnMyMoviePropertyChanged;
                }
                catch (Exception ex)
                {
                    // On failure the flag and the previous record are restored and the handler is
                    // reattached, so the screen shows the state from before the tap.
                    WasAdded = !WasAdded;
                    MyMovie = myMovie;
                    MyMovie.PropertyChanged += OnMyMoviePropertyChanged;
                    RetryCommand(ToggleMovieCommand);
                }
            }
        }

        private MvxAsyncCommand _saveObservationsCommand;
        public ICommand SaveObservationsCommand
        {
            get
            {
                return _saveObservationsCommand ?? (_saveObservationsCommand = new MvxAsyncCommand(DoSaveObservationsCommand));
            }
        }

        private async System.Threading.Tasks.Task DoSaveObservationsCommand()
        {
            if (CanExecuteConnectedCommand(SaveObservationsCommand))
            {
                try
                {
                    // Observations are sent only here, since OnMyMoviePropertyChanged has no case
                    // for them.
                    await _userService.EditUserMovieObservations(UserToken, Movie.Id, MyMovie.Observations);
                    ToastPlugin.Show(LanguageText("ObservationsSaved"));
                }
                catch(Exception ex)
                {
                    RetryCommand(SaveObservationsCommand);
                }
            }
        }

        private MvxAsyncCommand _watchMovieTrailerCommand;
        public ICommand WatchMovieTrailerCommand
        {
            get
            {
                return _watchMovieTrailerCommand ?? (_watchMovieTrailerCommand = new MvxAsyncCommand(DoWatchMovieTrailerCommand));
            }
        }

        private async System.Threading.Tasks.Task DoWatchMovieTrailerCommand()
        {
            if (CanExecuteConnectedCommand(WatchMovieTrailerCommand))
            {
                try
                {
                    // Without a trailer link nothing happens.
                    if(!string.IsNullOrWhiteSpace(TrailerUrl))
                        await Share.OpenBrowser(TrailerUrl);
                }
                catch(Exception ex)
                {
                    RetryCommand(WatchMovieTrailerCommand);
                }
                
            }
        }

        private MvxCommand<Cast> _goToCastPersonDetailsCommand;
        public ICommand GoToCastPersonDetailsCommand
        {
            get
            {
                return _goToCastPersonDetailsCommand ?? (_goToCastPersonDetailsCommand = new MvxCommand<Cast>(DoGoToCastPersonDetailsCommand));
            }
        }

        private void DoGoToCastPersonDetailsCommand(Cast cast)
        {
            // Property names of the anonymous object become the navigation parameters for
            // PersonDetailsViewModel.
            if (CanExecuteConnectedCommand(GoToCastPersonDetailsCommand))
                ShowViewModel<PersonDetailsViewModel>(new { tmdbId = cast.Id, name = cast.Name, profilePath = cast.ProfilePath });
        }

        private async void OnMyMoviePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (CanExecuteConnectedCommand())
            {
                try
                {
                    // Rating, favourite and watch-count edits are saved together in one rating
                    // call. A change to any of the seven storage and quality flags sends all seven
                    // in one storage call. Other property names are ignored.
                    switch (e.PropertyName)
                    {
                        case "Rating":
                        case "IsFavorite":
                        case "WatchedTimes":
                            // The message is published before the save is awaited, so other lists
                            // update even if the save then fails.
                            _messenger.Publish(new MyMoviesChangedMessage(this, Movie.Id, WasAdded, MyMovie.Rating));
                            await _userService.EditUserMovieRating(UserToken, Movie.Id, MyMovie.Rating, MyMovie.IsFavorite, MyMovie.WatchedTimes);
                            break;
                        case "HasDvdStorage":
                        case "HasBluRayStorage":
                        case "HasDigitalCopyStorage":
                        case "HasSdQuality":
                        case "HasHdQuality":
                        case "HasFullHdQuality":
                        case "HasUltraHdQuality":
                            await _userService.EditUserMovieStorage(UserToken, Movie.Id, MyMovie.HasDvdStorage, MyMovie.HasBluRayStorage, MyMovie.HasDigitalCopyStorage, MyMovie.HasSdQuality, MyMovie.HasHdQuality, MyMovie.HasFullHdQuality, MyMovie.HasUltraHdQuality);
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // A failed save only shows the generic error; the local value stays changed.
                    GenericErrorMessage();
                }
            }
        }

        #endregion
    }
}
