/*
 * Holds the person category view models (one here, titled with the "MorePopular" language text)
 * and keeps them in step with messenger events. A MyPeopleLoadedMessage re-initializes each
 * category so its list is rebuilt against the loaded BaseMyPeople. A MyPeopleChangedMessage copies
 * the new added flag onto the matching entry in every category except the one that sent it. It
 * also opens people search.
 */
using MvvmCross.Core.ViewModels;
using MyMoviesCollectionMobile.Core.Services;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Plugins.Messenger;
using MyMoviesCollectionMobile.Core.Messages;
using System;

namespace MyMoviesCollectionMobile.Core.ViewModels
{
    public class PeopleViewModel : BaseViewModel
    {
        private readonly IPersonService _personService;
        private readonly IUserService _userService;
        private readonly IMvxMessenger _messenger;

        /// <summary>
        /// The tokens are kept in fields because the MvvmCross messenger subscribes with weak
        /// references by default, and a subscription lasts only while its token is referenced.
        /// </summary>
        private readonly MvxSubscriptionToken _myPeopleLoadedSubscriptionToken;
        private readonly MvxSubscriptionToken _myPeopleChangedSubscriptionToken;

        private List<PeopleCategoryViewModel> _peopleCategoryViewModels;

        public PeopleViewModel(IPersonService personService, IUserService userService, IMvxMessenger messenger)
        {
            _personService = personService;
            _userService = userService;
            _messenger = messenger;

            // The subscriptions are made before Initialize creates the categories.
            _myPeopleLoadedSubscriptionToken = messenger.Subscribe<MyPeopleLoadedMessage>(OnMyPeopleLoaded);
            _myPeopleChangedSubscriptionToken = messenger.Subscribe<MyPeopleChangedMessage>(OnMyPeopleChanged);

            Initialize();
        }

        public List<PeopleCategoryViewModel> PeopleCategoryViewModels
        {
            get { return _peopleCategoryViewModels; }
            set { _peopleCategoryViewModels = value; RaisePropertyChanged(() => PeopleCategoryViewModels); }
        }

        private MvxCommand _goToSearchCommand;

        public ICommand GoToSearchCommand
        {
            get { return _goToSearchCommand ?? (_goToSearchCommand = new MvxCommand(DoGoToSearchCommand)); }
        }

        private void DoGoToSearchCommand()
        {
            if (CanExecuteConnectedCommand(GoToSearchCommand))
            {
                // onlyMyPeople = false is passed as a navigation parameter, so the search is not
                // limited to the user's own people.
                ShowViewModel<SearchPeopleViewModel>(new {onlyMyPeople = false});
            }
        }

        private void Initialize()
        {
            var peopleCategoryViewModels = new List<PeopleCategoryViewModel>();
            // The category gets the same services and messenger; it loads its first page
            // immediately only if BaseMyPeople is already loaded.
            peopleCategoryViewModels.Add(new PeopleCategoryViewModel(_personService, _userService, _messenger, LanguageText("MorePopular")));

            PeopleCategoryViewModels = peopleCategoryViewModels;
        }

        private void OnMyPeopleLoaded(MyPeopleLoadedMessage myPeopleLoadedMessage)
        {
            // Each category's Initialize is started without being awaited, so their reloads run
            // one after another without waiting.
            if (PeopleCategoryViewModels != null && BaseMyPeople != null && BaseMyPeopleLoaded)
            {
                foreach (var peopleCategoryViewModel in PeopleCategoryViewModels)
                {
                    peopleCategoryViewModel.Initialize();
                }
            }
        }

        private void OnMyPeopleChanged(MyPeopleChangedMessage myPeopleChangedMessage)
        {
            // Messages flagged UpdateOnlyMy are ignored here. The Sender check skips the category
            // that toggled the person, because it has already updated its own wrapper.
            if (!myPeopleChangedMessage.UpdateOnlyMy && PeopleCategoryViewModels != null && BaseMyPeople != null && BaseMyPeopleLoaded)
            {
                foreach (var peopleCategoryViewModel in PeopleCategoryViewModels)
                {
                    if (myPeopleChangedMessage.Sender != peopleCategoryViewModel)
                    {
                        var myPersonForGrid = peopleCategoryViewModel.People.FirstOrDefault(x => x.Entity.TmdbId == myPeopleChangedMessage.TmdbId);

                        // Only the first wrapper with that TmdbId is updated, and its flag is
                        // written only when it differs from the message.
                        if (myPersonForGrid != null && myPersonForGrid.Entity.WasAdded != myPeopleChangedMessage.WasAdded)
                        {
                            myPersonForGrid.Entity.WasAdded = myPeopleChangedMessage.WasAdded;
                        }
                    }
                }
            }
        }
    }
}
