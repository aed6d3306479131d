/*
 * Raises LoadMoreEvent from the RecyclerView scroll callback once the visible items reach within
 * three items of the adapter's end, so a paged list can ask for its next page.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;

namespace MyMoviesCollectionMobile.Droid.Helpers
{
    public class EndlessRecyclerViewListener : RecyclerView.OnScrollListener
    {
        LinearLayoutManager LayoutManager;

        public EndlessRecyclerViewListener(LinearLayoutManager layoutManager)
        {
            this.LayoutManager = layoutManager;
        }

        public delegate void LoadMoreEventHandler(object sender, EventArgs e);

        public event LoadMoreEventHandler LoadMoreEvent;

        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            base.OnScrolled(recyclerView, dx, dy);

            var visibleItemCount = recyclerView.ChildCount;
            var totalItemCount = recyclerView.GetAdapter().ItemCount;
            var firstVisibleItem = LayoutManager.FindFirstVisibleItemPosition();

            // For example, 20 items give a threshold of 17, so with the first visible item at 8
            // and 9 children shown, 17 >= 17 raises the event. Lists of 3 or fewer items compare
            // against the full count instead. Every scroll callback that meets the condition
            // raises the event again.
            if (visibleItemCount + firstVisibleItem >= (totalItemCount > 3 ? totalItemCount - 3 : totalItemCount))
            {
                LoadMoreEvent(this, null);
            }
        }

    }
}
