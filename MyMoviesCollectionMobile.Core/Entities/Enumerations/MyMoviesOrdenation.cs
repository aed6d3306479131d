/*
 * Sort orders offered for the user's movie list.
 */
namespace MyMoviesCollectionMobile.Core.Entities.Enumerations
{
	public enum MyMoviesOrdenation
	{
		RecentlyAdded,
		Alphabetical,
		Favorites,
		HigherRatings,
		MostWatched,
		NotWatched
	}
}
