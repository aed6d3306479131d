/*
 * Shows a short toast on the current top activity's UI thread. The text is centred when the
 * toast's view contains the standard message text view; otherwise it keeps its default alignment.
 */
using Android.Widget;
using MyMoviesCollectionMobile.Core.Plugins;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using Android.Views;

namespace MyMoviesCollectionMobile.Droid.Plugins
{
    public class ToastPlugin : IToastPlugin
    {
        public void Show(string message)
        {
            var activity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            activity.RunOnUiThread(() =>
            {
                var toast = Toast.MakeText(activity, message, ToastLength.Short);
                var toastTextView = toast.View.FindViewById<TextView>(Android.Resource.Id.Message);
                if (toastTextView != null)
                    toastTextView.Gravity = GravityFlags.Center;

                toast.Show();
            });
        }
    }
}
