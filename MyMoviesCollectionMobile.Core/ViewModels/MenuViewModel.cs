/*
 * Backs the menu. It shows a view model chosen by type, and after a confirmed logout it calls
 * Logout, adds the four movie and people view model types to FragmentsToClear, empties the cached
 * collections and shows AuthenticationViewModel.
 */
using System.Collections.Generic;
using MyMoviesCollectionMobile.Core.Entities;
using MyMoviesCollectionMobile.Core.Services;

namespace MyMoviesCollectionMobile.Core.ViewModels
{
    public class MenuViewModel : BaseViewModel
    {
        private readonly IUserService _userService;

        public MenuViewModel(IUserService userService)
        {
            _userService = userService;
        }

        public void ShowSelectedMenuViewModel(System.Type viewModel)
        {
            ShowViewModel(viewModel);
        }

        public void DoLogoutDialog()
        {
            AlertDialogPlugin.ShowYesOrNo(
                LanguageText("DialogLogoutTitle"),
                null,
                LanguageText("Yes"),
                LanguageText("No"),
                (action) =>
                {
                    // Nothing happens unless the dialog callback reports true.
                    if (action)
                    {
                        IsLoading = true;

                        _userService.Logout();
                        
                        FragmentsToClear.Add(typeof(MoviesViewModel));
                        FragmentsToClear.Add(typeof (MyMoviesViewModel));
                        FragmentsToClear.Add(typeof (PeopleViewModel));
                        FragmentsToClear.Add(typeof (MyPeopleViewModel));

                        // Cached collections are replaced with empty lists and marked not loaded
                        // before leaving, so they no longer hold this user's movies and people.
                        BaseMyMovies = new List<MyMovie>();
                        BaseMyMoviesLoaded = false;
                        BaseMyPeople = new List<MyPerson>();
                        BaseMyPeopleLoaded = false;

                        ShowViewModel<AuthenticationViewModel>();
                    }
                }
            );
        }
    }
}
