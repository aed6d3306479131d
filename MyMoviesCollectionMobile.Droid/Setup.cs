/*
 * MvvmCross's Android bootstrap: it creates the Core App and registers the Android implementations
 * of the plugins that view models resolve by interface.
 */
using Android.Content;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Platform;
using MvvmCross.Platform;
using MyMoviesCollectionMobile.Core;
using MyMoviesCollectionMobile.Core.Plugins;
using MyMoviesCollectionMobile.Droid.Plugins;

namespace MyMoviesCollectionMobile.Droid
{
    public class Setup : MvxAndroidSetup
    {
        public Setup(Context applicationContext) : base(applicationContext)
        {
        }

        protected override IMvxApplication CreateApp()
        {
            return new App();
        }

        protected override void InitializeLastChance()
        {
            // Each plugin is one shared instance; BaseViewModel resolves them by interface on
            // every use, so they must be registered here, during setup, before any view model
            // reads them.
            Mvx.RegisterSingleton<IToastPlugin>(new ToastPlugin());
            Mvx.RegisterSingleton<IMessagePlugin>(new MessagePlugin());
            Mvx.RegisterSingleton<IProgressDialogPlugin>(new ProgressDialogPlugin());
            Mvx.RegisterSingleton<IAlertDialogPlugin>(new AlertDialogPlugin());
            Mvx.RegisterSingleton<ICulturePlugin>(new CulturePlugin());

            base.InitializeLastChance();
        }
    }
}
