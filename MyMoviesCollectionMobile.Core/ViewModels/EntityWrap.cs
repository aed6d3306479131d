/*
 * Pairs an entity with the view model that lists it, so an item view can bind two commands:
 * toggle, which hands the entity to the parent's callback, and go-to-details, which opens the
 * details screen of a film or a person through that parent. Both commands are built on first read
 * and then reused.
 */
using System;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using MyMoviesCollectionMobile.Core.Entities;

namespace MyMoviesCollectionMobile.Core.ViewModels
{
    /// <summary>
    /// A list item: the entity, the view model that lists it and that view model's toggle action.
    /// </summary>
    public class EntityWrap<T>
    {
        private readonly Action<T> _toggleAction;
        private MvxCommand _toggleCommand;
        private MvxCommand _goToDetailsCommand;

        public EntityWrap(T entity, BaseViewModel parentViewModel, Action<T> toggleAction)
        {
            Entity = entity;
            ParentViewModel = parentViewModel;
            _toggleAction = toggleAction;
        }

        public T Entity { get; private set; }

        public BaseViewModel ParentViewModel { get; private set; }

        public ICommand ToggleCommand
        {
            // The lambda reads Entity when it runs, so the callback always gets this item's
            // entity.
            get { return _toggleCommand ?? (_toggleCommand = new MvxCommand(() => _toggleAction(Entity))); }
        }

        public ICommand GoToDetailsCommand
        {
            get { return _goToDetailsCommand ?? (_goToDetailsCommand = new MvxCommand(DoGoToDetailsCommand)); }
        }

        private void DoGoToDetailsCommand()
        {
            // Only MyMovie and MyPerson lead anywhere; for any other T the command does nothing.
            // The anonymous object's property names are the parameters the details view models
            // receive.
            if (Entity is MyMovie movie)
                ParentViewModel.ShowDetails<MovieDetailsViewModel>(new { tmdbId = movie.TmdbId, title = movie.Title, backdropPath = movie.BackdropPath });
            else if (Entity is MyPerson person)
                ParentViewModel.ShowDetails<PersonDetailsViewModel>(new { tmdbId = person.TmdbId, name = person.Name, profilePath = person.ProfilePath });
        }
    }
}
