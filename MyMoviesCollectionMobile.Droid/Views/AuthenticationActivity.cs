/*
 * Shows the authentication screen as tabs over a pager, whose page is the sign-up fragment bound
 * to the view model's RegisterViewModel, titled with a localized text.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using MyMoviesCollectionMobile.Core.ViewModels;
using MyMoviesCollectionMobile.Droid.Views.Fragments;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.AppCompat;

namespace MyMoviesCollectionMobile.Droid.Views
{
    /// <summary>
    /// Pages the authentication forms; the sign-up form is the one with a fragment.
    /// </summary>
    [Activity(Label = "My Movies Collection")]
    public class AuthenticationActivity : MvxCachingFragmentCompatActivity<AuthenticationViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // The layout has to be set first, since the pager and the tabs are looked up in it
            // below.
            SetContentView(Resource.Layout.activity_authentication);

            // Each entry gives a tab title, a fragment type and the view model that fragment
            // binds; only the sign-up entry is listed, so the pager has one page.
            var fragmentInfoList = new List<MvxCachingFragmentStatePagerAdapter.FragmentInfo>
            {
                new MvxCachingFragmentStatePagerAdapter.FragmentInfo(ViewModel.LanguageText("Register"), typeof(RegisterFragment), ViewModel.RegisterViewModel)
            };

            ViewPager viewPager = FindViewById<ViewPager>(Resource.Id.pager);
            viewPager.Adapter = new MvxCachingFragmentStatePagerAdapter(this, SupportFragmentManager, fragmentInfoList);
            // SetupWithViewPager makes one tab per pager page and names it from the adapter's
            // titles.
            FindViewById<TabLayout>(Resource.Id.tabs).SetupWithViewPager(viewPager);
        }
    }
}
