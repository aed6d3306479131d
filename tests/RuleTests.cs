/*
 * These tests run each body on the UI thread through OnUi and start the app in a chosen state:
 * logged out, logged in, given a list of film ids, or holding a stored token. They then drive the
 * shown view models through their commands and properties and check the toasts, texts, lists and
 * service answers that result. Loading and service calls finish asynchronously, so tests wait with
 * Until on a condition rather than for a fixed time. Two tests read the static lists on
 * BaseViewModel, which every screen shares. Values stored through CrossSettings steer startup, as
 * the token and the rate-dialog flag show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Android.App;
using Android.Support.Design.Widget;
using Android.Support.V7.App;
using MyMoviesCollectionMobile.Core.Converters;
using MyMoviesCollectionMobile.Core.Entities;
using MyMoviesCollectionMobile.Core.ViewModels;
using Plugin.Settings;
using TMDbLib.Objects.General;
using Xunit;
using static MyMoviesCollectionMobile.Tests.Device;

namespace MyMoviesCollectionMobile.Tests
{
    /// <summary>
    /// The rules, branches and error answers that the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public Task SignUp_RejectsAnInvalidEmailAndAShortPassword() => OnUi(async () =>
        {
            LaunchLoggedOut();
            var register = Shown<AuthenticationViewModel>().RegisterViewModel;
            register.Name = "Bia";
            register.Email = "bia@";
            register.Password = "1234";

            // Both failures go into one toast, joined by a newline in field order, and the valid
            // name adds nothing to it.
            await Run(register.RegisterCommand);

            Assert.Equal("Enter a valid e-mail\nThe password needs at least 5 characters", LastToast);
            // The name "Bia" passes, "bia@" is not a full address, and "1234" has 4 characters,
            // one short of the 5 needed.
            Assert.Equal(new[] { true, false, false }, new[] { register.IsNameValid, register.IsEmailValid, register.IsPasswordValid });
        });

        [Fact]
        public Task Converters_GiveEachValueItsText() => OnUi(async () =>
        {
            Launch();
            var genres = new GenresToCommaSeparatedWordsValueConverter();
            Assert.Equal("Action", genres.Convert(new List<Genre> { new Genre { Name = "Action" } }, null, null, null));
            // Two genres are joined with "and" rather than a comma.
            Assert.Equal("Action and Drama", genres.Convert(new List<Genre> { new Genre { Name = "Action" }, new Genre { Name = "Drama" } }, null, null, null));
            Assert.Equal("Not informed", genres.Convert(null, null, null, null));
            Assert.Equal("2035", new NullableDateYearValueConverter().Convert(new DateTime(2035, 5, 4), null, null, null));
            Assert.Equal("Not informed", new NullableDateYearValueConverter().Convert(null, null, null, null));
            // Zero is treated as no value, just like null.
            Assert.Equal("Not informed", new NullableIntValueConverter().Convert(0, null, null, null));
            Assert.Equal("142", new NullableIntValueConverter().Convert(142, null, null, null));
            // 8.4 halved gives 4.2, and the float is compared to 3 decimal places.
            Assert.Equal(4.2f, (float)new StarRatingValueConverter().Convert(8.4, null, null, null), 3);
            var state = new StateValueConverter();
            // The parameter "Not watched|Watched" splits in two: false picks the first part and
            // true the second. With no parameter the result is the empty string.
            Assert.Equal(new object[] { "Watched", "Not watched", "" }, new[] { state.Convert(true, null, "Not watched|Watched", null), state.Convert(false, null, "Not watched|Watched", null), state.Convert(true, null, null, null) });
            // The parameter 500 becomes the w500 size segment placed before the image path.
            Assert.Equal("https://image.tmdb.org/t/p/w500/p106.jpg", new TMDBImageUrlValueConverter().Convert("/p106.jpg", null, 500, null));
            Assert.Null(new TMDBImageUrlValueConverter().Convert(null, null, 500, null));
            // The lambda has nothing else to await, so the completed task keeps it async for OnUi.
            await Task.CompletedTask;
        });

        [Fact]
        public Task Toggles_FromDetailsAndSearch_ReachEveryOpenFilmList() => OnUi(async () =>
        {
            await LaunchLoggedIn();
            var popular = Shown<MoviesViewModel>().MoviesCategoryViewModels[0];
            // Movies[0] is only read once the popular category has finished loading.
            await Until(() => !popular.IsLoadingMovies);
            Shown<MoviesViewModel>().GoToSearchCommand.Execute(null);
            var search = Shown<SearchMoviesViewModel>();
            await Run(search.SearchCommand, "orbit");

            popular.Movies[0].GoToDetailsCommand.Execute(null);
            var details = Shown<MovieDetailsViewModel>();
            // Details load asynchronously, and the wait confirms film 106. The search for "orbit"
            // returns this same film, so one toggle must mark it in both lists.
            await Until(() => details.Movie.Id == 106);
            await Run(details.ToggleMovieCommand);
            Assert.True(popular.Movies[0].Entity.WasAdded);
            Assert.True(search.Movies.Single().Entity.WasAdded);

            // The rating shows in the popular list without any command being run.
            details.MyMovie.Rating = 3m;
            Assert.Equal(3m, popular.Movies[0].Entity.Rating);
            search.Movies.Single().ToggleCommand.Execute(null);
            // Removal is asynchronous, so the test waits for the flag to clear before checking
            // that the shared list is empty.
            await Until(() => !popular.Movies[0].Entity.WasAdded);
            Assert.Empty(BaseViewModel.BaseMyMovies);
        });

        [Fact]
        public Task Ratings_ComeBackFromTheServiceAsTheyWereGiven() => OnUi(async () =>
        {
            var user = await LaunchLoggedIn(new[] { 107 });
            Shown<MenuViewModel>().ShowSelectedMenuViewModel(typeof(MyMoviesViewModel));
            Shown<MyMoviesViewModel>().MyMoviesCategoryViewModels[0].Movies.Single().GoToDetailsCommand.Execute(null);
            var details = Shown<MovieDetailsViewModel>();
            // WasAdded turns true only after the details learn that 107 is in the user's films.
            await Until(() => details.WasAdded);

            details.MyMovie.Rating = 3m;
            // The rating change reaches the service without a command, so the test polls the
            // stored film until it reads 3.
            await Until(async () => (await UserService.FindUserMovie(user.Token, 107)).Rating == 3m);
            await UserService.ToggleUserMovie(user.Token, 104, "Laughing Matters", "Coisa de Riso", null, null, 7.26);

            var movies = await UserService.ListUserMovies(user.Token);
            // Film 107 comes first with its rating of 3, and 104, added without a rating, reads 0.
            Assert.Equal(new[] { 3m, 0m }, movies.Select(x => x.Rating));
            // The vote of 7.26 sent for 104 comes back as 7.3, rounded to one decimal.
            Assert.Equal(7.3, movies[1].VoteAverage);
        });

        [Fact]
        public Task Service_AnswersErrorsForUnknownUsersAndTokens_AndTogglesWithGrowingIds() => OnUi(async () =>
        {
            var user = await NewUser();
            Assert.Equal("Unknown token.", (await UserService.FindByToken("nobody")).Errors.Single());
            Assert.Equal("Unknown Facebook user.", (await UserService.LoginByFacebook("Xu", "xu@example.com", "unknown")).Errors.Single());
            // An unknown token given to ListUserMovies throws rather than returning an error list.
            await Assert.ThrowsAsync<HttpRequestException>(() => UserService.ListUserMovies("nobody"));

            var movieId = await UserService.ToggleUserMovie(user.Token, 101, "The Last Harbour", "O Último Porto", null, null, 7.9);
            var personId = await UserService.ToggleUserMoviesPerson(user.Token, 201, "Marta Lima", null);
            // Ids handed out later are larger: user, then film, then person.
            Assert.True(personId > movieId && movieId > user.Id);
            // Toggling film 101 a second time removes it and returns 0 instead of an id.
            Assert.Equal(0, await UserService.ToggleUserMovie(user.Token, 101, "The Last Harbour", "O Último Porto", null, null, 7.9));
            // Editing the notes of a film no longer held returns false.
            Assert.False(await UserService.EditUserMovieObservations(user.Token, 101, "Gone"));
        });

        [Fact]
        public Task Home_WhenTheServiceRefusesTheSession_OffersToRetry() => OnUi(async () =>
        {
            var user = await NewUser(new[] { 101 });
            // The bad token is stored before Launch, so startup uses it and the service refuses
            // the session.
            CrossSettings.Current.AddOrUpdateValue(SettingsKeys.TokenKey, "expired");
            Launch();
            await Until(() => Snackbar.Shown.Any());

            var snackbar = Snackbar.Shown.Single();
            Assert.Equal(new[] { "Something went wrong", "Retry" }, new[] { snackbar.Text, snackbar.ActionText });
            // The working token is stored before the retry, so the reload started by the action
            // succeeds.
            CrossSettings.Current.AddOrUpdateValue(SettingsKeys.TokenKey, user.Token);
            snackbar.PerformAction();
            // BaseMyPeopleLoaded is the last load to finish, so the film list can be read after
            // it.
            await Until(() => BaseViewModel.BaseMyPeopleLoaded);
            Assert.Equal("The Last Harbour", BaseViewModel.BaseMyMovies.Single().Title);
        });

        [Fact]
        public Task RateDialog_WaitsForMoreThanFiveFilms() => OnUi(async () =>
        {
            // Removing the flag lets the default value apply.
            CrossSettings.Current.Remove(SettingsKeys.NeedShowRateDialogKey);
            // Five films is not more than five, so the dialog must not appear.
            await LaunchLoggedIn(new[] { 101, 102, 103, 104, 105 });
            var categories = Shown<MoviesViewModel>().MoviesCategoryViewModels;
            await Until(() => categories.All(c => !c.IsLoadingMovies));

            Assert.Empty(Dialog.Shown.OfType<AlertDialog>());
            // The flag still reads true, so the dialog stays pending.
            Assert.True(CrossSettings.Current.GetValueOrDefault(SettingsKeys.NeedShowRateDialogKey, SettingsKeys.NeedShowRateDialogDefault));
        });
    }
}
