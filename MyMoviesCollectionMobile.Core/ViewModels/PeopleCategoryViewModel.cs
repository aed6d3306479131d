/*
 * Pages through a person listing from the person service and shows each result as a wrapped
 * MyPerson in People. When a result's Id matches an entry in BaseMyPeople, that entry is reused,
 * so its added state and stored Id carry over. The constructor loads at once only if BaseMyPeople
 * is already loaded; otherwise Initialize must be called later, and it resets paging and People
 * before fetching page 1. Each wrapper holds DoTogglePersonCommand, which flips the added flag,
 * saves through the user service, updates BaseMyPeople and publishes a MyPeopleChangedMessage so
 * other view models can follow.
 */
using System;
using MvvmCross.Core.ViewModels;
using MyMoviesCollectionMobile.Core.Entities;
using MyMoviesCollectionMobile.Core.Services;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Linq;
using System.Windows.Input;
using MvvmCross.Plugins.Messenger;
using MyMoviesCollectionMobile.Core.Messages;

namespace MyMoviesCollectionMobile.Core.ViewModels
{
    public class PeopleCategoryViewModel : BaseViewModel
    {
        private readonly IPersonService _personService;
        private readonly IUserService _userService;
        private readonly IMvxMessenger _messenger;

        private bool _isLoadingPeople;
        private string _title;
        private int _page;
        private bool _canLoadMore;

        private ObservableCollection<EntityWrap<MyPerson>> _people;

        public PeopleCategoryViewModel(IPersonService personService, IUserService userService, IMvxMessenger messenger, string title)
        {
            _personService = personService;
            _userService = userService;
            _messenger = messenger;

            Title = title;
            // The loading flag is raised before any fetch so the view shows loading until the
            // first page arrives; only a successful fetch clears it.
            IsLoadingPeople = true;

            // A constructor cannot await, so Initialize starts here and is not awaited; the first
            // page finishes loading after construction returns.
            if (BaseMyPeople != null && BaseMyPeopleLoaded)
            {
                Initialize();
            }
        }

        public bool IsLoadingPeople
        {
            get { return _isLoadingPeople; }
            set { _isLoadingPeople = value; RaisePropertyChanged(() => IsLoadingPeople); }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; RaisePropertyChanged(() => Title); }
        }

        public int Page
        {
            get { return _page; }
            set { _page = value; RaisePropertyChanged(() => Page); }
        }

        public bool CanLoadMore
        {
            get { return _canLoadMore; }
            set { _canLoadMore = value; RaisePropertyChanged(() => CanLoadMore); }
        }

        public ObservableCollection<EntityWrap<MyPerson>> People
        {
            get { return _people; }
            set { _people = value; RaisePropertyChanged(() => People); }
        }

        private MvxAsyncCommand _loadMoreCommand;

        public ICommand LoadMoreCommand
        {
            get { return _loadMoreCommand ?? (_loadMoreCommand = new MvxAsyncCommand(DoLoadMoreCommand)); }
        }

        private async Task DoLoadMoreCommand()
        {
            // Loading needs a connection, CanLoadMore still true and BaseMyPeople loaded so
            // results can be matched. Once an empty page sets CanLoadMore to false, later calls do
            // nothing until Initialize sets it back to true.
            if (CanExecuteConnectedCommand(LoadMoreCommand) && CanLoadMore && BaseMyPeople != null && BaseMyPeopleLoaded)
            {
                try
                {
                    // Only a first-page load raises the loading flag again; later pages are
                    // appended without it.
                    if (Page == 1 && !IsLoadingPeople)
                    {
                        IsLoadingPeople = true;
                    }

                    var response = await _personService.List(Page, CulturePlugin.CurrentCultureInfo().Name);

                    if (response.Results.Count > 0)
                    {
                        foreach (var personResult in response.Results)
                        {
                            // The BaseMyPeople instance is reused when one matches by TmdbId, so
                            // the wrapper shows the user's saved state. A person not in the user's
                            // list gets a new MyPerson built from the result.
                            var myPerson =
                                BaseMyPeople.FirstOrDefault(x => x.TmdbId == personResult.Id) ??
                                new MyPerson(personResult);

                            People.Add(new EntityWrap<MyPerson>(myPerson, this, DoTogglePersonCommand));
                        }

                        // Page advances only after a non-empty page. For example, if page 1
                        // returns results, Page becomes 2 and the next call fetches page 2.
                        Page += 1;
                        CanLoadMore = true;
                    }
                    else
                    {
                        // An empty page means the listing is exhausted, so the guard above blocks
                        // further requests.
                        CanLoadMore = false;
                    }

                    IsLoadingPeople = false;
                }
                catch (Exception)
                {
                    // Page and CanLoadMore are left unchanged on failure, so the command passed to
                    // RetryCommand asks for the same page again.
                    RetryCommand(LoadMoreCommand);
                }
            }
        }

        /// <summary>
        /// The change is optimistic: the flag flips before the server call, and the catch block
        /// flips it back if anything fails.
        /// </summary>
        private async void DoTogglePersonCommand(MyPerson person)
        {
            if (CanExecuteConnectedCommand())
            {
                try
                {
                    // The new state is taken from the person's flag before the wrapper is updated.
                    // If the wrapper's entity is this same object, the toast below reads the
                    // already flipped value.
                    var wasAdded = !person.WasAdded;

                    // Broadcast select
                    var personWrap = People.FirstOrDefault(x => x.Entity.TmdbId == person.TmdbId);

                    if (personWrap != null)
                    {
                        personWrap.Entity.WasAdded = wasAdded;
                    }

                    // Toast
                    ToastPlugin.Show(string.Format(person.WasAdded ? LanguageText("AddedPerson") : LanguageText("RemovedPerson"), person.Name));

                    // The id returned by the toggle call is stored on the person before
                    // BaseMyPeople is updated.
                    person.Id = await _userService.ToggleUserMoviesPerson(UserToken, person.TmdbId, person.Name, person.ProfilePath);

                    // BaseMyPeople changes only after the server call succeeds. Removal matches on
                    // TmdbId, so every entry for this person is removed, not just one.
                    if (wasAdded)
                    {
                        BaseMyPeople.Add(person);
                    }
                    else
                    {
                        BaseMyPeople.RemoveAll(x => x.TmdbId == person.TmdbId);
                    }

                    // Broadcast to others
                    _messenger.Publish(new MyPeopleChangedMessage(this, person.TmdbId, wasAdded));
                }
                catch (Exception)
                {
                    person.WasAdded = !person.WasAdded;
                    GenericErrorMessage();
                }
            }
        }

        /// <summary>
        /// This is also called from PeopleViewModel when the user's people finish loading. It
        /// always swaps in a new collection, so calling it again restarts from page 1 instead of
        /// appending duplicates.
        /// </summary>
        public async Task Initialize()
        {
            Page = 1;
            CanLoadMore = true;
            People = new ObservableCollection<EntityWrap<MyPerson>>();

            await DoLoadMoreCommand();
        }
    }
}
