using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;

namespace MyMoviesCollectionMobile.Droid.Helpers
{
    /// <summary>
    /// Spaces a grid's items: vertical space below each item and above the first row, horizontal
    /// space on both sides.
    /// </summary>
    public class SpacesItemDecoration : RecyclerView.ItemDecoration
    {
        private readonly int _verticalSpace;
        private readonly int _horizontalSpace;
        private readonly int _spanCount;

        public SpacesItemDecoration(int verticalSpace, int horizontalSpace, int spanCount)
        {
            _verticalSpace = verticalSpace;
            _horizontalSpace = horizontalSpace;
            _spanCount = spanCount;
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            outRect.Left = _horizontalSpace;
            outRect.Right = _horizontalSpace;
            outRect.Bottom = _verticalSpace;

            if (parent.GetChildAdapterPosition(view) < _spanCount)
                outRect.Top = _verticalSpace;
        }
    }
}
