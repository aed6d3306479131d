/*
 * Formats a date day-first for cultures named "pt-…" and month-first for every other culture.
 */
using System;
using System.Globalization;

namespace MyMoviesCollectionMobile.Core.Helpers
{
	public static class DateTimeHelper
	{
		public static string ToForm(this DateTime dateTime, CultureInfo culture)
		{
			if (culture.Name.StartsWith("pt-"))
				return string.Format("{0:dd/MM/yyyy}", dateTime);

			return string.Format("{0:MM/dd/yyyy}", dateTime);
		}
	}
}
