/*
 * Names and default values for the settings the app stores about the signed-in user and the rate
 * prompt.
 */
namespace MyMoviesCollectionMobile.Core.Entities
{
	public static class SettingsKeys
	{

		public const string IsLoggedKey = "IsLogged";
		public const string NameKey = "Name";
		public const string EmailKey = "Email";
		public const string ProfilePhotoKey = "ProfilePhoto";
		public const string TokenKey = "Token";
		public const string FacebookIdKey = "FacebookId";
		public const string NeedShowRateDialogKey = "NeedShowRateDialog";

		public static readonly bool IsLoggedDefault = false;
		/// <summary>
		/// A fixed literal that does not go through the culture plugin's texts.
		/// </summary>
		public static readonly string NameDefault = "Usuário";
		public static readonly string EmailDefault = string.Empty;
		public static readonly string ProfilePhotoDefault = string.Empty;
		public static readonly string TokenDefault = string.Empty;
		public static readonly string FacebookIdDefault = string.Empty;
		/// <summary>
		/// Until a value is stored, the app reads the rate dialog as still needing to be shown.
		/// </summary>
		public static readonly bool NeedShowRateDialogDefault = true;
	}
}
