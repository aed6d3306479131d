/*
 * Holds one movie in the user's collection: TMDb display data plus the user's own watch count,
 * favorite flag, storage media, video qualities, notes and rating. Every user-editable property
 * raises a change notification through BasePropertyChanged when set, so bound views refresh. A
 * movie built from a TMDb SearchMovie or Movie starts with WasAdded false. One made with the
 * parameterless constructor keeps WasAdded true.
 */
using TMDbLib.Objects.Movies;
using TMDbLib.Objects.Search;

namespace MyMoviesCollectionMobile.Core.Entities
{
	public class MyMovie : BasePropertyChanged
	{
		private int _watchedTimes;
		private bool _isFavorite;
		private bool _hasDvdStorage;
		private bool _hasBluRayStorage;
		private bool _hasDigitalCopyStorage;
		private bool _hasSdQuality;
		private bool _hasHdQuality;
		private bool _hasFullHdQuality;
		private bool _hasUltraHdQuality;
		private string _observations;
		private decimal _rating;
		/// <summary>
		/// Starts true, so only the parameterless constructor leaves a movie marked as added.
		/// </summary>
		private bool _wasAdded = true;

		public MyMovie()
		{		
		}

		/// <summary>
		/// Copies the TMDb fields and then clears WasAdded. Setting it through the property also
		/// raises its notification.
		/// </summary>
		public MyMovie(int tmdbId, string title, string originalTitle, string backdropPath, string posterPath, double voteAverage) : this()
		{
			TmdbId = tmdbId;
			Title = title;
			OriginalTitle = originalTitle;
			BackdropPath = backdropPath;
			PosterPath = posterPath;
			VoteAverage = voteAverage;
			WasAdded = false;
		}

		/// <summary>
		/// Both TMDb overloads map their source's fields into the main constructor in the same
		/// order.
		/// </summary>
		public MyMovie(SearchMovie searchMovie) : this(searchMovie.Id, searchMovie.Title, searchMovie.OriginalTitle,
			searchMovie.BackdropPath, searchMovie.PosterPath, searchMovie.VoteAverage)
		{
		}

		public MyMovie(Movie movie) : this(movie.Id, movie.Title, movie.OriginalTitle,
			movie.BackdropPath, movie.PosterPath, movie.VoteAverage)
		{
		}

		/// <summary>
		/// No constructor here sets Id. TmdbId is the key that UserService calls and the change
		/// messages use.
		/// </summary>
		public int Id { get; set; }
		
		public int TmdbId { get; set; }

		public string Title { get; set; }

		public string OriginalTitle { get; set; }

		public string BackdropPath { get; set; }

		public string PosterPath { get; set; }

		public double VoteAverage { get; set; }

		public int WatchedTimes
		{
			get { return _watchedTimes; }
			set
			{
				_watchedTimes = value;

				NotifyPropertyChanged(() => WatchedTimes);
			}
		}
		
		public bool IsFavorite
		{
			get { return _isFavorite; }
			set
			{
				_isFavorite = value;

				NotifyPropertyChanged(() => IsFavorite);
			}
		}

		public bool HasDvdStorage
		{
			get { return _hasDvdStorage; }
			set
			{
				_hasDvdStorage = value;

				NotifyPropertyChanged(() => HasDvdStorage);
			}
		}

		public bool HasBluRayStorage
		{
			get { return _hasBluRayStorage; }
			set
			{
				_hasBluRayStorage = value;

				NotifyPropertyChanged(() => HasBluRayStorage);
			}
		}

		public bool HasDigitalCopyStorage
		{
			get { return _hasDigitalCopyStorage; }
			set
			{
				_hasDigitalCopyStorage = value;

				NotifyPropertyChanged(() => HasDigitalCopyStorage);
			}
		}

		public bool HasSdQuality
		{
			get { return _hasSdQuality; }
			set
			{
				_hasSdQuality = value;

				NotifyPropertyChanged(() => HasSdQuality);
			}
		}

		public bool HasHdQuality
		{
			get { return _hasHdQuality; }
			set
			{
				_hasHdQuality = value;

				NotifyPropertyChanged(() => HasHdQuality);
			}
		}

		public bool HasFullHdQuality
		{
			get { return _hasFullHdQuality; }
			set
			{
				_hasFullHdQuality = value;

				NotifyPropertyChanged(() => HasFullHdQuality);
			}
		}

		public bool HasUltraHdQuality
		{
			get { return _hasUltraHdQuality; }
			set
			{
				_hasUltraHdQuality = value;

				NotifyPropertyChanged(() => HasUltraHdQuality);
			}
		}

		public string Observations
		{
			get { return _observations; }
			set
			{
				_observations = value;

				NotifyPropertyChanged(() => Observations);
			}
		}

		/// <summary>
		/// FormattedRating has no setter and derives from this value, so this setter also raises
		/// its notification. Without that, views bound to it would go stale.
		/// </summary>
		public decimal Rating
		{
			get { return _rating; }
			set
			{
				_rating = value;

				NotifyPropertyChanged(() => Rating);
				NotifyPropertyChanged(() => FormattedRating);
			}
		}

		/// <summary>
		/// Doubles the stored rating. For example, a Rating of 3.5 is shown as 7.0.
		/// </summary>
		public decimal FormattedRating
		{
			get { return Rating * 2; }
		}

		public bool WasAdded
		{
			get { return _wasAdded; }
			set
			{
				_wasAdded = value;

				NotifyPropertyChanged(() => WasAdded);
			}
		}
	}
}
