/*
 * Shows and hides a single blocking progress dialog over the current top activity. Show and Hide
 * share the one _dialog field, and Show calls Hide first, so a second call replaces the dialog
 * rather than stacking another. Both methods swallow every exception, so a failure just leaves no
 * dialog shown and the caller is not told.
 */
using System;
using Android.App;
using Android.Graphics.Drawables;
using Android.Views;
using MyMoviesCollectionMobile.Core.Plugins;
using MvvmCross.Platform;
using MvvmCross.Platform.Droid.Platform;
using Android.Content.Res;
using Android.Graphics;

namespace MyMoviesCollectionMobile.Droid.Plugins
{
    public class ProgressDialogPlugin : IProgressDialogPlugin
    {
        private Dialog _dialog;

        public void Show()
        {
            try
            {
                var activity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
                Hide(); //ensure we don't have 2 up at the same time

                if (activity != null)
                {
                    _dialog = new Dialog(activity);
                    // No title, a transparent window background and a non-cancelable setting leave
                    // only the dialog_progress layout visible and let only Hide remove it.
                    _dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
                    _dialog.Window.SetBackgroundDrawable(new ColorDrawable(Color.Transparent));
                    var view = LayoutInflater.FromContext(activity).Inflate(Resource.Layout.dialog_progress, null);
                    _dialog.SetContentView(view);
                    _dialog.SetCancelable(false);
                    _dialog.Show();
                }
            }
            catch (Exception)
            {

            }
        }

        public void Hide()
        {
            try
            {
                var activity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
                if (activity != null)
                {
                    // The dismissal runs on the UI thread and reads _dialog when it runs. It does
                    // nothing if no dialog is showing.
                    activity.RunOnUiThread(() =>
                    {
                        if (_dialog != null && _dialog.IsShowing)
                        {
                            _dialog.Dismiss();
                        }
                    });
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
