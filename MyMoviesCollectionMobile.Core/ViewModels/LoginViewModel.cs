/*
 * Drives the sign-in form. Email and Password are bound properties, and LoginCommand first checks
 * that both are non-blank, then sends them to the user service. It then either shows the returned
 * errors in a toast or passes the user to the service and moves to MoviesViewModel. IsEmailValid
 * and IsPasswordValid are set on each attempt so the view can flag an empty field. A second
 * command leads to FacebookAuthenticationViewModel instead.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MyMoviesCollectionMobile.Core.Helpers;
using MyMoviesCollectionMobile.Core.Services;

namespace MyMoviesCollectionMobile.Core.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        private readonly IUserService _userService;

        public LoginViewModel(IUserService userService)
        {
            _userService = userService;
        }

        #region objects

        private string _email;
        private string _password;

        #endregion

        #region data

        public string Email
        {
            get { return _email; }
            set
            {
                _email = value;
                RaisePropertyChanged(() => Email);
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                RaisePropertyChanged(() => Password);
            }
        }

        #endregion
        
        #region validation

        private bool _isEmailValid;
        private bool _isPasswordValid;

        public bool IsEmailValid
        {
            get { return _isEmailValid; }
            set
            {
                _isEmailValid = value;
                RaisePropertyChanged(() => IsEmailValid);
            }
        }

        public bool IsPasswordValid
        {
            get { return _isPasswordValid; }
            set
            {
                _isPasswordValid = value;
                RaisePropertyChanged(() => IsPasswordValid);
            }
        }

        #endregion

        #region commands

        /// <summary>
        /// Created on first read and cached, so every binding gets the same command instance.
        /// </summary>
        private MvxAsyncCommand _loginCommand;
        public ICommand LoginCommand
        {
            get
            {
                return _loginCommand ?? (_loginCommand = new MvxAsyncCommand(DoLoginCommand));
            }
        }

        private async System.Threading.Tasks.Task DoLoginCommand()
        {
            // Returns at once while a request is in flight, so repeated taps do not send a second
            // login.
            if (IsLoading)
                return;

            if (CanExecuteConnectedCommand(LoginCommand)) 
            {
                try
                {
                    // Validity is recomputed on every attempt, so a field fixed since the last try
                    // loses its error flag.
                    IsEmailValid = !string.IsNullOrWhiteSpace(Email);
                    IsPasswordValid = !string.IsNullOrWhiteSpace(Password);

                    StringBuilder validationErrors = new StringBuilder();

                    if (!IsEmailValid)
                        validationErrors.AppendFormat("{0}\n", LanguageText("EmailEmptyValidation"));

                    if (!IsPasswordValid)
                        validationErrors.AppendFormat("{0}\n", LanguageText("PasswordEmptyValidation"));

                    if ((!IsEmailValid || !IsPasswordValid) && validationErrors.Length > 0)
                    {
                        // Each message is followed by a newline, and cutting the last character
                        // removes only the final one. For example, with both fields empty the two
                        // messages appear separated by a single newline, with none at the end.
                        ToastPlugin.Show(validationErrors.ToString().Substring(0, validationErrors.ToString().Length - 1));
                        return;
                    }

                    IsLoading = true;

                    var user = await _userService.LoginByForm(Email, Password);

                    // A returned user with a non-empty Errors collection is a rejected login:
                    // loading is cleared and the formatted errors are shown instead of navigating.
                    if (user.Errors != null && user.Errors.Any())
                    {
                        var message = StringHelper.FormatErrors(user.Errors);

                        IsLoading = false;
                        ToastPlugin.Show(message);
                        return;
                    }
                    
                    // The user is passed to UpdatePreferences before MoviesViewModel is shown.
                    _userService.UpdatePreferences(user);

                    ShowViewModel<MoviesViewModel>();
                }
                catch (Exception ex)
                {
                    // Any failure in validation, the request or navigation is routed to
                    // RetryCommand with this same command.
                    RetryCommand(LoginCommand);
                }
            }
        }

        private MvxCommand _goToFacebookAuthenticationCommand;
        public ICommand GoToFacebookAuthenticationCommand
        {
            get
            {
                return _goToFacebookAuthenticationCommand ?? (_goToFacebookAuthenticationCommand = new MvxCommand(DoGoToFacebookAuthenticationCommand));
            }
        }

        private void DoGoToFacebookAuthenticationCommand()
        {
            if (CanExecuteConnectedCommand(GoToFacebookAuthenticationCommand))
                ShowViewModel<FacebookAuthenticationViewModel>();
        }

        #endregion
    }
}
