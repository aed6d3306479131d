/*
 * Shows a brief toast message.
 */
namespace MyMoviesCollectionMobile.Core.Plugins
{
    public interface IToastPlugin
    {
        void Show(string message);
    }
}
