using System;
using System.Linq;
using System.Threading.Tasks;
using MyMoviesCollectionMobile.Core.Services;

namespace MyMoviesCollectionMobile.Core.ViewModels
{
    /// <summary>
    /// Receives the profile that the platform's Facebook login hands back. A user that the service
    /// knows is logged in; any other goes to the sign-up form with the profile filled.
    /// </summary>
    public class FacebookAuthenticationViewModel : BaseViewModel
    {
        private readonly IUserService _userService;

        public FacebookAuthenticationViewModel(IUserService userService)
        {
            _userService = userService;
        }

        public async Task LoginByFacebook(string name, string email, string facebookId)
        {
            if (CanExecuteConnectedCommand())
            {
                try
                {
                    IsLoading = true;

                    var user = await _userService.LoginByFacebook(name, email, facebookId);

                    IsLoading = false;

                    if (user.Errors != null && user.Errors.Any())
                    {
                        ShowViewModel<RegisterViewModel>(new { name, email, facebookId });
                        return;
                    }

                    _userService.UpdatePreferences(user);

                    ShowViewModel<MoviesViewModel>();
                }
                catch (Exception)
                {
                    GenericErrorMessage();
                    DoCloseCommand();
                }
            }
        }
    }
}
