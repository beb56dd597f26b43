/*
 * Gives the custom label element an asset font and an optional line limit when it is attached to
 * its Android TextView. OnElementChanged does this setup once for each new element.
 * OnElementPropertyChanged acts only on Text changes coming from a custom label. Font loading
 * failures are caught and sent to the logger, which is resolved on first use.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System.ComponentModel;
using Android.Graphics;
using Android.Widget;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    /// <summary>
    /// Uses a custom font within labels
    /// </summary>
    public class CustomLabelFontRenderer : LabelRenderer
    {
        /// <summary>
        /// Kept for its asset manager, which Typeface.CreateFromAsset needs.
        /// </summary>
        private Context context;
        /// <summary>
        /// Resolved on first use and cached in _logger.
        /// </summary>
        ILoggerService Logger => _logger ?? (_logger = Soltenor.Resolve<ILoggerService>());
        ILoggerService _logger;

        public CustomLabelFontRenderer(Context context) : base(context)
        {
            this.context = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // Only SOLTENORCustomLabel elements are customised; any other label keeps the stock
            // rendering.
            var customLabel = e.NewElement as SOLTENORCustomLabel;

            if (customLabel != null)
            {
                TextView label = Control;

                if (customLabel.CustomFontStyle != null)
                {
                    try
                    {
                        // The asset path is Fonts/ plus the first two CustomFontStyle entries
                        // joined, so "Name" and ".otf" give Fonts/Name.otf; a missing asset
                        // throws, is logged, and the label keeps its current typeface.
                        Typeface tf = Typeface.CreateFromAsset(context.Assets, "Fonts/" + customLabel.CustomFontStyle[0] + customLabel.CustomFontStyle[1]);
                        label.Typeface = tf;
                    }
                    catch (System.Exception exc)
                    {
                        Logger.Print("Could not get typeface because " + exc.Message);
                    }
                }

                // -1 means no line limit. Any other value turns off single-line mode and caps the
                // line count; for example, 3 lets the text wrap to at most three lines.
                if (Control != null && customLabel.MultiLineNumber != -1)
                {
                    Control.SetSingleLine(false);
                    Control.SetMaxLines(customLabel.MultiLineNumber);
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // The property name is matched as a literal string; every other change is handled only
            // by the base renderer.
            if (e.PropertyName == "Text")
            {
                // Here sender is the element that raised the change, so plain labels fail the cast
                // and are skipped.
                var customLabel = sender as SOLTENORCustomLabel;
                if (customLabel != null)
                {
                    var label = Control;

                    if (customLabel.CustomFontStyle != null)
                    {
                        try
                        {
                            Typeface tf = Typeface.CreateFromAsset(context.Assets, "Fonts/" + customLabel.CustomFontStyle[0] + customLabel.CustomFontStyle[1]);
                        }
                        catch (System.Exception exc)
                        {
                           Logger.Print("Could not get typeface because " + exc.Message);
                        }
                    }
                }
            }
        }

    }
}
