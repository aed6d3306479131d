/*
 * Shows Snackbar messages on the current top activity. The bar is posted to that activity's UI
 * thread and anchored to its content root; when that root is not found, nothing is shown. The
 * indefinite flag keeps the bar up until it is dismissed; otherwise it uses the long duration.
 */
using System.Windows.Input;
using Android.Support.Design.Widget;
using Android.Views;
using MyMoviesCollectionMobile.Core.Plugins;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;

namespace MyMoviesCollectionMobile.Droid.Plugins
{
    public class MessagePlugin : IMessagePlugin
    {
        public void Show(string message, bool indefinite =false )
        {
            var activity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            activity.RunOnUiThread(() =>
            {
                var root = activity.FindViewById(Android.Resource.Id.Content);
                if (root != null)
                    Snackbar.Make(root, message, indefinite ? Snackbar.LengthIndefinite : Snackbar.LengthLong).Show();
            });
        }

        /// <summary>
        /// Adds one action button whose tap runs command.Execute(null), so the command receives no
        /// parameter.
        /// </summary>
        public void Show(string message, string commandTitle, ICommand command, bool indefinite = false)
        {
            var activity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            activity.RunOnUiThread(() =>
            {
                var root = activity.FindViewById(Android.Resource.Id.Content);
                if (root != null)
                    Snackbar.Make(root, message, indefinite ? Snackbar.LengthIndefinite : Snackbar.LengthLong).SetAction(commandTitle, (View view) =>
                    {
                        command.Execute(null);
                        return;
                    }).Show();
            });
        }
    }
}
