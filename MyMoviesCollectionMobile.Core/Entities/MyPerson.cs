/*
 * Holds a person kept in the user's collection, with edit notifications for the two fields a
 * screen can change. A person built from TMDb data starts with WasAdded false. A person made with
 * the empty constructor keeps the default true. Observations and WasAdded raise property-changed
 * through the base class; the other properties do not.
 */
using System.Linq.Expressions;
using TMDbLib.Objects.General;
using TMDbLib.Objects.Search;
using TMDbPerson = TMDbLib.Objects.People.Person;

namespace MyMoviesCollectionMobile.Core.Entities
{
    public class MyPerson : BasePropertyChanged
    {
        string _observations;
        /// <summary>
        /// True by default, so only the data constructors mark a person as not yet added.
        /// </summary>
        bool _wasAdded = true;

        public MyPerson()
        {
        }

        /// <summary>
        /// Id is left at 0 here. Only TmdbId links the object to TMDb.
        /// </summary>
        public MyPerson(int tmdbId, string name, string profilePath)
        {
            TmdbId = tmdbId;
            Name = name;
            ProfilePath = profilePath;
            // Runs after the field default, so it overrides the true value for every TMDb-based
            // object.
            WasAdded = false;
        }

        /// <summary>
        /// Both TMDb shapes, search result and full person, pass through the same three-field
        /// constructor.
        /// </summary>
        public MyPerson(SearchPerson searchPerson) : this(searchPerson.Id, searchPerson.Name, searchPerson.ProfilePath)
        {
        }

        public MyPerson(TMDbPerson person) : this(person.Id, person.Name, person.ProfilePath)
        {
        }

        public int Id { get; set; }

        public int TmdbId { get; set; }

        public string Name { get; set; }

        public string ProfilePath { get; set; }

        public string Observations
        {
            get
            {
                return _observations;
            }
            set
            {
                _observations = value;
                NotifyPropertyChanged(() => Observations);
            }
        }

        /// <summary>
        /// Bound views get notified when a toggle adds or removes the person.
        /// </summary>
        public bool WasAdded
        {
            get
            {
                return _wasAdded;
            }
            set
            {
                _wasAdded = value;
                NotifyPropertyChanged(() => WasAdded);
            }
        }
    }
}
