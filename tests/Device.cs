using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Support.Design.Widget;
using Android.Widget;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Shared.Presenter;
using MvvmCross.Platform;
using MyMoviesCollectionMobile.Core.Entities;
using MyMoviesCollectionMobile.Core.Services;
using MyMoviesCollectionMobile.Core.ViewModels;
using MyMoviesCollectionMobile.Droid;
using Servers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MyMoviesCollectionMobile.Tests
{
    /// <summary>
    /// Runs the app as the phone would: the replacement servers, then the launcher, Setup and the
    /// app's start, each launch in a fresh process state.
    /// </summary>
    public static class Device
    {
        static Device()
        {
            LocalServers.Start();
        }

        public static MvxFragmentsPresenter Presenter => (MvxFragmentsPresenter)Mvx.Resolve<IMvxViewPresenter>();

        public static IUserService UserService => Mvx.Resolve<IUserService>();

        public static Activity Launch()
        {
            MvxSimpleIoCContainer.Initialize();
            BaseViewModel.BaseMyMovies = new List<MyMovie>();
            BaseViewModel.BaseMyMoviesLoaded = false;
            BaseViewModel.BaseMyPeople = new List<MyPerson>();
            BaseViewModel.BaseMyPeopleLoaded = false;
            Toast.Shown.Clear();
            Snackbar.Shown.Clear();
            Dialog.Shown.Clear();
            return Application.Launch(typeof(Setup).Assembly);
        }

        /// <summary>
        /// Launches the app logged in as a new user whose collection holds these films and people.
        /// </summary>
        public static async Task<User> LaunchLoggedIn(int[] movieIds = null, int[] personIds = null)
        {
            Launch();
            var user = await UserService.Register("Ana", Guid.NewGuid().ToString("N") + "@example.com", "secret", null);
            foreach (var id in movieIds ?? new int[0])
                await UserService.ToggleUserMovie(user.Token, id, "Film " + id, "Film " + id, null, null, 7.5);
            foreach (var id in personIds ?? new int[0])
                await UserService.ToggleUserMoviesPerson(user.Token, id, "Person " + id, null);
            UserService.UpdatePreferences(user);
            Launch();
            await Until(() => BaseViewModel.BaseMyPeopleLoaded);
            return user;
        }

        public static T Shown<T>() => Presenter.Shown.OfType<T>().Last();

        public static string LastToast => Toast.Shown.LastOrDefault();

        public static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
                await Task.Delay(50);
            Assert.True(condition());
        }
    }
}
