/*
 * Styles the custom Forms slider with app drawables for the track and thumb. When the user lifts a
 * finger, it converts the native progress to the element's range, writes the value back if it
 * changed and calls the slider's StopTrackingTouchEvent.
 */
using System;

using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;

using SOLTENOR.PluginFramework.BaseContracts;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using AbsSeekBar = Android.Widget.AbsSeekBar;

[assembly: ExportRenderer(typeof(SOLTENORCustomSlider), typeof(SOLTENOR.PluginFramework.Base.Droid.SOLTENORCustomSliderRenderer))]
namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class SOLTENORCustomSliderRenderer : SliderRenderer
    {
        private Context localContext;

        Drawable _sliderStyle;
        Drawable _sliderThumbStyle;

        public SOLTENORCustomSliderRenderer(Context context) : base(context) => localContext = context;

        public Drawable SliderStyle
        {
            get
            {
                // Both drawables are looked up by name on first use and cached per renderer. A
                // missing drawable gives id 0 from GetIdentifier and then fails to load.
                if (_sliderStyle == null)
                {
                    int fileId = Resources.GetIdentifier("custom_slider_style", "drawable", localContext.PackageName);
                    _sliderStyle = Resources.GetDrawable(fileId, localContext.Theme);
                }
                return _sliderStyle;
            }
        }

        public Drawable SliderThumbStyle
        {
            get
            {
                if (_sliderThumbStyle == null)
                {
                    int fileId = Resources.GetIdentifier("custom_slider_thumb", "drawable", localContext.PackageName);
                    _sliderThumbStyle = Resources.GetDrawable(fileId, localContext.Theme);
                }
                return _sliderThumbStyle;
            }
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Slider> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.SetProgressDrawableTiled(SliderStyle);
                Control.SetThumb(SliderThumbStyle);

                // The handler runs on every release of the thumb.
                Control.StopTrackingTouch += Control_StopTrackingTouch;

                this.SetNativeControl(Control);
            }
        }

        private void Control_StopTrackingTouch(object sender, SeekBar.StopTrackingTouchEventArgs e)
        {
            var slider = Element as SOLTENORCustomSlider;
            // Assumes the native bar runs from 0 to 1000. A progress of 250 gives the value a quarter
            // of the way from Minimum to Maximum.
            float scaled = (float)(Element.Minimum + (Element.Maximum - Element.Minimum) * this.Control.Progress / 1000.0);
            // Without a StopTrackingTouchEvent callback nothing is written back, and the element's
            // value is left to the base renderer's own updates.
            if (slider.StopTrackingTouchEvent != null)
            {
                // Writing only when the value differs avoids a redundant value change.
                // SetValueFromRenderer updates the bindable property as a change coming from the
                // native side.
                if ((float)Element.Value != scaled)
                {
                    ((IElementController)Element).SetValueFromRenderer(Slider.ValueProperty, scaled);
                }
                slider.StopTrackingTouchEvent();
            }
        }
    }
}
