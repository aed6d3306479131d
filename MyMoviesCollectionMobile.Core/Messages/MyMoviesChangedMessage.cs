/*
 * A messenger message naming a movie by TMDb id, with added or removed state, an optional rating
 * defaulting to zero, and an UpdateOnlyMy flag.
 */
using MvvmCross.Plugins.Messenger;

namespace MyMoviesCollectionMobile.Core.Messages
{
	public class MyMoviesChangedMessage : MvxMessage
	{
		public int TmdbId { get; private set; }
		public bool WasAdded { get; private set; }
		public decimal Rating { get; private set; }
		public bool UpdateOnlyMy { get; private set; }

		public MyMoviesChangedMessage(object sender, int tmdbId, bool wasAdded, decimal rating = 0m, bool updateOnlyMy = false) : base(sender)
		{
			TmdbId = tmdbId;
			WasAdded = wasAdded;
			Rating = rating;
			UpdateOnlyMy = updateOnlyMy;
		}
	}
}
