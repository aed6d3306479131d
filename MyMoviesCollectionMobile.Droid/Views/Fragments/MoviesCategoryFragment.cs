/*
 * Shows one film category as a three-column grid bound to MoviesCategoryViewModel and asks the
 * view model for the next page when the user scrolls near the end of the list.
 */
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using MyMoviesCollectionMobile.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MyMoviesCollectionMobile.Droid.Helpers;

namespace MyMoviesCollectionMobile.Droid.Views.Fragments
{
    public class MoviesCategoryFragment : MvxFragment<MoviesCategoryViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.fragment_movies_category, null);
            MvxRecyclerView recyclerView = view.FindViewById<MvxRecyclerView>(Resource.Id.fragment_movies_category_recycler);
            // Tells the recycler that item changes don't alter its own size.
            recyclerView.HasFixedSize = true;
            // 8 px below each item and 4 px on each side; the span of 3 must match the grid's
            // columns so that only the first row gets space on top.
            recyclerView.AddItemDecoration(new SpacesItemDecoration(8, 4, 3));

            GridLayoutManager layoutManager = new GridLayoutManager(Activity, 3);
            // The listener is given the grid's layout manager, the same one the recycler uses
            // below.
            var endlessRecyclerViewListener = new EndlessRecyclerViewListener(layoutManager);
            endlessRecyclerViewListener.LoadMoreEvent += (sender, e) =>
            {
                // Each load-more event runs the view model's LoadMoreCommand.
                ViewModel.LoadMoreCommand.Execute();
            };
            recyclerView.AddOnScrollListener(endlessRecyclerViewListener);
            recyclerView.SetLayoutManager(layoutManager);

            return view;
        }
    }
}
