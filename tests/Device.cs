/*
 * Helpers that run the app through its real start-up for the tests. Each Launch resets the shared
 * static state and the IoC container, then starts the app from Setup's assembly. The sign-up
 * helpers create users through the resolved services. OnUi, Until and Shown let a test run its
 * steps on the app's synchronization context, poll for results the app produces in the background,
 * and read what the presenter has displayed. Every test shares these static fields, so the
 * assembly attribute turns off parallel runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Android.App;
using Android.Support.Design.Widget;
using Android.Widget;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Shared.Presenter;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using MyMoviesCollectionMobile.Core.Entities;
using MyMoviesCollectionMobile.Core.Messages;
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
        /// <summary>
        /// Runs once, before any member is first used, so the servers start a single time for the
        /// whole run rather than at every launch.
        /// </summary>
        static Device()
        {
            LocalServers.Start();
        }

        /// <summary>
        /// The cast is needed because Shown is read from the concrete fragments presenter, not from
        /// the IMvxViewPresenter interface; it throws if Setup registers another presenter type.
        /// </summary>
        public static MvxFragmentsPresenter Presenter => (MvxFragmentsPresenter)Mvx.Resolve<IMvxViewPresenter>();

        /// <summary>
        /// Resolved on each access, so after a Launch replaces the container it returns the new
        /// registration.
        /// </summary>
        public static IUserService UserService => Mvx.Resolve<IUserService>();

        public static Activity Launch()
        {
            // Fixes the culture so dates and the word joining genres come out in English whatever
            // the machine's setting; Converters_FollowTheUsersCulture relies on this to undo its
            // change to pt-PT.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            // Empties the container so Setup registers every service afresh and no singleton from
            // an earlier launch survives.
            MvxSimpleIoCContainer.Initialize();
            // BaseViewModel keeps the user's collection in static fields that all view models
            // share; emptying them and clearing their loaded flags makes home fetch again, as a
            // new process would.
            BaseViewModel.BaseMyMovies = new List<MyMovie>();
            BaseViewModel.BaseMyMoviesLoaded = false;
            BaseViewModel.BaseMyPeople = new List<MyPerson>();
            BaseViewModel.BaseMyPeopleLoaded = false;
            // Forgets earlier toasts, snackbars and dialogs so LastToast and the Shown lists
            // reflect only this launch.
            Toast.Shown.Clear();
            Snackbar.Shown.Clear();
            Dialog.Shown.Clear();
            return Application.Launch(typeof(Setup).Assembly);
        }

        public static Activity LaunchLoggedOut()
        {
            // Clears the saved session before the reset, so the following Launch finds no login
            // and opens authentication.
            new UserService(null).Logout();
            return Launch();
        }

        /// <summary>
        /// Signs up a new user, whose collection holds these TMDb films and people, and keeps the
        /// session as the app does.
        /// </summary>
        public static async Task<User> NewUser(int[] movieIds = null, int[] personIds = null)
        {
            // Launching first builds the container the services are resolved from and ensures no
            // earlier session is active while registering.
            LaunchLoggedOut();
            // Every user gets the password the tests log in with; the fresh e-mail keeps
            // registration from failing as a duplicate.
            var user = await UserService.Register("Ana", NewEmail(), "secret", null);
            foreach (var id in movieIds ?? new int[0])
            {
                // Fetches each film so the stored entry carries its title, images and vote
                // average.
                var movie = await Mvx.Resolve<IMovieService>().FindById(id, "en-US");
                await UserService.ToggleUserMovie(user.Token, id, movie.Title, movie.OriginalTitle, movie.BackdropPath, movie.PosterPath, movie.VoteAverage);
            }
            foreach (var id in personIds ?? new int[0])
            {
                var person = await Mvx.Resolve<IPersonService>().FindById(id, "en-US");
                await UserService.ToggleUserMoviesPerson(user.Token, id, person.Name, person.ProfilePath);
            }
            // Stores the user as the current session, so a later Launch starts logged in.
            UserService.UpdatePreferences(user);
            return user;
        }

        /// <summary>
        /// Launches the app logged in as a new user, once home has loaded the collection.
        /// </summary>
        public static async Task<User> LaunchLoggedIn(int[] movieIds = null, int[] personIds = null)
        {
            var user = await NewUser(movieIds, personIds);
            var loaded = false;
            Launch();
            // Subscribes after Launch because Launch replaces the container, and with it the
            // messenger; home announces people after films, so this message marks the whole
            // collection loaded.
            Mvx.Resolve<IMvxMessenger>().Subscribe<MyPeopleLoadedMessage>(m => loaded = true);
            await Until(() => loaded);
            return user;
        }

        /// <summary>
        /// A GUID without hyphens makes each address unique, so runs never collide with users
        /// already registered.
        /// </summary>
        public static string NewEmail() => Guid.NewGuid().ToString("N") + "@example.com";

        /// <summary>
        /// Goes through dynamic so the test can await the command's ExecuteAsync and wait for its
        /// work, which ICommand.Execute would not return; a command without that method fails at
        /// run time.
        /// </summary>
        public static Task Run(ICommand command, object parameter = null) => ((dynamic)command).ExecuteAsync(parameter);

        /// <summary>
        /// Runs a test's steps on the UI thread, where a person's touches arrive.
        /// </summary>
        public static Task OnUi(Func<Task> steps)
        {
            var done = new TaskCompletionSource<bool>();
            // The lambda is async void, so the catch hands any exception to the returned task;
            // without it the failure would escape to the context instead of failing the test.
            Application.SynchronizationContext.Post(async state =>
            {
                try
                {
                    await steps();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            }, null);
            return done.Task;
        }

        /// <summary>
        /// The newest instance of that type wins, so after opening the same kind of screen twice
        /// the later one is returned; throws if none has been shown.
        /// </summary>
        public static T Shown<T>() => Presenter.Shown.OfType<T>().Last();

        /// <summary>
        /// Null when no toast has appeared since the last Launch.
        /// </summary>
        public static string LastToast => Toast.Shown.LastOrDefault();

        /// <summary>
        /// Wraps a synchronous condition in a completed task so both forms share one polling loop.
        /// </summary>
        public static Task Until(Func<bool> condition) => Until(() => Task.FromResult(condition()));

        public static async Task Until(Func<Task<bool>> condition)
        {
            // Polls at most 100 times with 50 ms between checks, about five seconds, stopping as
            // soon as the condition holds; the final assert checks again so a timeout fails the
            // test.
            for (var i = 0; i < 100 && !await condition(); i++)
                await Task.Delay(50);
            Assert.True(await condition());
        }
    }
}
