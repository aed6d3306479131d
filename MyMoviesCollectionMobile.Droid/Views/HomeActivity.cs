using Android.App;
using Android.OS;
using MyMoviesCollectionMobile.Core.ViewModels;
using MvvmCross.Droid.Support.V7.AppCompat;

namespace MyMoviesCollectionMobile.Droid.Views
{
    /// <summary>
    /// Hosts the home sections (films, people) in content_frame, beside the menu.
    /// </summary>
    [Activity(Label = "My Movies Collection")]
    public class HomeActivity : MvxCachingFragmentCompatActivity<HomeViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.activity_home);

            ViewModel.ShowMenu();
        }
    }
}
