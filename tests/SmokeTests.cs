using System.Linq;
using System.Threading.Tasks;
using Android.App;
using MyMoviesCollectionMobile.Core.ViewModels;
using Xunit;
using Xunit.Abstractions;

namespace MyMoviesCollectionMobile.Tests
{
    public class SmokeTests
    {
        private readonly ITestOutputHelper _out;
        public SmokeTests(ITestOutputHelper o) { _out = o; }

        [Fact]
        public async Task Smoke()
        {
            await Device.LaunchLoggedIn(new[] { 101, 103 }, new[] { 201 });
            var movies = Device.Shown<MoviesViewModel>();
            await Device.Until(() => movies.MoviesCategoryViewModels.All(c => !c.IsLoadingMovies));
            _out.WriteLine(Activity.Top.Describe());
            foreach (var c in movies.MoviesCategoryViewModels) _out.WriteLine(c.Title + ": " + string.Join(", ", c.Movies.Select(m => m.Entity.Title + (m.Entity.WasAdded ? "*" : ""))));
        }
    }
}
