/*
 * Searches people either in the user's shared collection, BaseMyPeople, or on TMDb, shows the
 * results as EntityWrap items and lets each be added to or removed from the collection. A toggle
 * flips the item at once, calls the user service, edits BaseMyPeople and publishes a
 * MyPeopleChangedMessage. The subscription made in the constructor receives such messages from
 * other screens and updates the matching item here. Init picks which of the two search modes is
 * used.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using MyMoviesCollectionMobile.Core.Entities;
using MyMoviesCollectionMobile.Core.Messages;
using MyMoviesCollectionMobile.Core.Services;

namespace MyMoviesCollectionMobile.Core.ViewModels
{
    public class SearchPeopleViewModel : BaseViewModel
    {
        private readonly IPersonService _personService;
        private readonly IUserService _userService;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Kept in a field because MvvmCross subscriptions last only while their token is
        /// referenced.
        /// </summary>
        private readonly MvxSubscriptionToken _myPeopleChangedSubscriptionToken;
        private string _subtitle;
        private bool _onlyMyPeople;
        private ObservableCollection<EntityWrap<MyPerson>> _people;

        public SearchPeopleViewModel(IPersonService personService, IUserService userService, IMvxMessenger messenger)
        {
            _personService = personService;
            _userService = userService;
            _messenger = messenger;
            _myPeopleChangedSubscriptionToken =
                messenger.Subscribe<MyPeopleChangedMessage>(OnMyPeopleChanged);
            Initialize();
        }

        /// <summary>
        /// MvvmCross calls this with the navigation parameter; true limits searches to the user's
        /// collection.
        /// </summary>
        public void Init(bool onlyMyPeople)
        {
            OnlyMyPeople = onlyMyPeople;
        }

        public string Subtitle
        {
            get
            {
                return _subtitle;
            }
            set
            {
                _subtitle = value;
                RaisePropertyChanged(() => Subtitle);
            }
        }

        public bool OnlyMyPeople
        {
            get
            {
                return _onlyMyPeople;
            }
            set
            {
                _onlyMyPeople = value;
                RaisePropertyChanged(() => OnlyMyPeople);
            }
        }

        public ObservableCollection<EntityWrap<MyPerson>> People
        {
            get
            {
                return _people;
            }
            set
            {
                _people = value;
                RaisePropertyChanged(() => People);
            }
        }

        private MvxAsyncCommand<string> _searchCommand;

        public ICommand SearchCommand
        {
            get
            {
                return _searchCommand ?? (_searchCommand = new MvxAsyncCommand<string>(DoSearchCommand));
            }
        }

        private async Task DoSearchCommand(string query)
        {
            // A search runs only when online, when no other search is running and once the shared
            // collection is loaded, since TMDb results are matched against it.
            if (CanExecuteConnectedCommand() && !IsLoadingInnerContent && BaseMyPeople != null && BaseMyPeopleLoaded)
            {
                try
                {
                    IsLoadingInnerContent = true;
                    // The old results are cleared before any branch, so an empty query or a search
                    // with no hits leaves an empty list.
                    People = new ObservableCollection<EntityWrap<MyPerson>>();
                    if (string.IsNullOrWhiteSpace(query))
                    {
                        ToastPlugin.Show(LanguageText("NoResultsFound"));
                    }
                    else if (OnlyMyPeople)
                    {
                        // Case-insensitive substring match on the name: the query "AN" matches a
                        // person named "Joanna".
                        var searchResults = BaseMyPeople.Where(x => x.Name.ToLower().Contains(query.ToLower()));
                        if (searchResults.Any())
                        {
                            People =
                                new ObservableCollection<EntityWrap<MyPerson>>(searchResults.Select(
                                    x => new EntityWrap<MyPerson>(x, this, DoTogglePersonCommand)).ToList());
                        }
                        else
                        {
                            ToastPlugin.Show(LanguageText("NoResultsFound"));
                        }
                    }
                    else
                    {
                        // Only the first page of TMDb results is fetched, in the current culture
                        // such as en-US or pt-BR.
                        var searchResults = await _personService.Search(query, 1, CulturePlugin.CurrentCultureInfo().Name);

                        if (searchResults.Results.Count > 0)
                        {
                            foreach (var searchPerson in searchResults.Results)
                            {
                                // A result already in the collection reuses that object, so it
                                // shows as added and a toggle changes the shared instance; any
                                // other result becomes a new MyPerson built from the TMDb data.
                                var myPerson = BaseMyPeople.FirstOrDefault(x => x.TmdbId == searchPerson.Id) ??
                                               new MyPerson(searchPerson);
                                People.Add(new EntityWrap<MyPerson>(myPerson, this, DoTogglePersonCommand));
                            }
                        }
                        else
                        {
                            ToastPlugin.Show(LanguageText("NoResultsFound"));
                        }
                    }
                    // Runs after each branch, so the subtitle counts the list as it now stands.
                    UpdateSubtitle();
                    IsLoadingInnerContent = false;
                }
                catch (Exception)
                {
                    // Cleared on failure too, or every later search would be refused by the check
                    // above.
                    IsLoadingInnerContent = false;
                    GenericErrorMessage();
                }
            }
        }

        private async void DoTogglePersonCommand(MyPerson person)
        {
            if (CanExecuteConnectedCommand())
            {
                try
                {
                    // The new state is worked out from the old one before anything is changed.
                    var wasAdded = !person.WasAdded;

                    // The list item is flipped at once, before the service answers. When the
                    // toggle came from an item here, person is that same object, so
                    // person.WasAdded already holds the new state.
                    var entity = People.FirstOrDefault(x => x.Entity.TmdbId == person.TmdbId);
                    if (entity != null)
                    {
                        entity.Entity.WasAdded = wasAdded;
                    }

                    // Because of that, the toast names the action just taken: added when the
                    // person is now in the collection, removed otherwise.
                    ToastPlugin.Show(string.Format(person.WasAdded ? LanguageText("AddedPerson") : LanguageText("RemovedPerson"), person.Name));

                    // The value the service returns is stored in person.Id.
                    person.Id = await _userService.ToggleUserMoviesPerson(UserToken, person.TmdbId, person.Name, person.ProfilePath);

                    // The collection is edited only after the service call succeeds; removal goes
                    // by TmdbId, so every entry with that id is dropped.
                    if (wasAdded)
                    {
                        BaseMyPeople.Add(person);
                    }
                    else
                    {
                        BaseMyPeople.RemoveAll(x => x.TmdbId == person.TmdbId);
                    }

                    // Other screens match the item by TmdbId; this view model skips its own
                    // message.
                    _messenger.Publish(new MyPeopleChangedMessage(this, person.TmdbId, wasAdded));
                }
                catch (Exception)
                {
                    // The flag is set back so the item shows its state from before the toggle; if
                    // the service call threw, the collection was never edited.
                    person.WasAdded = !person.WasAdded;
                    GenericErrorMessage();
                }
            }
        }

        #region Methods

        private void UpdateSubtitle()
        {
            if (People != null && People.Any())
            {
                // With a label text of Total and three results this gives "Total: 3".
                Subtitle = string.Format("{0}: {1}", LanguageText("Total"), People.Count);
            }
            else
            {
                Subtitle = "";
            }
        }

        /// <summary>
        /// Runs from the constructor so People is never null and the subtitle starts empty.
        /// </summary>
        private void Initialize()
        {
            UpdateSubtitle();
            People = new ObservableCollection<EntityWrap<MyPerson>>();
        }

        #endregion

        #region Messenger

        private void OnMyPeopleChanged(MyPeopleChangedMessage myPeopleChangedMessage)
        {
            // UpdateOnlyMy messages are ignored here, and so are this view model's own, whose
            // toggle has already changed the item.
            if (!myPeopleChangedMessage.UpdateOnlyMy && People != null && BaseMyPeople != null && BaseMyPeopleLoaded && myPeopleChangedMessage.Sender != this)
            {
                var myPerson = People.FirstOrDefault(x => x.Entity.TmdbId == myPeopleChangedMessage.TmdbId);
                // Only an item whose state differs is set, so a message that agrees with the list
                // changes nothing.
                if (myPerson != null && myPerson.Entity.WasAdded != myPeopleChangedMessage.WasAdded)
                {
                    myPerson.Entity.WasAdded = myPeopleChangedMessage.WasAdded;
                }
            }
        }

        #endregion
    }
}
