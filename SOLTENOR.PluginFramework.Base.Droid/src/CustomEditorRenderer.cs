/*
 * Gives the custom Forms editor an optional font, loaded from the app assets at Fonts/ followed by
 * CustomFontStyle and the .ttf extension.
 */
using System;

using Android.Content;
using Android.Graphics;

using SOLTENOR.PluginFramework.BaseContracts;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
[assembly: ExportRenderer(typeof(SOLTENOR.PluginFramework.SOLTENORCustomEditor), typeof(SOLTENOR.PluginFramework.Base.Droid.CustomEditorRenderer))]
namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class CustomEditorRenderer : Xamarin.Forms.Platform.Android.EditorRenderer
    {
        Context context;
        ILoggerService _logger;
        /// <summary>
        /// Resolved lazily and cached, and only needed when a font fails to load.
        /// </summary>
        private ILoggerService Logger => _logger ?? (_logger = Soltenor.Resolve<ILoggerService>());
        public CustomEditorRenderer(Context context) : base(context)
        {
            this.context = context;
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            SOLTENORCustomEditor customEditor = e.NewElement as SOLTENORCustomEditor;
            // A null or empty CustomFontStyle, or a plain Editor, keeps the default typeface.
            // Unlike the button renderer, this one appends .ttf to the name.
            if (customEditor != null && customEditor.CustomFontStyle != null && customEditor.CustomFontStyle != string.Empty)
            {
                try
                {
                    var typeface = Typeface.CreateFromAsset(context.Assets, $"{@"Fonts/"}{customEditor.CustomFontStyle}.ttf");
                    Control.Typeface = typeface;
                }
                catch (System.Exception ex)
                {

                    // Load failures are logged and not rethrown, so a missing font file does not
                    // stop the editor from rendering.
                    Logger.Print("Could not get typeface because " + ex.Message);

                }
            }
        }
    }
}
