using System;
using System.ComponentModel;
using System.Linq.Expressions;
using MyMoviesCollectionMobile.Core.Helpers;

namespace MyMoviesCollectionMobile.Core.Entities
{
	/// <summary>
	/// Change notifications for entities, named by a lambda such as () => Checked.
	/// </summary>
	public abstract class BasePropertyChanged : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected void NotifyPropertyChanged<T>(Expression<Func<T>> property)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property.GetMemberInfo().Name));
		}
	}
}
