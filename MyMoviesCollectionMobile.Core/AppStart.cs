using MvvmCross.Core.ViewModels;
using MyMoviesCollectionMobile.Core.Services;
using MyMoviesCollectionMobile.Core.ViewModels;

namespace MyMoviesCollectionMobile.Core
{
    /// <summary>
    /// The first screen: authentication when logged out, the films when logged in.
    /// </summary>
    public class AppStart : MvxNavigatingObject, IMvxAppStart
    {
        private readonly IUserService _userService;

        public AppStart(IUserService userService)
        {
            _userService = userService;
        }

        public void Start(object hint = null)
        {
            if (_userService.IsAuthenticated())
                ShowViewModel<MoviesViewModel>();
            else
                ShowViewModel<AuthenticationViewModel>();
        }
    }
}
