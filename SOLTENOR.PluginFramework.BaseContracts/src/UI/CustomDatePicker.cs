using System;
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Date picker that may hold no date: while NullableDate is null it shows NullText in
    /// PlaceholderColor, and on focus it takes DefaultDate (parsed text) if one is given. A date
    /// picked by the user becomes NullableDate, and a date set there is the one the picker opens on.
    /// </summary>
    public class CustomDatePicker : DatePicker
    {
        public static readonly BindableProperty NullableDateProperty = BindableProperty.Create(nameof(NullableDate), typeof(DateTime?), typeof(CustomDatePicker), null, BindingMode.TwoWay, propertyChanged: OnNullableDateChanged);
        public static readonly BindableProperty NullTextProperty = BindableProperty.Create(nameof(NullText), typeof(string), typeof(CustomDatePicker), null);
        public static readonly BindableProperty DefaultDateProperty = BindableProperty.Create(nameof(DefaultDate), typeof(string), typeof(CustomDatePicker), null);
        public static readonly BindableProperty PlaceholderColorProperty = BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(CustomDatePicker), Color.Gray);
        public static readonly BindableProperty ShowUnderlineProperty = BindableProperty.Create(nameof(ShowUnderline), typeof(bool), typeof(CustomDatePicker), false);

        public CustomDatePicker()
        {
            DateSelected += (sender, e) => NullableDate = e.NewDate;
        }

        public DateTime? NullableDate
        {
            get { return (DateTime?)GetValue(NullableDateProperty); }
            set { SetValue(NullableDateProperty, value); }
        }

        public string NullText
        {
            get { return (string)GetValue(NullTextProperty); }
            set { SetValue(NullTextProperty, value); }
        }

        public string DefaultDate
        {
            get { return (string)GetValue(DefaultDateProperty); }
            set { SetValue(DefaultDateProperty, value); }
        }

        public Color PlaceholderColor
        {
            get { return (Color)GetValue(PlaceholderColorProperty); }
            set { SetValue(PlaceholderColorProperty, value); }
        }

        public bool ShowUnderline
        {
            get { return (bool)GetValue(ShowUnderlineProperty); }
            set { SetValue(ShowUnderlineProperty, value); }
        }

        private static void OnNullableDateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue is DateTime date)
                ((CustomDatePicker)bindable).Date = date;
        }
    }
}
