/*
 * Gathers what every view model uses: static lists of the user's films and people that all screens
 * read and edit, the platform plugins, the stored login token, a loading flag tied to the progress
 * dialog, and helpers for the no-connection and error messages. The lists live as long as the
 * process, so a change made on one screen is seen on the others; the Loaded flags tell whether a
 * list has been filled yet.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MyMoviesCollectionMobile.Core.Entities;
using MyMoviesCollectionMobile.Core.Plugins;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Plugin.Share;
using Plugin.Share.Abstractions;

namespace MyMoviesCollectionMobile.Core.ViewModels
{
    /// <summary>
    /// Base of every view model: the platform plugins, the session's token, the connection check,
    /// the error messages and the user's collection, which all view models share.
    /// </summary>
    public abstract class BaseViewModel : MvxViewModel
    {
        #region shared collection

        /// <summary>
        /// Static, so every view model works on the same list; the people search, for one, does
        /// nothing until the matching Loaded flag is true.
        /// </summary>
        public static List<MyMovie> BaseMyMovies { get; set; } = new List<MyMovie>();

        public static bool BaseMyMoviesLoaded { get; set; }

        public static List<MyPerson> BaseMyPeople { get; set; } = new List<MyPerson>();

        public static bool BaseMyPeopleLoaded { get; set; }

        public static List<Type> FragmentsToClear { get; } = new List<Type>();

        #endregion

        #region plugins

        public ISettings Settings => CrossSettings.Current;

        public IShare Share => CrossShare.Current;

        /// <summary>
        /// These plugins are resolved from the container on every read, so they must be registered
        /// first, as Setup does in InitializeLastChance.
        /// </summary>
        public IToastPlugin ToastPlugin => Mvx.Resolve<IToastPlugin>();

        public IAlertDialogPlugin AlertDialogPlugin => Mvx.Resolve<IAlertDialogPlugin>();

        public ICulturePlugin CulturePlugin => Mvx.Resolve<ICulturePlugin>();

        public IMessagePlugin MessagePlugin => Mvx.Resolve<IMessagePlugin>();

        public IProgressDialogPlugin ProgressDialogPlugin => Mvx.Resolve<IProgressDialogPlugin>();

        #endregion

        #region data

        private bool _isLoading;
        private bool _isLoadingInnerContent;

        /// <summary>
        /// Read from the settings on each access; when nothing is stored it is
        /// SettingsKeys.TokenDefault.
        /// </summary>
        public string UserToken => Settings.GetValueOrDefault(SettingsKeys.TokenKey, SettingsKeys.TokenDefault);

        /// <summary>
        /// Shows the progress dialog while true.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged(() => IsLoading);

                // Setting the flag also shows or hides the dialog, so each true needs a later
                // false, including on errors, as RetryCommand and GenericErrorMessage do.
                if (value)
                    ProgressDialogPlugin.Show();
                else
                    ProgressDialogPlugin.Hide();
            }
        }

        /// <summary>
        /// Unlike IsLoading it shows no dialog; SearchPeopleViewModel also uses it to refuse a new
        /// search while one is running.
        /// </summary>
        public bool IsLoadingInnerContent
        {
            get { return _isLoadingInnerContent; }
            set
            {
                _isLoadingInnerContent = value;
                RaisePropertyChanged(() => IsLoadingInnerContent);
            }
        }

        #endregion

        #region methods

        public string LanguageText(string index)
        {
            return CulturePlugin.LanguageText(index);
        }

        /// <summary>
        /// Without a network connection, says so, with the command to retry when one is given.
        /// </summary>
        public bool CanExecuteConnectedCommand(ICommand command = null, bool indefinite = false)
        {
            // Checks only that some network interface is up, not that the service answers.
            if (NetworkInterface.GetIsNetworkAvailable())
                return true;

            // With a command the message carries a Retry action that runs the command again;
            // indefinite is passed on to the message plugin unchanged.
            if (command == null)
                MessagePlugin.Show(LanguageText("NoConnection"), indefinite);
            else
                MessagePlugin.Show(LanguageText("NoConnection"), LanguageText("Retry"), command, indefinite);

            return false;
        }

        public void RetryCommand(ICommand command)
        {
            // The loading flag is cleared first so that the progress dialog does not stay over the
            // error message.
            IsLoading = false;
            MessagePlugin.Show(LanguageText("GenericError"), LanguageText("Retry"), command);
        }

        public void GenericErrorMessage()
        {
            IsLoading = false;
            MessagePlugin.Show(LanguageText("GenericError"));
        }

        public void DoCloseCommand()
        {
            Close(this);
        }

        /// <summary>
        /// Lets a list item open its entity's details through the view model that lists it.
        /// </summary>
        public void ShowDetails<TViewModel>(object parameters) where TViewModel : IMvxViewModel
        {
            // When offline the screen is not opened and the no-connection message is shown
            // instead.
            if (CanExecuteConnectedCommand())
                ShowViewModel<TViewModel>(parameters);
        }

        #endregion
    }
}
