/*
 * Loads the movies for UserToken and then the people tied to them through the user service. Each
 * result is stored on the base view model, flagged as loaded and announced over the messenger so
 * other listeners can react. Loading starts during construction.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using MyMoviesCollectionMobile.Core.Entities;
using MyMoviesCollectionMobile.Core.Services;
using MyMoviesCollectionMobile.Core.Messages;

namespace MyMoviesCollectionMobile.Core.ViewModels
{
	public class HomeViewModel : BaseViewModel
	{
		readonly IUserService _userService;
		readonly IMvxMessenger _messenger;

		public HomeViewModel(IUserService userService, IMvxMessenger messenger)
		{
			_userService = userService;
			_messenger = messenger;
			// Starts the load as soon as the view model is built; the returned task is not awaited
			// here.
			Initialize();
		}

		public void ShowMenu()
		{
			ShowViewModel<MenuViewModel>();
		}

		MvxAsyncCommand _loadMyInformationsCommand;
		public ICommand LoadMyInformationsCommand
		{
			get
			{
				// The command is created once on first access and reused, so the guard and retry
				// helpers always receive the same instance.
				return _loadMyInformationsCommand ??
					   (_loadMyInformationsCommand = new MvxAsyncCommand(DoLoadMyInformationsCommand));
			}
		}

		async Task DoLoadMyInformationsCommand()
		{
			if (CanExecuteConnectedCommand(LoadMyInformationsCommand, true))
			{
				try
				{
					// Movies load first; if this call throws, people are never requested and
					// control goes straight to RetryCommand.
					BaseMyMovies = await _userService.ListUserMovies(UserToken);
					BaseMyMoviesLoaded = true;

					// Published only after the loaded flag is set, so subscribers find the data
					// already marked ready.
					_messenger.Publish(new MyMoviesLoadedMessage(this));

					BaseMyPeople = await _userService.ListUserMoviesPeople(UserToken);
					BaseMyPeopleLoaded = true;

					_messenger.Publish(new MyPeopleLoadedMessage(this));
				}
				catch (Exception)
				{
					RetryCommand(LoadMyInformationsCommand);
				}
			}
		}

		public async Task Initialize()
		{
			 await DoLoadMyInformationsCommand();
		}
	}
}
