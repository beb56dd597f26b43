using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework
{
    /// <summary>
    /// The page of <see cref="UserBlockViewModel"/>: its title, message and, where there is one,
    /// the link. It is shown modally and the back button does not leave it.
    /// </summary>
    public class UserBlockPage : ContentPage, IModalPage
    {
        public UserBlockPage()
        {
            var title = new Label { FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center };
            title.SetBinding(Label.TextProperty, nameof(UserBlockViewModel.Title));

            var message = new Label { HorizontalTextAlignment = TextAlignment.Center };
            message.SetBinding(Label.TextProperty, nameof(UserBlockViewModel.Message));

            var link = new Button();
            link.SetBinding(Button.TextProperty, nameof(UserBlockViewModel.Url));
            link.SetBinding(IsVisibleProperty, nameof(UserBlockViewModel.HasUrl));
            link.SetBinding(Button.CommandProperty, nameof(UserBlockViewModel.OpenUrlCommand));

            this.SetBinding(TitleProperty, nameof(UserBlockViewModel.Title));
            Content = new StackLayout
            {
                Padding = 20,
                VerticalOptions = LayoutOptions.Center,
                Children = { title, message, link }
            };
        }

        protected override bool OnBackButtonPressed() => true;
    }
}
