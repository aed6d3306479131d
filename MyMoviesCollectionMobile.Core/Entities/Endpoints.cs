/*
 * Holds the API base address, the store link, and the route names for each user and collection
 * operation of the API.
 */
namespace MyMoviesCollectionMobile.Core.Entities
{
    public static class Endpoints
    {
        /// <summary>
        /// Ends with a slash; the route names below have no leading slash.
        /// </summary>
        public const string BaseUrl = "https://collection-api.example/api/";
        public const string PlayStoreUrl = "market://details?id=com.jalverel.mymoviescollection";
        public const string Register = "register";
        public const string LoginByForm = "login-by-form";
        public const string LoginByFacebook = "login-by-facebook";
        public const string UserDetails = "user-details";
        public const string ListUserMovies = "list-user-movies";
        public const string UserMovieDetails = "user-movie-details";
        /// <summary>
        /// Route shared by adding and removing a movie from the user's collection.
        /// </summary>
        public const string ToggleUserMovie = "toggle-user-movie";
		public const string EditUserMovieRating = "edit-user-movie-rating";
		public const string EditUserMovieStorage = "edit-user-movie-storage";
		public const string EditUserMovieObservations = "edit-user-movie-observations";
        /// <summary>
        /// The constant's name does not match its route string; callers use the constant.
        /// </summary>
        public const string ListUserPeople = "list-user-movies-people";
        public const string ToggleUserMoviesPerson = "toggle-user-movies-person";
        public const string EditUserMoviesPersonObservations = "edit-user-movies-person-observations";
    }
}
