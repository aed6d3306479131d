/*
 * Platform dialogs whose answers come back through callbacks instead of return values.
 */
using System;
using System.Collections.Generic;
using MyMoviesCollectionMobile.Core.Entities;

namespace MyMoviesCollectionMobile.Core.Plugins
{
	public interface IAlertDialogPlugin
	{
		/// <summary>
		/// The callback gets the yes/no choice as a bool.
		/// </summary>
		void ShowYesOrNo(string title, string text, string yesOption, string noOption, Action<bool> action);

		/// <summary>
		/// The chosen option comes back as an int through the callback.
		/// </summary>
		void ShowOptions(string title, string text, string yesOption, string noOption, string cancelOption, Action<int> selectedOption);

		/// <summary>
		/// Shows a single-choice list of options and returns the picked option through the
		/// callback.
		/// </summary>
		void ShowSingleChoiceListView(string title, string yesOption, string cancelOption, string itemTemplate, string itemText, List<CheckboxOption> inputOptions, Action<CheckboxOption> checkedValue);
	}
}
