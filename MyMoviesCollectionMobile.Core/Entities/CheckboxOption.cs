/*
 * A selectable option with an id, a name and optional image, alternate image and color, whose
 * Checked state raises a change notification on every set, even when the value is the same.
 */
using System.Runtime.CompilerServices;

namespace MyMoviesCollectionMobile.Core.Entities
{
	public class CheckboxOption : BasePropertyChanged
	{
		private bool _checked;

		public int Id { get; set; }

		public string Name { get; set; }

		public bool Checked 
		{ 
			get { return _checked; }
			set
			{
				_checked = value;

				NotifyPropertyChanged(() => Checked);
			}
		}

		public string Image { get; set; }

		public string AlternativeImage { get; set; }

		public string Color { get; set; }

		public CheckboxOption()
		{		
		}

		public CheckboxOption(int id, string name, bool checkedValue)
		{
			Id = id;
			Name = name;
			Checked = checkedValue;
		}

		/// <summary>
		/// The constructors chain, so each longer overload sets its extra fields after the shorter
		/// one has set Id, Name and Checked.
		/// </summary>
		public CheckboxOption(int id, string name, bool checkedValue, string image, string color) : this(id, name, checkedValue)
		{
			Image = image;
			Color = color;
		}

		public CheckboxOption(int id, string name, bool checkedValue, string image, string alternativeImage, string color) : this(id, name, checkedValue, image, color)
		{
			AlternativeImage = alternativeImage;
		}
	}
}
