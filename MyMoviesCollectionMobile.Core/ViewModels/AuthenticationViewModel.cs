using MyMoviesCollectionMobile.Core.Services;

namespace MyMoviesCollectionMobile.Core.ViewModels
{
    /// <summary>
    /// The first screen when logged out: the login and the sign-up forms.
    /// </summary>
    public class AuthenticationViewModel : BaseViewModel
    {
        public AuthenticationViewModel(IUserService userService)
        {
            LoginViewModel = new LoginViewModel(userService);
            RegisterViewModel = new RegisterViewModel(userService);
        }

        public LoginViewModel LoginViewModel { get; private set; }

        public RegisterViewModel RegisterViewModel { get; private set; }
    }
}
