using System;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework
{
    /// <summary>
    /// The screen that blocks the app, with its message and, where given, the link to follow
    /// (for example the app update).
    /// </summary>
    public class UserBlockViewModel : MvxViewModel
    {
        public UserBlockViewModel()
        {
            OpenUrlCommand = new MvxCommand(() => Device.OpenUri(new Uri(Url)), () => HasUrl);
        }

        public void Init(string message, string url, string title = null)
        {
            Message = message;
            Url = url;
            Title = title;
        }

        public string Title { get; private set; }
        public string Message { get; private set; }
        public string Url { get; private set; }
        public bool HasUrl => !string.IsNullOrEmpty(Url);
        public ICommand OpenUrlCommand { get; }
    }
}
