/*
 * Shows and hides a blocking progress indicator; callers pair each Show with a Hide.
 */
namespace MyMoviesCollectionMobile.Core.Plugins
{
    public interface IProgressDialogPlugin
    {
        void Show();

        void Hide();
    }
}
