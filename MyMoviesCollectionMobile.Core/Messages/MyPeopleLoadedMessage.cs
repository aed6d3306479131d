/*
 * Carries only its sender; the message type itself is the signal.
 */
using MvvmCross.Plugins.Messenger;

namespace MyMoviesCollectionMobile.Core.Messages
{
	public class MyPeopleLoadedMessage : MvxMessage
	{
		public MyPeopleLoadedMessage(object sender) : base(sender)
		{
		}
	}
}
