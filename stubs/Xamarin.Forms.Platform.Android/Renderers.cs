// Stand-in for Xamarin.Forms.Platform.Android's renderer bases that SOLTENOR.PluginFramework.Base.Droid and NorroLix.Droid derive from. A renderer keeps its
// Forms element and its native control; the stand-in's screen is the headless text screen, so the control is
// state only.
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using global::Android.Content;
using global::Android.Graphics;
using global::Android.Widget;

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        public void SetElement(TElement element)
        {
            OnElementChanged(new ElementChangedEventArgs<TElement>(Element, element));
        }

        /// <summary>Takes the element: the old one is let go, the renderer follows the new one's property changes.</summary>
        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
            if (e.OldElement != null)
            {
                e.OldElement.PropertyChanged -= OnElementPropertyChanged;
            }

            Element = e.NewElement;
            if (e.NewElement != null)
            {
                e.NewElement.PropertyChanged += OnElementPropertyChanged;
            }
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                Element.PropertyChanged -= OnElementPropertyChanged;
            }

            base.Dispose(disposing);
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        [Obsolete("Use ViewRenderer(Context) instead.")]
        protected ViewRenderer() : base(Forms.Context)
        {
        }

        public TNativeView Control { get; private set; }

        /// <summary>The control becomes the renderer's child view, as in Xamarin.Forms.</summary>
        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }

        /// <summary>A disposed renderer takes its control out, so the control leaves the window.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && Control != null)
            {
                // This stub only detaches the control from the renderer; it neither disposes the
                // control nor clears Control, unlike Xamarin.Forms, which also disposes it and
                // sets Control to null.
                RemoveView(Control);
            }

            base.Dispose(disposing);
        }

        /// <summary>Makes the native control for a first element, as each Forms renderer does.</summary>
        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            base.OnElementChanged(e);
            // Unlike Xamarin.Forms, where each concrete renderer such as EntryRenderer makes its
            // control in its own OnElementChanged, this stub makes it in the base for any first
            // non-null element, and only when CreateNativeControl gives non-null.
            if (e.NewElement != null && Control == null)
            {
                TNativeView control = CreateNativeControl();
                if (control != null)
                {
                    SetNativeControl(control);
                }
            }
        }

        /// <summary>The control a plain renderer makes (null: a subclass sets its own).</summary>
        protected virtual TNativeView CreateNativeControl()
        {
            return null;
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, EditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }

        protected override EditText CreateNativeControl() => new EditText(Context);
    }

    public class EditorRenderer : ViewRenderer<Editor, EditText>
    {
        public EditorRenderer(Context context) : base(context)
        {
        }

        protected override EditText CreateNativeControl() => new EditText(Context);
    }

    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        public LabelRenderer(Context context) : base(context)
        {
        }

        protected override TextView CreateNativeControl() => new TextView(Context);
    }

    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
    {
        public ButtonRenderer(Context context) : base(context)
        {
        }

        protected override global::Android.Widget.Button CreateNativeControl() => new global::Android.Widget.Button(Context);
    }

    public class PickerRenderer : ViewRenderer<Picker, EditText>
    {
        public PickerRenderer(Context context) : base(context)
        {
        }

        protected override EditText CreateNativeControl() => new EditText(Context);
    }

    public class DatePickerRenderer : ViewRenderer<DatePicker, EditText>
    {
        public DatePickerRenderer(Context context) : base(context)
        {
        }

        protected override EditText CreateNativeControl() => new EditText(Context);
    }

    public class SliderRenderer : ViewRenderer<Slider, SeekBar>
    {
        public SliderRenderer(Context context) : base(context)
        {
        }

        protected override SeekBar CreateNativeControl() => new SeekBar(Context);
    }

    public class ProgressBarRenderer : ViewRenderer<ProgressBar, global::Android.Widget.ProgressBar>
    {
        public ProgressBarRenderer(Context context) : base(context)
        {
        }

        [Obsolete("Use ProgressBarRenderer(Context) instead.")]
        public ProgressBarRenderer() : base(Forms.Context)
        {
        }

        protected override global::Android.Widget.ProgressBar CreateNativeControl() =>
            new global::Android.Widget.ProgressBar(Context, null, global::Android.Resource.Attribute.ProgressBarStyleHorizontal);
    }

    public class BoxRenderer : VisualElementRenderer<BoxView>
    {
        public BoxRenderer(Context context) : base(context)
        {
        }
    }

    public class PageRenderer : VisualElementRenderer<Page>
    {
        public PageRenderer(Context context) : base(context)
        {
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            return new global::Android.Graphics.Color((int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255), (int)(self.A * 255));
        }
    }

    public sealed class StreamImagesourceHandler
    {
        /// <summary>Decodes the stream of a StreamImageSource into a bitmap; null for any other source.</summary>
        public async Task<Bitmap> LoadImageAsync(ImageSource imagesource, Context context, CancellationToken cancelationToken = default)
        {
            if (!(imagesource is IStreamImageSource source))
            {
                return null;
            }

            using (System.IO.Stream stream = await source.GetStreamAsync(cancelationToken).ConfigureAwait(false))
            {
                // This stub decodes synchronously with DecodeStream and logs nothing when no
                // bitmap results, unlike Xamarin.Forms, which uses DecodeStreamAsync and logs a
                // warning on a null bitmap.
                return stream == null ? null : BitmapFactory.DecodeStream(stream);
            }
        }
    }
}
