/*
 * A messenger message naming a person by TMDb id, with added or removed state and an UpdateOnlyMy
 * flag defaulting to false.
 */
using MvvmCross.Plugins.Messenger;

namespace MyMoviesCollectionMobile.Core.Messages
{
	public class MyPeopleChangedMessage : MvxMessage
	{
		public int TmdbId { get; private set; }
		public bool WasAdded { get; private set; }
		public bool UpdateOnlyMy { get; private set; }

		public MyPeopleChangedMessage(object sender, int tmdbId, bool wasAdded, bool updateOnlyMy = false) : base(sender)
		{
			TmdbId = tmdbId;
			WasAdded = wasAdded;
			UpdateOnlyMy = updateOnlyMy;
		}
	}
}
