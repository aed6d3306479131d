/*
 * Drives the "my people" screen: a total-count subtitle and two MyPeopleCategoryViewModel
 * instances, RecentlyAdded and Alphabetical, which share this view model's user service and
 * messenger. Messages from the messenger keep them current. A loaded message re-initializes every
 * category, and a changed message re-initializes all categories except the one that published it,
 * since that one has already updated itself. Both handlers touch the categories only when the
 * shared BaseMyPeople list exists and is flagged loaded, and they refresh the subtitle either way.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using MyMoviesCollectionMobile.Core.Entities.Enumerations;
using MyMoviesCollectionMobile.Core.Messages;
using MyMoviesCollectionMobile.Core.Services;

namespace MyMoviesCollectionMobile.Core.ViewModels
{
    public class MyPeopleViewModel : BaseViewModel
    {
        #region Services

        private readonly IUserService _userService;
        private readonly IMvxMessenger _messenger;

        #endregion

        /// <summary>
        /// Holding these MvvmCross tokens keeps the loaded and changed subscriptions alive for this
        /// view model's lifetime.
        /// </summary>
        private readonly MvxSubscriptionToken _myPeopleLoadedSubscriptionToken;
        private readonly MvxSubscriptionToken _myPeopleChangedSubscriptionToken;

        #region Properties

        private string _subtitle;

        public string Subtitle
        {
            get => _subtitle;
            set
            {
                _subtitle = value;

                RaisePropertyChanged(() => Subtitle);
            }
        }

        private List<MyPeopleCategoryViewModel> _myPeopleCategoryViewModels;
        public List<MyPeopleCategoryViewModel> MyPeopleCategoryViewModels
        {
            get => _myPeopleCategoryViewModels;
            set
            {
                _myPeopleCategoryViewModels = value;

                RaisePropertyChanged(() => MyPeopleCategoryViewModels);
            }
        }

        #endregion

        #region Commands

        private MvxCommand _goToSearchCommand;
        /// <summary>
        /// Created on first access and then cached, so every binding gets the same instance.
        /// </summary>
        public ICommand GoToSearchCommand => _goToSearchCommand ?? (_goToSearchCommand = new MvxCommand(DoGoToSearchCommand));

        private void DoGoToSearchCommand()
        {
            if (CanExecuteConnectedCommand(GoToSearchCommand, false))
            {
                // Opens people search modally, limited to the user's own people through the
                // onlyMyPeople parameter.
                ShowViewModel<SearchPeopleViewModel>(new { presentAsModal = true, onlyMyPeople = true });
            }
        }

        #endregion

        #region Constructor

        public MyPeopleViewModel(
            IUserService userService,
            IMvxMessenger messenger)
        {
            _userService = userService;
            _messenger = messenger;

            _myPeopleLoadedSubscriptionToken = messenger.Subscribe<MyPeopleLoadedMessage>(OnMyPeopleLoaded);
            _myPeopleChangedSubscriptionToken = messenger.Subscribe<MyPeopleChangedMessage>(OnMyPeopleChanged);

            // Runs after the services are assigned, because each category is constructed with
            // them.
            Initialize();
        }

        #endregion

        private void UpdateSubtitle()
        {
            // Shows the shared list's count, or 0 while the list is null or not flagged loaded.
            Subtitle = $"{LanguageText("Total")}: {(BaseMyPeople != null && BaseMyPeopleLoaded ? BaseMyPeople.Count : 0)}";
        }

        private void Initialize()
        {
            UpdateSubtitle();

            // This order is the order of MyPeopleCategoryViewModels; each category loads itself
            // during construction if the shared list is already loaded.
            MyPeopleCategoryViewModels = new List<MyPeopleCategoryViewModel>
            {
                new MyPeopleCategoryViewModel(_userService, _messenger, LanguageText("RecentlyAdded"), MyPeopleOrdenation.RecentlyAdded),
                new MyPeopleCategoryViewModel(_userService, _messenger, LanguageText("AlphabeticalOrder"), MyPeopleOrdenation.Alphabetical)
            };
        }

        private void OnMyPeopleLoaded(MyPeopleLoadedMessage myPeopleLoadedMessage)
        {
            // Skips rebuilding while the shared list is missing or not yet loaded, so no category
            // sorts an incomplete list.
            if (MyPeopleCategoryViewModels != null && BaseMyPeople != null && BaseMyPeopleLoaded)
            {
                foreach (var myPeopleCategoryViewModel in MyPeopleCategoryViewModels)
                {
                    myPeopleCategoryViewModel.Initialize();
                }
            }

            UpdateSubtitle();
        }

        private void OnMyPeopleChanged(MyPeopleChangedMessage myPeopleChangedMessage)
        {
            if (MyPeopleCategoryViewModels != null && BaseMyPeople != null && BaseMyPeopleLoaded)
            {
                // A message whose Sender is not one of these categories, such as one from
                // elsewhere, refreshes all of them.
                foreach (var myPeopleCategoryViewModel in MyPeopleCategoryViewModels)
                {
                    // Don't refresh the one that ordered the alteration
                    if (myPeopleChangedMessage.Sender != myPeopleCategoryViewModel)
                    {
                        myPeopleCategoryViewModel.Initialize();
                    }
                }
            }

            // Runs whether or not the categories were rebuilt, so the total always reflects the
            // current shared list.
            UpdateSubtitle();
        }
    }
}
