using MvvmCross.Core.ViewModels;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IUserBlockPageService
    {
        void Show(string message, string url, string title);
    }

    /// <summary>Shows the blocking screen with its message, link and title.</summary>
    public class UserBlockPageService : MvxNavigatingObject, IUserBlockPageService
    {
        public void Show(string message, string url, string title)
        {
            ShowViewModel<UserBlockViewModel>(new { message, url, title });
        }
    }
}
