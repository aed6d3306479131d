/*
 * Fixed identifiers for Facebook login, Fcm topic names and the TMDb client key.
 */
namespace MyMoviesCollectionMobile.Core.Entities
{
    public static class SystemConstants
    {
        public const string FacebookAppId = "YOUR_FACEBOOK_APP_ID";
        public const string FacebookExtendedPermissions = "email";
        public const string FcmGlobalTopic = "global";
        /// <summary>
        /// A prefix topic name, not a topic by itself.
        /// </summary>
        public const string FcmCulturePrefixTopic = "culture";
        public const string TmdbApiKey = "YOUR_TMDB_API_KEY";
    }
}
