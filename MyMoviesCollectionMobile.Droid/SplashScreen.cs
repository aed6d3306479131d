/*
 * The launcher activity; MvvmCross runs the setup behind it and then shows the first screen.
 */
using Android.App;
using MvvmCross.Droid.Views;

namespace MyMoviesCollectionMobile.Droid
{
    [Activity(Label = "My Movies Collection", MainLauncher = true, NoHistory = true)]
    public class SplashScreen : MvxSplashScreenActivity
    {
    }
}
