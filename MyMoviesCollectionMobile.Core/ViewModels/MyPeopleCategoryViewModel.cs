/*
 * Shows one ordering of the user's saved people and lets each person be toggled. DoReloadCommand
 * sorts the shared BaseMyPeople list by the Ordenation given at construction and wraps each person
 * in an EntityWrap that routes back to DoTogglePersonCommand. A toggle first updates local state
 * and the shared list, then publishes a MyPeopleChangedMessage, then calls the user service; if
 * anything fails, it reverts the flag, re-adds the person, reloads and publishes again. The
 * constructor loads right away only when the shared list is already loaded; otherwise Initialize
 * has to be called later.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using MyMoviesCollectionMobile.Core.Entities;
using MyMoviesCollectionMobile.Core.Entities.Enumerations;
using MyMoviesCollectionMobile.Core.Messages;
using MyMoviesCollectionMobile.Core.Services;

namespace MyMoviesCollectionMobile.Core.ViewModels
{
    public class MyPeopleCategoryViewModel : BaseViewModel
    {
        #region Services

        private readonly IUserService _userService;
        private readonly IMvxMessenger _messenger;

        #endregion

        #region Properties

        /// <summary>
        /// Set to true in the constructor and at the start of each reload, and cleared only after a
        /// reload finishes without an exception.
        /// </summary>
        private bool _isLoadingPeople;

        public bool IsLoadingPeople
        {
            get => _isLoadingPeople;
            set
            {
                _isLoadingPeople = value;

                RaisePropertyChanged(() => IsLoadingPeople);
            }
        }

        private string _title;

        public string Title
        {
            get => _title;
            set
            {
                _title = value;

                RaisePropertyChanged(() => Title);
            }
        }

        private MyPeopleOrdenation _ordenation;

        public MyPeopleOrdenation Ordenation
        {
            get => _ordenation;
            set
            {
                _ordenation = value;

                RaisePropertyChanged(() => Ordenation);
            }
        }

        private ObservableCollection<EntityWrap<MyPerson>> _people;
        public ObservableCollection<EntityWrap<MyPerson>> People
        {
            get => _people;
            set
            {
                _people = value;

                RaisePropertyChanged(() => People);
            }
        }

        #endregion

        #region Commands

        private MvxCommand _reloadCommand;
        public ICommand ReloadCommand => _reloadCommand ?? (_reloadCommand = new MvxCommand(DoReloadCommand));

        private void DoReloadCommand()
        {
            try
            {
                IsLoadingPeople = true;

                if (BaseMyPeople != null && BaseMyPeopleLoaded)
                {
                    var peopleList = new List<MyPerson>();

                    // RecentlyAdded, and any other value, sorts by Id descending so the highest Id
                    // comes first; for example, Ids 3, 7, 5 become 7, 5, 3.
                    switch (Ordenation)
                    {
                        case MyPeopleOrdenation.Alphabetical:
                            // Sorts by Name using the default string comparer.
                            peopleList = BaseMyPeople.OrderBy(x => x.Name).ToList();
                            break;
                        case MyPeopleOrdenation.RecentlyAdded:
                        default:
                            peopleList = BaseMyPeople.OrderByDescending(x => x.Id).ToList();
                            break;
                    }

                    // Replacing the whole collection raises a single People change, not one change
                    // per item.
                    People = new ObservableCollection<EntityWrap<MyPerson>>(peopleList.Select(x => new EntityWrap<MyPerson>(x, this, DoTogglePersonCommand)).ToList());
                }

                IsLoadingPeople = false;
            }
            catch (Exception)
            {
                // Any exception during sorting or wrapping is passed to RetryCommand together with
                // this same command.
                RetryCommand(ReloadCommand);
            }
        }

        private async void DoTogglePersonCommand(MyPerson person)
        {
            // Passes null rather than a command; the toggle runs only when the check returns true.
            if (CanExecuteConnectedCommand(null, false))
            {
                try
                {
                    // The flag flips before the service call so the change shows at once; the
                    // catch block flips it back.
                    person.WasAdded = !person.WasAdded;

                    ToastPlugin.Show(string.Format(person.WasAdded ? LanguageText("AddedPerson") : LanguageText("RemovedPerson"), person.Name));

                    // Only a removal changes the lists here; switching the flag back on leaves
                    // both BaseMyPeople and People as they are.
                    if (!person.WasAdded)
                    {
                        // Matching is by TmdbId, so every shared entry with that id is removed,
                        // along with the first matching wrapper in People.
                        BaseMyPeople.RemoveAll(x => x.TmdbId == person.TmdbId);

                        var wrappedItem = People.FirstOrDefault(x => x.Entity.TmdbId == person.TmdbId);

                        if (wrappedItem != null)
                        {
                            People.Remove(wrappedItem);
                        }
                    }

                    // Published before the service call, so sibling categories rebuild from the
                    // already updated shared list while the request is still pending.
                    _messenger.Publish(new MyPeopleChangedMessage(this, person.TmdbId, person.WasAdded, false));

                    // Because the method is async void, an exception from this await lands in the
                    // catch below and never reaches the caller.
                    await _userService.ToggleUserMoviesPerson(UserToken, person.TmdbId, person.Name, person.ProfilePath);
                }
                catch (Exception)
                {
                    // Rollback: restore the flag, put the person back into the shared list,
                    // rebuild this category, and tell sibling categories to rebuild as well.
                    person.WasAdded = !person.WasAdded;
                    BaseMyPeople.Add(person);
                    DoReloadCommand();
                    _messenger.Publish(new MyPeopleChangedMessage(this, person.TmdbId, person.WasAdded, false));
                    GenericErrorMessage();
                }
            }
        }

        #endregion

        #region Constructor

        public MyPeopleCategoryViewModel(IUserService userService, IMvxMessenger messenger, 
            string title, MyPeopleOrdenation ordenation)
        {
            _userService = userService;
            _messenger = messenger;
            Title = title;
            Ordenation = ordenation;
            IsLoadingPeople = true;

            // If the shared list isn't ready yet, People stays null until MyPeopleViewModel calls
            // Initialize when a loaded message arrives.
            if (BaseMyPeople != null && BaseMyPeopleLoaded)
            {
                Initialize();
            }
        }

        #endregion

        public void Initialize()
        {
            // Resetting People to an empty collection first means it is non-null after this call,
            // even when the reload finds the shared list not loaded.
            People = new ObservableCollection<EntityWrap<MyPerson>>();

            DoReloadCommand();
        }
    }
}
