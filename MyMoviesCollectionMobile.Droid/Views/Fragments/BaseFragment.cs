using Android.OS;
using Android.Views;
using MyMoviesCollectionMobile.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Droid.Support.V7.AppCompat;

namespace MyMoviesCollectionMobile.Droid.Views.Fragments
{
    /// <summary>
    /// A screen shown in its host activity: inflates FragmentId bound to the view model and puts
    /// Title in the host's bar.
    /// </summary>
    public abstract class BaseFragment<TViewModel> : MvxFragment<TViewModel> where TViewModel : BaseViewModel
    {
        protected abstract int FragmentId { get; }

        protected abstract string Title { get; }

        protected MvxCachingFragmentCompatActivity ParentActivity
        {
            get { return (MvxCachingFragmentCompatActivity)Activity; }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            ParentActivity.Title = Title;

            return this.BindingInflate(FragmentId, null);
        }
    }
}
