/*
 * Provides string extensions for email checking, joining error lines, and title-casing words.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace MyMoviesCollectionMobile.Core.Helpers
{
	public static class StringHelper
	{
		public static bool IsEmail(this string emailAddress)
		{
			const string emailRegEx = @"\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*";

			return (Regex.IsMatch(emailAddress, emailRegEx) && (Regex.Replace(emailAddress, emailRegEx, string.Empty).Length == 0));
		}

		public static string FormatErrors(List<string> errors)
		{
			var retorno = new StringBuilder();

			foreach (var s in errors)
				retorno.AppendFormat("{0}\n", s);

			// Drops the final "\n"; an empty list gives an empty string.
			return retorno.ToString().Substring(0, Math.Max(retorno.ToString().Length - 1, 0));
		}

		/// <summary>
		/// Capitalizes each space-separated word and lowercases the rest, keeping "da", "de", "do"
		/// and "por" lowercase. For example, "CASA DE PEDRA" becomes "Casa de Pedra".
		/// </summary>
		public static string ToWordUpper(this string str)
		{
			if (String.IsNullOrEmpty(str))
				return str;

			if (str.Length == 1)
				return str.ToUpper();

			var words = str.Split(' ');

			for (int i = 0; i < words.Length; i++)
			{
				// Empty entries come from repeated spaces and are kept, so the rejoined spacing is
				// unchanged.
				if (words[i].Length == 0)
					continue;

				if (words[i].ToLower() == "da" || words[i].ToLower() == "de" ||
					words[i].ToLower() == "do" || words[i].ToLower() == "por")
					words[i] = words[i].ToLower();
				else
				{
					var firstLetter = Char.ToUpper(words[i][0]);
					var restWord = "";

					if (words[i].Length > 1)
						restWord = words[i].Substring(1).ToLower();

					words[i] = firstLetter + restWord;
				}
			}

			return String.Join(" ", words);
		}
	}
}
