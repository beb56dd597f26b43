// Stand-in for Xamarin.Forms.Platform.Android's ExportRendererAttribute: names the renderer of a Forms element type,
// as Xamarin.Forms' handler registrar reads it. Attach plays the platform's part: an element added to the
// application's pages gets the renderer its type is exported with, and loses it (disposed) when it leaves them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        private static readonly Dictionary<Element, object> _renderers = new Dictionary<Element, object>();

        /// <summary>As in Xamarin.Forms: handler is the element type, target its renderer.</summary>
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
            ElementType = handler;
            RendererType = target;
        }

        internal Type ElementType { get; }

        internal Type RendererType { get; }

        /// <summary>Makes the exported renderer of the element's own type (if any) and hands it the element.</summary>
        internal static void Attach(Element element)
        {
            var export = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a => a.GetCustomAttributes<ExportRendererAttribute>())
                .FirstOrDefault(x => x.ElementType == element.GetType());
            if (export == null || _renderers.ContainsKey(element))
            {
                return;
            }

            var renderer = export.RendererType.GetConstructor(new[] { typeof(global::Android.Content.Context) }) != null
                ? Activator.CreateInstance(export.RendererType, Forms.Context)
                : Activator.CreateInstance(export.RendererType);
            _renderers[element] = renderer;
            export.RendererType.GetMethod("SetElement").Invoke(renderer, new object[] { element });
        }

        /// <summary>An element that left the application's pages has its renderer disposed, as the platform does.</summary>
        internal static void Detach(Element element)
        {
            if (_renderers.TryGetValue(element, out var renderer))
            {
                _renderers.Remove(element);
                (renderer as IDisposable)?.Dispose();
            }
        }
    }
}
