/*
 * Drives the sign-up screen. Init can pre-fill name, email and Facebook id that arrive from a
 * Facebook login, and the bound properties collect the rest of the input. RegisterCommand
 * validates the input, shows any problems in one toast, then calls the user service to register.
 * On success the returned user is saved through UpdatePreferences and the app moves to the movie
 * list, while service-reported errors are shown as a toast and keep the user here.
 * GoToFacebookAuthenticationCommand opens the Facebook route when the connected-command check
 * passes.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MyMoviesCollectionMobile.Core.Helpers;
using MyMoviesCollectionMobile.Core.Services;

namespace MyMoviesCollectionMobile.Core.ViewModels
{
    public class RegisterViewModel : BaseViewModel
    {
        /// <summary>
        /// Set by the constructor and used both for the Register call and for storing the resulting
        /// user.
        /// </summary>
        private readonly IUserService _userService;
        private string _name;
        private string _email;
        private string _password;
        /// <summary>
        /// Stays null for a plain email sign-up because Init assigns it only when all three
        /// Facebook values arrive, and it is passed to Register unchanged.
        /// </summary>
        private string _facebookId;
        private bool _isNameValid;
        private bool _isEmailValid;
        private bool _isPasswordValid;
        private bool _isFromFacebook;

        public RegisterViewModel(IUserService userService)
        {
            _userService = userService;
        }

        /// <summary>
        /// Pre-fills only when name, email and facebookId are all non-blank. If any one is blank
        /// (the defaults are empty strings), nothing is set and IsFromFacebook stays false.
        /// </summary>
        public void Init(string name = "", string email = "", string facebookId = "")
        {
            if (!string.IsNullOrWhiteSpace(name) && !string.IsNullOrWhiteSpace(email) && !string.IsNullOrWhiteSpace(facebookId))
            {
                Name = name;
                Email = email;
                FacebookId = facebookId;
                IsFromFacebook = true;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                _email = value;
                RaisePropertyChanged(() => Email);
            }
        }

        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
                RaisePropertyChanged(() => Password);
            }
        } 

        public string FacebookId
        {
            get
            {
                return _facebookId;
            }
            set
            {
                _facebookId = value;
                RaisePropertyChanged(() => FacebookId);
            }
        }

        /// <summary>
        /// The three validity flags are recomputed on every register attempt, before any message is
        /// built.
        /// </summary>
        public bool IsNameValid
        {
            get
            {
                return _isNameValid;
            }
            set
            {
                _isNameValid = value;
                RaisePropertyChanged(() => IsNameValid);
            }
        }

        public bool IsEmailValid
        {
            get
            {
                return _isEmailValid;
            }
            set
            {
                _isEmailValid = value;
                RaisePropertyChanged(() => IsEmailValid);
            }
        }

        public bool IsPasswordValid
        {
            get
            {
                return _isPasswordValid;
            }
            set
            {
                _isPasswordValid = value;
                RaisePropertyChanged(() => IsPasswordValid);
            }
        }

        public bool IsFromFacebook
        {
            get
            {
                return _isFromFacebook;
            }
            set
            {
                _isFromFacebook = value;
                RaisePropertyChanged(() => IsFromFacebook);
            }
        }

        /// <summary>
        /// Created once on first access and cached, so CanExecuteConnectedCommand and RetryCommand
        /// always receive the same command instance.
        /// </summary>
        private MvxAsyncCommand _registerCommand;
        public ICommand RegisterCommand
        {
            get
            {
                return _registerCommand ?? (_registerCommand = new MvxAsyncCommand(DoRegisterCommand));
            }
        }

        private async Task DoRegisterCommand()
        {
            // Ignores repeat taps while IsLoading is set, which happens just before the service
            // call.
            if (IsLoading)
            {
                return;
            }

            if (CanExecuteConnectedCommand(RegisterCommand))
            {
                try
                {
                    IsNameValid = !string.IsNullOrWhiteSpace(Name);
                    IsEmailValid = !string.IsNullOrWhiteSpace(Email) && Email.IsEmail();
                    // A password needs at least five characters after passing the blank check. For
                    // example, "abcd" has length 4 and fails, so the min-characters message is
                    // added below.
                    IsPasswordValid = !string.IsNullOrWhiteSpace(Password) && Password.Length >= 5;

                    // Each failing field adds exactly one message ending in a newline, so the
                    // builder is non-empty whenever any flag is false.
                    var stringBuilder = new StringBuilder();

                    if (!IsNameValid)
                    {
                        stringBuilder.AppendFormat("{0}\n", LanguageText("NameEmptyValidation"));
                    }
                    if (!IsEmailValid)
                    {
                        if (string.IsNullOrWhiteSpace(Email))
                        {
                            stringBuilder.AppendFormat("{0}\n", LanguageText("EmailEmptyValidation"));
                        }
                        if (!string.IsNullOrWhiteSpace(Email) && !Email.IsEmail())
                        {
                            stringBuilder.AppendFormat("{0}\n", LanguageText("EmailInvalidValidation"));
                        }
                    }
                    if (!IsPasswordValid)
                    {
                        if (string.IsNullOrWhiteSpace(Password))
                        {
                            stringBuilder.AppendFormat("{0}\n", LanguageText("PasswordEmptyValidation"));
                        }
                        if (!string.IsNullOrWhiteSpace(Password) && Password.Length < 5)
                        {
                            stringBuilder.AppendFormat("{0}\n", LanguageText("PasswordMinCharactersValidation"));
                        }
                    }
                    if ((!IsNameValid || !IsEmailValid || !IsPasswordValid) && stringBuilder.Length > 0)
                    {
                        // Drops only the final newline, so two failures show as the first message,
                        // a newline, then the second message. The Length > 0 guard keeps Length -
                        // 1 from going negative.
                        ToastPlugin.Show(stringBuilder.ToString().Substring(0, stringBuilder.ToString().Length - 1));
                        return;
                    }

                    // Set only after validation passes, so failed validation never blocks a later
                    // attempt.
                    IsLoading = true;

                    var user = await _userService.Register(Name, Email, Password, FacebookId);

                    // Failures listed in user.Errors are formatted into one toast, and IsLoading
                    // is cleared first so another attempt can go through.
                    if (user.Errors != null && user.Errors.Any())
                    {
                        var errors = StringHelper.FormatErrors(user.Errors);
                        IsLoading = false;
                        ToastPlugin.Show(errors);
                        return;
                    }

                    // Stores the returned user before navigating to the movie list.
                    _userService.UpdatePreferences(user);

                    ShowViewModel<MoviesViewModel>();
                }
                catch (Exception e)
                {
                    // An exception from validation, the service call or navigation hands the
                    // command to RetryCommand.
                    RetryCommand(RegisterCommand);
                }
            }
        }

        private MvxCommand _goToFacebookAuthenticationCommand;
        public ICommand GoToFacebookAuthenticationCommand
        {
            get
            {
                return _goToFacebookAuthenticationCommand ??
                       (_goToFacebookAuthenticationCommand = new MvxCommand(DoGoToFacebookAuthenticationCommand));
            }
        }

        private void DoGoToFacebookAuthenticationCommand()
        {
            // Navigation to the Facebook screen happens only when the connected-command check
            // passes for this command.
            if (CanExecuteConnectedCommand(GoToFacebookAuthenticationCommand))
            {
                ShowViewModel<FacebookAuthenticationViewModel>();
            }
        }
    }
}
