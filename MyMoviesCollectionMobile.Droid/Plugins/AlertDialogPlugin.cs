/*
 * Shows alert dialogs for shared code: a yes/no choice, a three-button choice and a single-choice
 * list. Each method posts its work to the application's synchronization context, so the dialog is
 * built on the main thread. The dialog is built against whichever activity is on top when the
 * posted callback runs. Results reach the caller only through its callback, from button handlers,
 * after the method itself has returned.
 */
using System;
using Android.App;
using Android.Content;
using MyMoviesCollectionMobile.Core.Plugins;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using System.Collections.Generic;
using MyMoviesCollectionMobile.Droid.Helpers;
using Android.Support.V7.App;
using Android.Widget;
using System.Linq;
using MyMoviesCollectionMobile.Core.Entities;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Graphics;
using Android.Support.V4.Content;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace MyMoviesCollectionMobile.Droid.Plugins
{
    public class AlertDialogPlugin : IAlertDialogPlugin
    {
        /// <summary>
        /// Resolved again on every read, so it gives the top activity at the moment of use. It is
        /// null when no activity is on top.
        /// </summary>
        protected Activity CurrentActivity
        {
            get { return Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity; }
        }

        public void ShowYesOrNo(string title, string text, string yesOption, string noOption, Action<bool> action) =>
            Application.SynchronizationContext.Post((object ignored) =>
                {
                    // With no activity the dialog is skipped and the action is never invoked.
                    if (CurrentActivity == null)
                        return;
                    var alert = new AlertDialog.Builder(CurrentActivity, Resource.Style.MyAlertDialogStyle);
                    if (!string.IsNullOrWhiteSpace(title))
                        alert.SetTitle(title);
                    if (!string.IsNullOrWhiteSpace(text))
                        alert.SetMessage(text.SecureFromHtml());
                    // Only the two buttons report a choice. Closing the dialog any other way, such
                    // as with the back button, calls no action.
                    alert.SetPositiveButton(yesOption, (s, e) =>
                    {
                        action(true);
                        return;
                    })
                    .SetNegativeButton(noOption, (s, e) =>
                    {
                        action(false);
                        return;
                    });
                    alert.Create().Show();
                }, null);

        /// <summary>
        /// Reports 1 for the yes button and 2 for the no button. The neutral cancel button, and any
        /// other way of closing the dialog, report nothing.
        /// </summary>
        public void ShowOptions(string title, string text, string yesOption, string noOption, string cancelOption, Action<int> selectedOption) =>
            Application.SynchronizationContext.Post((object ignored) =>
                {
                    if (CurrentActivity == null)
                        return;
                    var alert = new AlertDialog.Builder(CurrentActivity, Resource.Style.MyAlertDialogStyle);
                    if (!string.IsNullOrWhiteSpace(title))
                        alert.SetTitle(title);
                    if (!string.IsNullOrWhiteSpace(text))
                        alert.SetMessage(text.SecureFromHtml());
                    alert.SetPositiveButton(yesOption, (s, e) =>
                    {
                        selectedOption(1);
                        return;
                    })
                    .SetNegativeButton(noOption, (s, e) =>
                    {
                        selectedOption(2);
                        return;
                    })
                    .SetNeutralButton(cancelOption, (s, e) =>
                    {
                        return;
                    });
                    alert.Create().Show();
                }, null);

        public void ShowSingleChoiceListView(string title, string yesOption, string cancelOption, string itemTemplate, string itemText, List<CheckboxOption> inputOptions, Action<CheckboxOption> checkedValue) =>
            Application.SynchronizationContext.Post((object ignored) =>
            {
                if (CurrentActivity == null)
                    return;

                // Layout and view names are turned into generated resource ids by reflection over
                // the static fields of Resource.Layout and Resource.Id. A blank name yields 0,
                // meaning no custom layout.
                var itemTemplateInt = !string.IsNullOrWhiteSpace(itemTemplate) ? (int)typeof(Resource.Layout).GetField(itemTemplate).GetValue(0) : 0;
                var itemTextInt = !string.IsNullOrWhiteSpace(itemText) ? (int)typeof(Resource.Id).GetField(itemText).GetValue(0) : 0;

                // Starts at the first checked option, or 0 when none is checked; for example,
                // options A, B (checked), C give 1. The click handlers below overwrite this
                // captured local as the user taps.
                var selectedPosition = inputOptions.Any(x => x.Checked) ? inputOptions.FindIndex(x => x.Checked) : 0;
                var alert = new AlertDialog.Builder(CurrentActivity, Resource.Style.MyAlertDialogStyle);

                AlertDialog alertDialog;

                // Without both ids, the built-in single-choice rows show the option names. With
                // both, an ArrayAdapter puts each name into the given text view of the given row
                // layout.
                if (itemTemplateInt == 0 || itemTextInt == 0)
                {
                    alert.SetSingleChoiceItems(inputOptions.Select(x => x.Name).ToArray(), selectedPosition, (sender, args) =>
                    {
                        selectedPosition = args.Which;
                    });
                }
                else
                {
                    var arrayAdapter = new ArrayAdapter<string>(CurrentActivity, itemTemplateInt,
                        itemTextInt, inputOptions.Select(x => x.Name).ToList());
                    alert.SetSingleChoiceItems(arrayAdapter, selectedPosition, (sender, args) =>
                    {
                        selectedPosition = args.Which;
                    });
                }

                // Unlike the other two dialogs, the title is set even when it is blank.
                alert.SetTitle(title);

                // Returns the option at the last selected position, read from the captured local
                // when the button is pressed.
                alert.SetPositiveButton(yesOption, (sender, args) =>
                {
                    if (selectedPosition > -1)
                    {
                        checkedValue(inputOptions[selectedPosition]);
                    }
                });

                alert.SetNegativeButton(cancelOption, (sender, args) =>
                {
                    return;
                });

                alertDialog = alert.Create();
                alertDialog.Show();
                // Styling is applied after Show, to the list view of the shown dialog, and only in
                // the custom-layout case. It adds 16dp padding (32px at density 2.0) and a 1dp
                // divider in the lblTextSelected colour.
                if (itemTemplateInt != 0 && itemTextInt != 0)
                {
                    var padding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 16, CurrentActivity.Resources.DisplayMetrics);
                    alertDialog.ListView.SetPadding(padding, padding, padding, padding);
                    alertDialog.ListView.Divider = new ColorDrawable(new Color(ContextCompat.GetColor(CurrentActivity, Resource.Color.lblTextSelected)));
                    alertDialog.ListView.DividerHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 1, CurrentActivity.Resources.DisplayMetrics);
                }
                alertDialog.ListView.ChoiceMode = ChoiceMode.Single;
            } , null);
    }
}
