/*
 * Exposes four bindable settings for a scan preview: whether touch-to-focus is required, the flash
 * switch state, whether the flash switch is enabled, and a focus text. Each value is stored
 * through the bindable-property system with OneWay as its default binding mode. The three boolean
 * setters also raise a named change notification after storing the value.
 */
using System.ComponentModel;

using Xamarin.Forms;
using System.Runtime.CompilerServices;

namespace SOLTENOR.Plugin.GartaRen
{
	public class ScanPreviewView : ContentView, INotifyPropertyChanged
	{
		/// <summary>
		/// The registered property name comes from the selector, so this field is keyed as
		/// RequiresTouchToFocus; a false default means the getter reads false until set.
		/// </summary>
		public static readonly BindableProperty TouchToFocusProperty = BindableProperty.Create<ScanPreviewView, bool>(p => p.RequiresTouchToFocus, false, BindingMode.OneWay);
		public static readonly BindableProperty FlashSwitchStateProperty = BindableProperty.Create<ScanPreviewView, bool>(p => p.FlashSwitchState, false, BindingMode.OneWay);
		public static readonly BindableProperty FlashSwitchEnabledProperty = BindableProperty.Create<ScanPreviewView, bool>(p => p.FlashSwitchEnabled, false, BindingMode.OneWay);
		/// <summary>
		/// With a null default, FocusText reads null until something assigns it.
		/// </summary>
		public static readonly BindableProperty FocusTextProperty = BindableProperty.Create<ScanPreviewView, string>(p => p.FocusText, null, BindingMode.OneWay);
		public bool RequiresTouchToFocus
		{
			get { return (bool)GetValue(TouchToFocusProperty); }
			set { SetValue(TouchToFocusProperty, value); OnPropertyChanged("RequiresTouchToFocus"); }
		}
		public bool FlashSwitchState
		{
			get { return (bool)GetValue(FlashSwitchStateProperty); }
			set { SetValue(FlashSwitchStateProperty, value); OnPropertyChanged("FlashSwitchState"); }
		}
		public bool FlashSwitchEnabled
		{
			get { return (bool)GetValue(FlashSwitchEnabledProperty); }
			set { SetValue(FlashSwitchEnabledProperty, value); OnPropertyChanged("FlashSwitchEnabled"); }
		}
		public string FocusText
		{
			get { return (string)GetValue(FocusTextProperty); }
			// Unlike the boolean setters, this one makes no extra OnPropertyChanged call after
			// storing.
			set { SetValue(FocusTextProperty, value); }
		}
		public ScanPreviewView() {}
	}
}
