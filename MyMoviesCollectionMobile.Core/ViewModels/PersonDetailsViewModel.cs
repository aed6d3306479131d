/*
 * Shows one person's details. Init fetches the full Person, shows the name and profile path passed
 * by navigation right away, and takes the user's stored MyPerson from BaseMyPeople to set
 * WasAdded. The toggle command flips WasAdded, builds a new MyPerson from the fetched Person,
 * saves it through the user service, updates BaseMyPeople and publishes a MyPeopleChangedMessage;
 * if any step fails it restores the previous state. Another command saves MyPerson.Observations,
 * and tapping a movie role opens MovieDetailsViewModel.
 */
using MvvmCross.Core.ViewModels;
using MyMoviesCollectionMobile.Core.Entities;
using MyMoviesCollectionMobile.Core.Services;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Plugins.Messenger;
using MyMoviesCollectionMobile.Core.Messages;
using System;
using TMDbLib.Objects.People;

namespace MyMoviesCollectionMobile.Core.ViewModels
{
    public class PersonDetailsViewModel : BaseViewModel
    {
        private readonly IPersonService _personService;
        private readonly IUserService _userService;
        private readonly IMvxMessenger _messenger;

        private string _title;
        private string _profilePath;
        private Person _person;
        private MyPerson _myPerson;
        private bool _wasAdded;

        public PersonDetailsViewModel(IPersonService personService, IUserService userService, IMvxMessenger messenger)
        {
            _personService = personService;
            _userService = userService;
            _messenger = messenger;

            // These placeholders give bindings non-null objects to read before Init has finished
            // loading.
            Person = new Person();
            MyPerson = new MyPerson();
        }

        /// <summary>
        /// MvvmCross calls Init with navigation parameters matched by name. It is async void, so
        /// every failure must be handled by the catch below.
        /// </summary>
        public async void Init(int tmdbId, string name, string profilePath)
        {
            if (CanExecuteConnectedCommand())
            {
                try
                {
                    IsLoading = true;
                    // Title and profile path come from the navigation parameters, so the header
                    // shows while the full details load.
                    Title = name;
                    ProfilePath = profilePath;

                    Person = await _personService.FindById(tmdbId, CulturePlugin.CurrentCultureInfo().Name);

                    // If the person is not in BaseMyPeople, the placeholder MyPerson from the
                    // constructor stays in place.
                    var myPerson = BaseMyPeople.Find(x => x.TmdbId == tmdbId);

                    if (myPerson != null)
                    {
                        MyPerson = myPerson;
                    }

                    // WasAdded is taken from the stored Id, not from the entry's own flag; an
                    // entry whose Id is 0 or less counts as not added.
                    WasAdded = MyPerson.Id > 0;

                    IsLoading = false;
                }
                catch (Exception)
                {
                    GenericErrorMessage();
                    // A failed load shows the error and closes the screen rather than leaving it
                    // half-filled.
                    DoCloseCommand();
                }
            }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; RaisePropertyChanged(() => Title); }
        }

        public string ProfilePath
        {
            get { return _profilePath; }
            set { _profilePath = value; RaisePropertyChanged(() => ProfilePath); }
        }

        public Person Person
        {
            get { return _person; }
            set { _person = value; RaisePropertyChanged(() => Person); }
        }

        public MyPerson MyPerson
        {
            get { return _myPerson; }
            set { _myPerson = value; RaisePropertyChanged(() => MyPerson); }
        }

        public bool WasAdded
        {
            get { return _wasAdded; }
            set { _wasAdded = value; RaisePropertyChanged(() => WasAdded); }
        }

        private MvxAsyncCommand _togglePersonCommand;

        public ICommand TogglePersonCommand
        {
            get { return _togglePersonCommand ?? (_togglePersonCommand = new MvxAsyncCommand(DoTogglePersonCommand)); }
        }

        private async Task DoTogglePersonCommand()
        {
            if (CanExecuteConnectedCommand(TogglePersonCommand))
            {
                // The current MyPerson is kept so the catch block can put it back if the toggle
                // fails.
                var myPerson = MyPerson;

                try
                {
                    WasAdded = !WasAdded;

                    // A fresh object is built from the fetched Person instead of changing the old
                    // one, so the copy kept for rollback stays unchanged.
                    MyPerson = new MyPerson(Person) { WasAdded = WasAdded };

                    // Toast
                    ToastPlugin.Show(string.Format(WasAdded ? LanguageText("AddedPerson") : LanguageText("RemovedPerson"), Person.Name));

                    // Person.Id is used as the TmdbId in this call, in the removal below and in
                    // the published message.
                    MyPerson.Id = await _userService.ToggleUserMoviesPerson(UserToken, Person.Id, Person.Name, Person.ProfilePath);

                    // BaseMyPeople is updated only after the server call succeeds, so a failure
                    // leaves the list unchanged.
                    if (WasAdded)
                    {
                        BaseMyPeople.Add(MyPerson);
                    }
                    else
                    {
                        BaseMyPeople.RemoveAll(x => x.TmdbId == Person.Id);
                    }

                    // Broadcast
                    _messenger.Publish(new MyPeopleChangedMessage(this, Person.Id, WasAdded));
                }
                catch (Exception)
                {
                    // Both the flag and the previous MyPerson object are restored before the
                    // command is passed to RetryCommand.
                    WasAdded = !WasAdded;
                    MyPerson = myPerson;
                    RetryCommand(TogglePersonCommand);
                }
            }
        }

        private MvxAsyncCommand _saveObservationsCommand;

        public ICommand SaveObservationsCommand
        {
            get { return _saveObservationsCommand ?? (_saveObservationsCommand = new MvxAsyncCommand(DoSaveObservationsCommand)); }
        }

        private async Task DoSaveObservationsCommand()
        {
            if (CanExecuteConnectedCommand(SaveObservationsCommand))
            {
                try
                {
                    // The observations are sent for Person.Id. On failure the edited text is not
                    // rolled back; only the retry is offered.
                    await _userService.EditUserMoviesPersonObservations(UserToken, Person.Id, MyPerson.Observations);

                    ToastPlugin.Show(LanguageText("ObservationsSaved"));
                }
                catch (Exception)
                {
                    RetryCommand(SaveObservationsCommand);
                }
            }
        }

        private MvxCommand<MovieRole> _goToRoleMovieDetailsCommand;

        public ICommand GoToRoleMovieDetailsCommand
        {
            get { return _goToRoleMovieDetailsCommand ?? (_goToRoleMovieDetailsCommand = new MvxCommand<MovieRole>(DoGoToRoleMovieDetailsCommand)); }
        }

        private void DoGoToRoleMovieDetailsCommand(MovieRole movieRole)
        {
            if (CanExecuteConnectedCommand(GoToRoleMovieDetailsCommand))
            {
                // The role's Id and Title become the tmdbId and title navigation parameters, which
                // the details view model receives by name.
                ShowViewModel<MovieDetailsViewModel>(new {tmdbId = movieRole.Id, title = movieRole.Title});
            }
        }
    }
}
