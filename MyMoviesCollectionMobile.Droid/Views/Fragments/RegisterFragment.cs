/*
 * Builds the registration screen from fragment_register with MvvmCross bindings. It keeps
 * references to the name, email and password input layouts and edit texts, and subscribes to the
 * view model's property changes.
 */
using System.ComponentModel;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Views;
using MyMoviesCollectionMobile.Core.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platform.WeakSubscription;

namespace MyMoviesCollectionMobile.Droid.Views.Fragments
{
    public class RegisterFragment : MvxFragment<RegisterViewModel>
    {
        private TextInputLayout _nameInputLayout;
        private TextInputEditText _nameEditText;
        private TextInputLayout _emailInputLayout;
        private TextInputEditText _emailEditText;
        private TextInputLayout _passwordInputLayout;
        private TextInputEditText _passwordEditText;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.fragment_register, null);

            // Each OnCreateView call overwrites these fields with views from the newly inflated
            // layout.
            _nameInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.fragment_register_nameInputLayout);
            _nameEditText = view.FindViewById<TextInputEditText>(Resource.Id.fragment_register_nameEditText);
            _emailInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.fragment_register_emailInputLayout);
            _emailEditText = view.FindViewById<TextInputEditText>(Resource.Id.fragment_register_emailEditText);
            _passwordInputLayout = view.FindViewById<TextInputLayout>(Resource.Id.fragment_register_passwordInputLayout);
            _passwordEditText = view.FindViewById<TextInputEditText>(Resource.Id.fragment_register_passwordEditText);
            // WeakSubscribe holds the handler weakly, so this subscription alone does not keep the
            // fragment alive from the view model. A new subscription is made on each OnCreateView
            // call.
            ViewModel.WeakSubscribe(PropertyChanged);
            return view;
        }

        /// <summary>
        /// Called for each property change the view model raises while the weak subscription lives;
        /// the sender is the view model.
        /// </summary>
        void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            
        }
    }
}
