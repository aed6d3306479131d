/*
 * Sort orders offered for the user's people list.
 */
namespace MyMoviesCollectionMobile.Core.Entities.Enumerations
{
	public enum MyPeopleOrdenation
	{
		RecentlyAdded,
		Alphabetical
	}
}
