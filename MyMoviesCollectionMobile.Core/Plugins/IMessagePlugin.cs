/*
 * Shows short messages, optionally with an action button.
 */
using System.Windows.Input;

namespace MyMoviesCollectionMobile.Core.Plugins
{
    public interface IMessagePlugin
	{
		void Show(string message, bool indefinite = false);

		/// <summary>
		/// The command runs when the user taps the button labeled commandTitle.
		/// </summary>
		void Show(string message, string commandTitle, ICommand command, bool indefinite = false);
    }
}
