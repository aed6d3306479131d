/*
 * End-to-end checks that each launch the app through Device and then drive one of its jobs as a
 * user would: setting view model properties, running commands, pressing recorded dialogs and
 * snackbars. They then compare the toasts, the screens the presenter showed, the static collection
 * in BaseViewModel and what the user service stores. Every body runs inside OnUi on the app's
 * synchronization context and waits with Until wherever the app finishes work in the background.
 * The film and person ids refer to fixed data served by the local servers, so the asserted titles,
 * names and orders follow from that data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using Android.Widget;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using MyMoviesCollectionMobile.Core.Entities;
using MyMoviesCollectionMobile.Core.Messages;
using MyMoviesCollectionMobile.Core.ViewModels;
using MyMoviesCollectionMobile.Droid.Views;
using MyMoviesCollectionMobile.Droid.Views.Fragments;
using Android.Support.V4.App;
using Plugin.Settings;
using Plugin.Share;
using Xunit;
using static MyMoviesCollectionMobile.Tests.Device;

namespace MyMoviesCollectionMobile.Tests
{
    /// <summary>
    /// One test for each of the app's jobs, from its start.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Reduces wrapped entries to their titles so a whole list and its order can be compared in
        /// one Assert.Equal.
        /// </summary>
        private static IEnumerable<string> Titles(IEnumerable<EntityWrap<MyMovie>> movies) => movies.Select(x => x.Entity.Title);

        private static IEnumerable<string> Names(IEnumerable<EntityWrap<MyPerson>> people) => people.Select(x => x.Entity.Name);

        /// <summary>
        /// Takes the tab at this index on the last films screen shown and waits for its first page;
        /// the start test fixes the tab order, so 0 is most popular and 2 highest grossing.
        /// </summary>
        private static async Task<MoviesCategoryViewModel> LoadedCategory(int index)
        {
            var category = Shown<MoviesViewModel>().MoviesCategoryViewModels[index];
            await Until(() => !category.IsLoadingMovies);
            return category;
        }

        [Fact]
        public Task Start_ShowsAuthenticationWhenLoggedOut_AndHomeWithTheFilmsOnceLoggedIn() => OnUi(async () =>
        {
            // Registers first so there is an account to log in with; LaunchLoggedOut then drops
            // the session NewUser saved.
            var user = await NewUser();
            Assert.IsType<AuthenticationActivity>(LaunchLoggedOut());

            var login = Shown<AuthenticationViewModel>().LoginViewModel;
            login.Email = user.Email;
            login.Password = "secret";
            await Run(login.LoginCommand);
            // Relaunching after login, as reopening the app would, shows that the saved session
            // now leads straight to home.
            Launch();

            Assert.IsType<HomeActivity>(Activity.Top);
            Assert.Contains("TabLayout #id/tabs [Most popular | Most anticipated | Highest grossing | Highest rated]", Activity.Top.Describe());
        });

        [Fact]
        public Task SignUp_ValidatesTheForm_ShowsTheServiceErrors_AndGoesToTheFilms() => OnUi(async () =>
        {
            var taken = await NewUser();
            LaunchLoggedOut();
            var register = Shown<AuthenticationViewModel>().RegisterViewModel;

            // An empty form gives one toast naming every missing field, one per line.
            await Run(register.RegisterCommand);
            Assert.Equal("Enter your name\nEnter your e-mail\nEnter your password", LastToast);

            register.Name = "Bia";
            register.Email = taken.Email;
            register.Password = "secret";
            // The form is now valid, so the request reaches the service, whose duplicate e-mail
            // error becomes the toast.
            await Run(register.RegisterCommand);
            Assert.Equal("This e-mail is already registered.", LastToast);

            register.Email = NewEmail();
            await Run(register.RegisterCommand);
            // Looking up the token the view model kept proves the account exists with this e-mail.
            Assert.Equal(register.Email, (await UserService.FindByToken(register.UserToken)).Email);
            Assert.IsType<HomeActivity>(Activity.Top);
            Assert.Contains(Presenter.Shown, x => x is MoviesViewModel);
        });

        [Fact]
        public Task LogIn_ValidatesTheForm_ShowsTheServiceErrors_AndGoesToTheFilms() => OnUi(async () =>
        {
            var user = await NewUser();
            LaunchLoggedOut();
            var login = Shown<AuthenticationViewModel>().LoginViewModel;

            await Run(login.LoginCommand);
            Assert.Equal("Enter your e-mail\nEnter your password", LastToast);

            login.Email = user.Email;
            login.Password = "wrong";
            // A wrong password passes the form check and is refused by the service.
            await Run(login.LoginCommand);
            Assert.Equal("Wrong e-mail or password.", LastToast);

            login.Password = "secret";
            await Run(login.LoginCommand);
            Assert.Equal(user.Token, login.UserToken);
            Assert.IsType<HomeActivity>(Activity.Top);
        });

        [Fact]
        public Task FacebookLogin_SendsAnUnknownUserToSignUpFilled_AndLogsInAKnownOne() => OnUi(async () =>
        {
            var email = NewEmail();
            var facebookId = Guid.NewGuid().ToString("N");
            LaunchLoggedOut();
            Shown<AuthenticationViewModel>().LoginViewModel.GoToFacebookAuthenticationCommand.Execute(null);
            // No user has this e-mail or Facebook id yet, so the app moves to sign-up with the
            // fields filled and IsFromFacebook set, leaving only the password.
            await Shown<FacebookAuthenticationViewModel>().LoginByFacebook("Caio", email, facebookId);

            var register = Shown<RegisterViewModel>();
            Assert.True(register.IsFromFacebook);
            Assert.Equal(new[] { "Caio", email, facebookId }, new[] { register.Name, register.Email, register.FacebookId });
            register.Password = "secret";
            await Run(register.RegisterCommand);

            LaunchLoggedOut();
            Shown<AuthenticationViewModel>().RegisterViewModel.GoToFacebookAuthenticationCommand.Execute(null);
            // Now the id belongs to the account just registered, so the same call logs in
            // directly, saving the e-mail in settings and opening home; this time the entry point
            // is the sign-up tab.
            await Shown<FacebookAuthenticationViewModel>().LoginByFacebook("Caio", email, facebookId);
            Assert.Equal(email, CrossSettings.Current.GetValueOrDefault(SettingsKeys.EmailKey, ""));
            Assert.IsType<HomeActivity>(Activity.Top);
        });

        [Fact]
        public Task Home_LoadsTheFilmsThenThePeople_AnnouncingEach() => OnUi(async () =>
        {
            // Launching logged in already loads the collection once; subscribing afterwards
            // records only the reload that the command triggers.
            await LaunchLoggedIn(new[] { 101 }, new[] { 201 });
            var announced = new List<string>();
            var messenger = Mvx.Resolve<IMvxMessenger>();
            messenger.Subscribe<MyMoviesLoadedMessage>(m => announced.Add("films"));
            messenger.Subscribe<MyPeopleLoadedMessage>(m => announced.Add("people"));

            await Run(Shown<HomeViewModel>().LoadMyInformationsCommand);
            Assert.Equal(new[] { "films", "people" }, announced);
            Assert.Equal("The Last Harbour", BaseViewModel.BaseMyMovies.Single().Title);
            Assert.Equal("Marta Lima", BaseViewModel.BaseMyPeople.Single().Name);
        });

        [Fact]
        public Task BrowseFilms_PagesEachCategoryToItsEnd_AndAsksOnceForARating() => OnUi(async () =>
        {
            // Settings persist across launches, so the stored rate-dialog value from earlier tests
            // is removed to start from the default that leads to the prompt.
            CrossSettings.Current.Remove(SettingsKeys.NeedShowRateDialogKey);
            await LaunchLoggedIn(new[] { 101, 102, 103, 104, 105, 106 });
            var popular = await LoadedCategory(0);

            // Orbit is film 106, in the collection, so it is marked added; the third title is not.
            Assert.Equal(new[] { "Orbit", "Iron Skies", "Tomorrow's Edge", "The Last Harbour" }, Titles(popular.Movies));
            Assert.True(popular.Movies[0].Entity.WasAdded);
            Assert.False(popular.Movies[2].Entity.WasAdded);
            // The first page holds four films and two more loads bring the list to 10; after a
            // third load CanLoadMore is false, so the category is at its last page.
            await Run(popular.LoadMoreCommand);
            await Run(popular.LoadMoreCommand);
            Assert.Equal(10, popular.Movies.Count);
            await Run(popular.LoadMoreCommand);
            Assert.False(popular.CanLoadMore);
            Assert.Equal(new[] { "Tomorrow's Edge", "The Long Road Home" }, Titles((await LoadedCategory(1)).Movies));

            // Single also checks the prompt appeared exactly once, despite the several pages
            // loaded.
            var rateDialog = Dialog.Shown.OfType<AlertDialog>().Single(d => d.Title == "Enjoying the app?");
            rateDialog.Press("Rate now");
            // ShareImplementation records each URL it opens, so the store link can be checked
            // without leaving the app.
            Assert.Contains("market://details?id=com.jalverel.mymoviescollection", ((ShareImplementation)CrossShare.Current).OpenedUrls);
        });

        [Fact]
        public Task Toggle_AddsAndRemovesAFilmOrPerson_EveryListAndTheServiceAgreeing() => OnUi(async () =>
        {
            var user = await LaunchLoggedIn();
            Shown<MenuViewModel>().ShowSelectedMenuViewModel(typeof(MyMoviesViewModel));
            var myMovies = Shown<MyMoviesViewModel>();
            var popular = await LoadedCategory(0);
            var revenue = await LoadedCategory(2);

            // Adding from one tab must reach every list: the shared collection, the same film in
            // the highest-grossing tab, the user's films screen and the service.
            popular.Movies.First(x => x.Entity.TmdbId == 106).ToggleCommand.Execute(null);
            await Until(() => BaseViewModel.BaseMyMovies.Count == 1);
            Assert.Equal("Orbit added to your collection", LastToast);
            Assert.True(revenue.Movies.First(x => x.Entity.TmdbId == 106).Entity.WasAdded);
            Assert.Equal(new[] { "Orbit" }, Titles(myMovies.MyMoviesCategoryViewModels[0].Movies));
            Assert.Equal(106, (await UserService.ListUserMovies(user.Token)).Single().TmdbId);

            // Category 1 of the user's films screen is the alphabetical list, which now holds only
            // this film; removing it there must clear it everywhere.
            myMovies.MyMoviesCategoryViewModels[1].Movies.Single().ToggleCommand.Execute(null);
            await Until(async () => (await UserService.ListUserMovies(user.Token)).Count == 0);
            Assert.Empty(BaseViewModel.BaseMyMovies);
            Assert.Empty(myMovies.MyMoviesCategoryViewModels[0].Movies);
            Assert.False(popular.Movies.First(x => x.Entity.TmdbId == 106).Entity.WasAdded);

            Shown<MenuViewModel>().ShowSelectedMenuViewModel(typeof(PeopleViewModel));
            var people = Shown<PeopleViewModel>().PeopleCategoryViewModels[0];
            await Until(() => !people.IsLoadingPeople);
            // The same toggle works for people, here person 203 from the popular list.
            people.People.First(x => x.Entity.TmdbId == 203).ToggleCommand.Execute(null);
            await Until(async () => (await UserService.ListUserMoviesPeople(user.Token)).Count == 1);
            Assert.Equal("Kenji Vale", BaseViewModel.BaseMyPeople.Single().Name);
        });

        [Fact]
        public Task MyFilms_SixOrdersAndFilters_TheTotal_AndRemoval() => OnUi(async () =>
        {
            var user = await NewUser(new[] { 101, 103, 106, 104 });
            // The flag and count passed with each rating line up with the lists below: films 101
            // and 106 are flagged and fill Favorites, and the counts 5, 2 and 1 give Most watched
            // while the film with 0 alone is Not watched.
            await UserService.EditUserMovieRating(user.Token, 101, 4m, true, 2);
            await UserService.EditUserMovieRating(user.Token, 103, 3m, false, 0);
            await UserService.EditUserMovieRating(user.Token, 106, 5m, true, 5);
            await UserService.EditUserMovieRating(user.Token, 104, 0m, false, 1);
            Launch();
            // Waits for the films only, since this test uses no people.
            await Until(() => BaseViewModel.BaseMyMoviesLoaded);
            Shown<MenuViewModel>().ShowSelectedMenuViewModel(typeof(MyMoviesViewModel));
            var categories = Shown<MyMoviesViewModel>().MyMoviesCategoryViewModels;

            Assert.Equal("Total: 4", Shown<MyMoviesViewModel>().Subtitle);
            Assert.Equal(new[] { "Recently added", "Alphabetical order", "Favorites", "Highest rated", "Most watched", "Not watched" }, categories.Select(x => x.Title));
            // Recently added is the reverse of the order NewUser added them (101, 103, 106, 104).
            Assert.Equal(new[] { "Laughing Matters", "Orbit", "A Quiet Week", "The Last Harbour" }, Titles(categories[0].Movies));
            Assert.Equal(new[] { "A Quiet Week", "Laughing Matters", "Orbit", "The Last Harbour" }, Titles(categories[1].Movies));
            Assert.Equal(new[] { "The Last Harbour", "Orbit" }, Titles(categories[2].Movies));
            Assert.Equal(new[] { "Orbit", "The Last Harbour" }, Titles(categories[3].Movies));
            Assert.Equal(new[] { "Orbit", "The Last Harbour", "Laughing Matters" }, Titles(categories[4].Movies));
            Assert.Equal(new[] { "A Quiet Week" }, Titles(categories[5].Movies));

            // Removing the only unwatched film must drop it from every category and lower the
            // subtitle total from 4 to 3.
            categories[5].Movies.Single().ToggleCommand.Execute(null);
            await Until(async () => (await UserService.ListUserMovies(user.Token)).Count == 3);
            Assert.Equal("Total: 3", Shown<MyMoviesViewModel>().Subtitle);
            Assert.DoesNotContain("A Quiet Week", Titles(categories[1].Movies));
            Assert.Empty(categories[5].Movies);
        });

        [Fact]
        public Task FilmDetails_ShowTheFilm_AndSendEveryEditToTheService() => OnUi(async () =>
        {
            var user = await LaunchLoggedIn();
            (await LoadedCategory(0)).Movies[0].GoToDetailsCommand.Execute(null);
            var details = Shown<MovieDetailsViewModel>();
            // Checks the id as well as the loading flag so the details read belong to film 106,
            // first in the popular tab.
            await Until(() => details.Movie.Id == 106 && !details.IsLoading);

            Assert.Equal("Orbit", details.Title);
            Assert.Equal("https://www.youtube.com/watch?v=orTrailer", details.TrailerUrl);
            Assert.Equal(new[] { "Kenji Vale", "Marta Lima" }, details.Movie.Credits.Cast.Select(x => x.Name));
            Assert.False(details.WasAdded);

            await Run(details.ToggleMovieCommand);
            Assert.True(details.WasAdded);
            details.MyMovie.Observations = "Saw it twice";
            await Run(details.SaveObservationsCommand);
            Assert.Equal("Notes saved", LastToast);
            // Rating and storage are saved by the property changes alone, with no command; the
            // wait is on the last change, the storage flag, before both fields are read back.
            details.MyMovie.Rating = 4.5m;
            details.MyMovie.HasBluRayStorage = true;
            await Until(async () => (await UserService.FindUserMovie(user.Token, 106)).HasBluRayStorage);
            var saved = await UserService.FindUserMovie(user.Token, 106);
            Assert.Equal(new object[] { "Saw it twice", 4.5m }, new object[] { saved.Observations, saved.Rating });

            // With a token the service rejects, the toggle fails: the film stays added, its notes
            // are kept and a snackbar is recorded.
            CrossSettings.Current.AddOrUpdateValue(SettingsKeys.TokenKey, "expired");
            await Run(details.ToggleMovieCommand);
            Assert.True(details.WasAdded);
            Assert.Equal("Saw it twice", details.MyMovie.Observations);
            CrossSettings.Current.AddOrUpdateValue(SettingsKeys.TokenKey, user.Token);
            // With the valid token back, the snackbar's action repeats the toggle, and this time
            // the film is removed.
            Snackbar.Shown.Last().PerformAction();
            await Until(async () => (await UserService.FindUserMovie(user.Token, 106)) == null);
            Assert.False(details.WasAdded);

            await Run(details.WatchMovieTrailerCommand);
            Assert.Contains(details.TrailerUrl, ((ShareImplementation)CrossShare.Current).OpenedUrls);
            // Cast entry 1 opens that person's details screen.
            details.GoToCastPersonDetailsCommand.Execute(details.Movie.Credits.Cast[1]);
            Assert.Equal("Marta Lima", Shown<PersonDetailsViewModel>().Title);
        });

        [Fact]
        public Task BrowsePeople_ShowsPopularPeoplePageByPage() => OnUi(async () =>
        {
            // Person 206 is second in the popular list, so that entry is marked added.
            await LaunchLoggedIn(personIds: new[] { 206 });
            Shown<MenuViewModel>().ShowSelectedMenuViewModel(typeof(PeopleViewModel));
            var popular = Shown<PeopleViewModel>().PeopleCategoryViewModels.Single();
            await Until(() => !popular.IsLoadingPeople);

            Assert.Equal(new[] { "Kenji Vale", "Mara Stone", "Marta Lima", "Thomas Reed" }, Names(popular.People));
            Assert.True(popular.People[1].Entity.WasAdded);
            // The first page shows four people; one more load appends the last two.
            await Run(popular.LoadMoreCommand);
            Assert.Equal(new[] { "Renata Dias", "Joe Park" }, Names(popular.People.Skip(4)));
        });

        [Fact]
        public Task MyPeople_TwoOrders_TheTotal_AndRemoval() => OnUi(async () =>
        {
            // With 202, 201 and 205 added in that order, newest first and alphabetical give the
            // same three names.
            var user = await LaunchLoggedIn(personIds: new[] { 202, 201, 205 });
            Shown<MenuViewModel>().ShowSelectedMenuViewModel(typeof(MyPeopleViewModel));
            var myPeople = Shown<MyPeopleViewModel>();
            var categories = myPeople.MyPeopleCategoryViewModels;

            Assert.Equal("Total: 3", myPeople.Subtitle);
            Assert.Equal(new[] { "Joe Park", "Marta Lima", "Thomas Reed" }, Names(categories[0].People));
            Assert.Equal(new[] { "Joe Park", "Marta Lima", "Thomas Reed" }, Names(categories[1].People));
            Assert.Equal(new[] { "Recently added", "Alphabetical order" }, categories.Select(x => x.Title));

            // Removing one person must lower the total and drop the name from the other order as
            // well.
            categories[0].People.First(x => x.Entity.Name == "Marta Lima").ToggleCommand.Execute(null);
            await Until(async () => (await UserService.ListUserMoviesPeople(user.Token)).Count == 2);
            Assert.Equal("Total: 2", myPeople.Subtitle);
            Assert.Equal(new[] { "Joe Park", "Thomas Reed" }, Names(categories[1].People));
        });

        [Fact]
        public Task PersonDetails_ShowThePerson_AddThem_SaveNotes_AndOpenAFilm() => OnUi(async () =>
        {
            var user = await LaunchLoggedIn();
            Shown<MenuViewModel>().ShowSelectedMenuViewModel(typeof(PeopleViewModel));
            var popular = Shown<PeopleViewModel>().PeopleCategoryViewModels.Single();
            await Until(() => !popular.IsLoadingPeople);
            popular.People[2].GoToDetailsCommand.Execute(null);
            var details = Shown<PersonDetailsViewModel>();
            // The third popular entry is person 201, the id the wait checks before reading the
            // details.
            await Until(() => details.Person.Id == 201 && !details.IsLoading);

            Assert.Equal("Marta Lima", details.Title);
            Assert.Equal(new[] { "The Last Harbour", "A Quiet Week", "Orbit" }, details.Person.MovieCredits.Cast.Select(x => x.Title));
            Assert.False(details.WasAdded);
            await Run(details.TogglePersonCommand);
            Assert.Equal("Marta Lima added to your people", LastToast);
            details.MyPerson.Observations = "Favourite actress";
            await Run(details.SaveObservationsCommand);
            Assert.Equal("Favourite actress", (await UserService.ListUserMoviesPeople(user.Token)).Single().Observations);

            // The same rejected-token sequence as for films: the toggle fails and keeps the notes,
            // then the snackbar's action removes the person once the token is valid again.
            CrossSettings.Current.AddOrUpdateValue(SettingsKeys.TokenKey, "expired");
            await Run(details.TogglePersonCommand);
            Assert.True(details.WasAdded);
            Assert.Equal("Favourite actress", details.MyPerson.Observations);
            CrossSettings.Current.AddOrUpdateValue(SettingsKeys.TokenKey, user.Token);
            Snackbar.Shown.Last().PerformAction();
            await Until(async () => (await UserService.ListUserMoviesPeople(user.Token)).Count == 0);
            Assert.False(details.WasAdded);

            // Film credit 1 is film 103, whose backdrop the new screen shows.
            details.GoToRoleMovieDetailsCommand.Execute(details.Person.MovieCredits.Cast[1]);
            var movie = Shown<MovieDetailsViewModel>();
            await Until(() => movie.Movie.Id == 103);
            Assert.Equal("/b103.jpg", movie.BackdropPath);
        });

        [Fact]
        public Task SearchFilms_OnTmdbFromTheFilms_InMyFilmsFromMine() => OnUi(async () =>
        {
            await LaunchLoggedIn(new[] { 101 });
            Shown<MoviesViewModel>().GoToSearchCommand.Execute(null);
            var search = Shown<SearchMoviesViewModel>();
            // Searching from the films screen queries the film service, which matches two titles.
            await Run(search.SearchCommand, "the l");
            Assert.Equal(new[] { "The Last Harbour", "The Long Road Home" }, Titles(search.Movies));
            Assert.Equal("Total: 2", search.Subtitle);
            // A blank query ends in the no-results toast.
            await Run(search.SearchCommand, " ");
            Assert.Equal("No results found", LastToast);

            Shown<MenuViewModel>().ShowSelectedMenuViewModel(typeof(MyMoviesViewModel));
            Shown<MyMoviesViewModel>().GoToSearchCommand.Execute(null);
            var searchMine = Shown<SearchMoviesViewModel>();
            // From the user's films screen the search covers only the collection, so of the two
            // matches only film 101 remains.
            await Run(searchMine.SearchCommand, "the l");
            Assert.Equal(new[] { "The Last Harbour" }, Titles(searchMine.Movies));
        });

        [Fact]
        public Task SearchPeople_OnTmdbFromThePeople_InMyPeopleFromMine() => OnUi(async () =>
        {
            await LaunchLoggedIn(personIds: new[] { 201 });
            Shown<MenuViewModel>().ShowSelectedMenuViewModel(typeof(PeopleViewModel));
            Shown<PeopleViewModel>().GoToSearchCommand.Execute(null);
            var search = Shown<SearchPeopleViewModel>();
            await Run(search.SearchCommand, "ma");
            Assert.Equal(new[] { "Marta Lima", "Thomas Reed", "Mara Stone" }, Names(search.People));
            // Person 201 is in the collection, so the first result is marked added.
            Assert.True(search.People[0].Entity.WasAdded);
            await Run(search.SearchCommand, "");
            Assert.Equal("No results found", LastToast);

            Shown<MenuViewModel>().ShowSelectedMenuViewModel(typeof(MyPeopleViewModel));
            Shown<MyPeopleViewModel>().GoToSearchCommand.Execute(null);
            var searchMine = Shown<SearchPeopleViewModel>();
            // From the user's people screen the same query returns only the person in the
            // collection.
            await Run(searchMine.SearchCommand, "ma");
            Assert.Equal(new[] { "Marta Lima" }, Names(searchMine.People));
        });

        [Fact]
        public Task ListItems_OpenTheirDetailsWithTheirIdNameAndPicture() => OnUi(async () =>
        {
            await LaunchLoggedIn(new[] { 108 }, new[] { 204 });
            Shown<MenuViewModel>().ShowSelectedMenuViewModel(typeof(MyMoviesViewModel));
            Shown<MyMoviesViewModel>().MyMoviesCategoryViewModels[0].Movies.Single().GoToDetailsCommand.Execute(null);
            var movie = Shown<MovieDetailsViewModel>();
            // Title and picture are asserted at once, with no wait, so they must come from the
            // list entry itself; WasAdded needs the later lookup, hence Until.
            Assert.Equal(new[] { "Deep Water", "/b108.jpg" }, new[] { movie.Title, movie.BackdropPath });
            await Until(() => movie.WasAdded);

            Shown<MenuViewModel>().ShowSelectedMenuViewModel(typeof(MyPeopleViewModel));
            Shown<MyPeopleViewModel>().MyPeopleCategoryViewModels[0].People.Single().GoToDetailsCommand.Execute(null);
            var person = Shown<PersonDetailsViewModel>();
            Assert.Equal(new[] { "Renata Dias", "/f204.jpg" }, new[] { person.Title, person.ProfilePath });
            await Until(() => person.WasAdded);
        });

        [Fact]
        public Task Menu_GoesToASection_AndLogsOutAfterConfirming() => OnUi(async () =>
        {
            await LaunchLoggedIn(new[] { 101 });
            Shown<MenuViewModel>().ShowSelectedMenuViewModel(typeof(PeopleViewModel));
            // The menu replaces the screen inside the same home activity.
            Assert.StartsWith("HomeActivity: People", Activity.Top.Describe());

            Shown<MenuViewModel>().DoLogoutDialog();
            // Yielding lets the app's pending work on the UI context run, so the dialog is
            // recorded before it is read.
            await Task.Yield();
            var dialog = Dialog.Shown.OfType<AlertDialog>().Last();
            Assert.Equal("Do you want to log out?", dialog.Title);
            // Confirming logs out, empties the shared collection and returns to authentication.
            dialog.Press("Yes");

            Assert.False(UserService.IsAuthenticated());
            Assert.Empty(BaseViewModel.BaseMyMovies);
            Assert.False(BaseViewModel.BaseMyMoviesLoaded);
            Assert.IsType<AuthenticationActivity>(Activity.Top);
        });

        [Fact]
        public Task Converters_FollowTheUsersCulture() => OnUi(async () =>
        {
            Launch();
            var genres = new MyMoviesCollectionMobile.Core.Converters.GenresToCommaSeparatedWordsValueConverter();
            var date = new MyMoviesCollectionMobile.Core.Converters.NullableDateValueConverter();
            var list = new List<TMDbLib.Objects.General.Genre> { new() { Name = "Action" }, new() { Name = "Drama" }, new() { Name = "Comedy" } };

            // In en-US the genres are joined by commas with 'and' before the last, and dates are
            // month first, so 05/04 here is 4 May.
            Assert.Equal("Action, Drama and Comedy", genres.Convert(list, typeof(string), null, null));
            Assert.Equal("05/04/2035", date.Convert(new DateTime(2035, 5, 4), typeof(string), null, null));

            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("pt-PT");
            // After the culture switch the culture plugin is asked to check it, and the same
            // inputs then give the Portuguese conjunction and a day-first date.
            Mvx.Resolve<MyMoviesCollectionMobile.Core.Plugins.ICulturePlugin>().CheckCultureInfo();
            Assert.Equal("Action, Drama e Comedy", genres.Convert(list, typeof(string), null, null));
            Assert.Equal("04/05/2035", date.Convert(new DateTime(2035, 5, 4), typeof(string), null, null));
            Assert.Equal("Não informado", date.Convert(null, typeof(string), null, null));
            // Launch sets the culture back to en-US before the test ends.
            Launch();
        });

        [Fact]
        public Task Plugins_ShowToastsMessagesProgressAndDialogs_AndTheirButtonsWork() => OnUi(async () =>
        {
            Launch();
            var answers = new List<object>();
            Mvx.Resolve<MyMoviesCollectionMobile.Core.Plugins.IToastPlugin>().Show("Hello");
            // The final true argument makes the snackbar indefinite, as the duration assert shows.
            Mvx.Resolve<MyMoviesCollectionMobile.Core.Plugins.IMessagePlugin>().Show("Offline", "Retry", new MvvmCross.Core.ViewModels.MvxCommand(() => answers.Add("retried")), true);
            Assert.Equal("Hello", LastToast);
            var snackbar = Snackbar.Shown.Last();
            Assert.Equal(new object[] { "Offline", "Retry", Snackbar.LengthIndefinite }, new object[] { snackbar.Text, snackbar.ActionText, snackbar.Duration });
            snackbar.PerformAction();

            var progress = Mvx.Resolve<MyMoviesCollectionMobile.Core.Plugins.IProgressDialogPlugin>();
            progress.Show();
            var progressDialog = Dialog.Shown.Last();
            Assert.True(progressDialog.IsShowing);
            Assert.IsType<ProgressBar>(progressDialog.ContentView);
            progress.Hide();
            Assert.False(progressDialog.IsShowing);

            var dialogs = Mvx.Resolve<MyMoviesCollectionMobile.Core.Plugins.IAlertDialogPlugin>();
            // The message is given as HTML; the dialog shows its text without the tags.
            dialogs.ShowYesOrNo("Sure?", "<b>Really</b>", "Yes", "No", yes => answers.Add(yes));
            await Task.Yield();
            Assert.Equal("Really", ((AlertDialog)Dialog.Shown.Last()).Message);
            ((AlertDialog)Dialog.Shown.Last()).Press("No");
            // Pressing Cancel adds nothing, while Drop adds 2, which is why only one option number
            // appears in the answers.
            dialogs.ShowOptions("Keep?", null, "Keep", "Drop", "Cancel", option => answers.Add(option));
            await Task.Yield();
            ((AlertDialog)Dialog.Shown.Last()).Press("Cancel");
            dialogs.ShowOptions("Keep?", null, "Keep", "Drop", "Cancel", option => answers.Add(option));
            await Task.Yield();
            ((AlertDialog)Dialog.Shown.Last()).Press("Drop");
            var options = new List<CheckboxOption> { new CheckboxOption(1, "DVD", false), new CheckboxOption(2, "Blu-ray", true) };
            dialogs.ShowSingleChoiceListView("Storage", "OK", "Cancel", "fragment_people", "fragment_people_recycler", options, option => answers.Add(option.Name));
            await Task.Yield();
            var choice = (AlertDialog)Dialog.Shown.Last();
            Assert.Equal(new[] { "DVD", "Blu-ray" }, choice.Items);
            Assert.Equal(ChoiceMode.Single, choice.ListView.ChoiceMode);
            // Choosing item 0 and pressing OK reports the first option, DVD.
            choice.ChooseItem(0);
            choice.Press("OK");

            // Traced in order: the snackbar action, No on the yes/no dialog, Drop, and the chosen
            // item.
            Assert.Equal(new object[] { "retried", false, 2, "DVD" }, answers);
        });

        [Fact]
        public Task AndroidScreens_TabsMenuPeopleGridAndSignUpForm_Run() => OnUi(async () =>
        {
            await LaunchLoggedIn();
            Assert.Contains("MvxRecyclerView #id/fragment_movies_category_recycler", Activity.Top.Describe());
            var moviesFragment = (MoviesFragment)((FragmentActivity)Activity.Top).SupportFragmentManager.Fragments.Single();
            // The search menu item on the films fragment opens a search that is not limited to the
            // user's films.
            Assert.True(moviesFragment.OnOptionsItemSelected(moviesFragment.Menu.FindItem(MyMoviesCollectionMobile.Droid.Resource.Id.action_search)));
            Assert.False(Shown<SearchMoviesViewModel>().OnlyMyMovies);
            Shown<MenuViewModel>().ShowSelectedMenuViewModel(typeof(PeopleViewModel));
            var screen = Activity.Top.Describe();
            Assert.Contains("TabLayout #id/tabs [Most popular]", screen);

            var grid = Activity.Top.FindViewById<MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView>(MyMoviesCollectionMobile.Droid.Resource.Id.fragment_people_recycler);
            var people = Shown<PeopleViewModel>().PeopleCategoryViewModels.Single();
            // Waits for the first page of four, scrolls the grid, then waits for six items once
            // the next page is in.
            await Until(() => grid.GetAdapter().ItemCount == 4);
            grid.ScrollToPosition(0);
            await Until(() => grid.GetAdapter().ItemCount == 6);
            Assert.Equal(3, people.Page);

            LaunchLoggedOut();
            var form = Activity.Top.FindViewById<Android.Views.ViewGroup>(Android.Resource.Id.Content);
            var register = Shown<AuthenticationViewModel>().RegisterViewModel;
            // Typing into the edit texts fills the view model through binding.
            form.FindViewById<TextInputEditText>(MyMoviesCollectionMobile.Droid.Resource.Id.fragment_register_nameEditText).Text = "Duda";
            form.FindViewById<TextInputEditText>(MyMoviesCollectionMobile.Droid.Resource.Id.fragment_register_emailEditText).Text = "duda";
            // The form's only button runs sign-up; the e-mail has no @ or domain and the password
            // is empty, so the toast names both.
            form.Views.OfType<Button>().Single().PerformClick();
            Assert.Equal("Duda", register.Name);
            await Until(() => LastToast == "Enter a valid e-mail\nEnter your password");
        });

        [Fact]
        public Task ServiceCallsNoScreenMakes_AnswerFromTheService() => OnUi(async () =>
        {
            var user = await NewUser(new[] { 105 });
            Assert.Equal(user.Email, (await UserService.FindByToken(user.Token)).Email);
            Assert.Equal("Night Shift", (await UserService.FindUserMovie(user.Token, 105)).Title);
            // A film not in the collection gives null rather than an error.
            Assert.Null(await UserService.FindUserMovie(user.Token, 106));
        });
    }
}
