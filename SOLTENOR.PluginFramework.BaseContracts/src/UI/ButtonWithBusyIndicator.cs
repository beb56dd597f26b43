/*
 * Wraps a SOLTENORCustomButton and an ActivityIndicator in one Grid cell and swaps which of the
 * two is visible whenever IsBusy changes. Text and IsBusy are bindable properties whose change
 * callbacks push the new value into the inner controls. The wrapper has no Clicked or Command of
 * its own, so the inner button is reached through GetButton.
 */
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// A custom button with the given Text that gives way to a running activity indicator while
    /// IsBusy is true.
    /// </summary>
    public class ButtonWithBusyIndicator : ContentView
    {
        /// <summary>
        /// The callback copies each new Text onto the inner button, and the null default raises no
        /// callback, so the button starts with no text.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ButtonWithBusyIndicator), null,
            propertyChanged: (bindable, oldValue, newValue) => ((ButtonWithBusyIndicator)bindable)._button.Text = (string)newValue);
        public static readonly BindableProperty IsBusyProperty = BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(ButtonWithBusyIndicator), false,
            propertyChanged: (bindable, oldValue, newValue) => ((ButtonWithBusyIndicator)bindable).ShowBusy((bool)newValue));

        private readonly SOLTENORCustomButton _button = new SOLTENORCustomButton();
        private readonly ActivityIndicator _indicator = new ActivityIndicator { IsVisible = false, IsRunning = false };

        public ButtonWithBusyIndicator()
        {
            // Both children sit in row 0, column 0, so the indicator takes the button's place
            // instead of appearing beside it.
            Content = new Grid { Children = { _button, _indicator } };
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public static SOLTENORCustomButton GetButton(ButtonWithBusyIndicator buttonWithBusyIndicator) => buttonWithBusyIndicator._button;

        private void ShowBusy(bool busy)
        {
            _button.IsVisible = !busy;
            _indicator.IsVisible = busy;
            _indicator.IsRunning = busy;
        }
    }
}
