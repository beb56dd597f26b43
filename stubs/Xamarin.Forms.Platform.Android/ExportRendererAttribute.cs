// Stand-in for Xamarin.Forms.Platform.Android's ExportRendererAttribute: names the renderer of a Forms element type,
// as Xamarin.Forms' handler registrar reads it.
using System;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}
