using System;
using Xamarin.Forms;

namespace NorroLix.Core
{
    /// <summary>
    /// Slider with extra bindable colours and image names; the members only store values and
    /// nothing here draws them, so a platform renderer has to read them.
    /// </summary>
    public class NorroLixCustomSlider : Slider
    {
        /// <summary>
        /// Default Color.Default leaves the colour unset, so the renderer can keep the platform's
        /// own look. TwoWay means a bound source is written back if the control changes the value.
        /// </summary>
        public static readonly BindableProperty MaxColorProperty =
            BindableProperty.Create("MaxColor",
            typeof(Color),
            typeof(NorroLixCustomSlider),
            Color.Default,
            BindingMode.TwoWay);
        /// <summary>
        /// CLR wrapper over MaxColorProperty; XAML bindings go through the bindable property, not
        /// this setter, so put no extra logic here.
        /// </summary>
        public Color MaxColor
        {
            get { return (Color)GetValue(MaxColorProperty); }
            set { SetValue(MaxColorProperty, value); }
        }


        public static readonly BindableProperty MinColorProperty =
            BindableProperty.Create("MinColor",
            typeof(Color),
            typeof(NorroLixCustomSlider),
            Color.Default,
            BindingMode.TwoWay);
        public Color MinColor
        {
            get { return (Color)GetValue(MinColorProperty); }
            set { SetValue(MinColorProperty, value); }
        }

        /// <summary>
        /// Declared separately from the base Slider members; bind to this one when the custom
        /// renderer is meant to read it.
        /// </summary>
        public static readonly BindableProperty ThumbColorProperty =
            BindableProperty.Create("ThumbColor",
            typeof(Color),
            typeof(NorroLixCustomSlider),
            Color.Default,
            BindingMode.TwoWay);
        public Color ThumbColor
        {
            get { return (Color)GetValue(ThumbColorProperty); }
            set { SetValue(ThumbColorProperty, value); }
        }
        /// <summary>
        /// Note: This is just the name of the file with the extension .png, this is not the entire url
        /// We are assuming this will be in Resources/Drawable folder (Or android core folder as it won't necessarily be the same on ios and wp).
        /// </summary>
        public static readonly BindableProperty ThumbImageProperty =
            BindableProperty.Create("ThumbImage",
            typeof(String),
            typeof(NorroLixCustomSlider),
            String.Empty,
            BindingMode.TwoWay);
        /// <summary>
        /// Defaults to an empty string rather than null, so a check for "no image" should test for
        /// empty.
        /// </summary>
        public String ThumbImage
        {
            get { return (String)GetValue(ThumbImageProperty); }
            set { SetValue(ThumbImageProperty, value); }
        }
        /// <summary>
        /// Note: This is just the name of the file with the extension .png, this is not the entire url
        /// We are assuming this will be in Resources/Drawable folder.
        /// </summary>
        public static readonly BindableProperty MaxImageProperty =
            BindableProperty.Create("MaxImage",
            typeof(String),
            typeof(NorroLixCustomSlider),
            String.Empty,
            BindingMode.TwoWay);
        public String MaxImage
        {
            get { return (String)GetValue(MaxImageProperty); }
            set { SetValue(MaxImageProperty, value); }
        }

        /// <summary>
        /// Note: This is just the name of the file with the extension .png, this is not the entire url
        /// We are assuming this will be in Resources/Drawable folder.
        /// </summary>
        public static readonly BindableProperty MinImageProperty =
            BindableProperty.Create("MinImage",
            typeof(String),
            typeof(NorroLixCustomSlider),
            String.Empty,
            BindingMode.TwoWay);
        public String MinImage
        {
            get { return (String)GetValue(MinImageProperty); }
            set { SetValue(MinImageProperty, value); }
        }

        /// <summary>
        /// Same pattern as the other colours: Color.Default means no border colour has been chosen.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create("BorderColor",
            typeof(Color),
            typeof(NorroLixCustomSlider),
            Color.Default,
            BindingMode.TwoWay);
        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }
    }
}
