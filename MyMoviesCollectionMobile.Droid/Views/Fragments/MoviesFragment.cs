/*
 * Hosts the movies screen: one swipeable page per category view model under a scrollable tab
 * strip, plus a search action in the options menu. Each page is a MoviesCategoryFragment that
 * receives its own category view model. Tab titles come from each view model's Title.
 */
using Android.Graphics;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Views;
using MyMoviesCollectionMobile.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Shared.Attributes;
using MvvmCross.Platform.WeakSubscription;
using MyMoviesCollectionMobile.Droid.Helpers;
using System.Linq;
using MvvmCross.Droid.Support.V4;

namespace MyMoviesCollectionMobile.Droid.Views.Fragments
{        
    /// <summary>
    /// MvvmCross shows this fragment inside the content_frame container of the HomeViewModel
    /// activity and adds it to the back stack.
    /// </summary>
    [MvxFragment(typeof(HomeViewModel), Resource.Id.content_frame, true)]
    public class MoviesFragment : BaseFragment<MoviesViewModel>
    { 
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            // Needed for Android to call OnCreateOptionsMenu and OnOptionsItemSelected on this
            // fragment.
            HasOptionsMenu = true;

            ViewPager viewPager = view.FindViewById<ViewPager>(Resource.Id.pager);
            var fragmentInfoList = ViewModel.MoviesCategoryViewModels.Select(x => new MvxCachingFragmentStatePagerAdapter.FragmentInfo(x.Title, typeof(MoviesCategoryFragment), x)).ToList();
            // ChildFragmentManager is used because the pages are nested inside this fragment.
            viewPager.Adapter = new MvxCachingFragmentStatePagerAdapter(ParentActivity, ChildFragmentManager, fragmentInfoList);

            TabLayout tabLayout = view.FindViewById<TabLayout>(Resource.Id.tabs);
            tabLayout.TabMode = TabLayout.ModeScrollable;
            tabLayout.SetupWithViewPager(viewPager);

            return view;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            base.OnCreateOptionsMenu(menu, inflater);
            inflater.Inflate(Resource.Menu.menu_fragment, menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Search runs the view model's command; every other item goes to the base handler.
                case Resource.Id.action_search:
                    ViewModel.GoToSearchCommand.Execute();
                    return true;
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }

        protected override int FragmentId { get { return Resource.Layout.fragment_movies; } }
        protected override string Title { get { return ViewModel.LanguageText("Movies"); } }
    }
}
