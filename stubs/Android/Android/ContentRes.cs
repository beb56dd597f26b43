// Stand-in for Mono.Android's Android.Content.Res: the app's resources (ids from the generated Resource classes,
// strings from Resources/values/*.xml beside the program), its assets (the Assets folder beside the program),
// the display configuration and colour state lists.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
    public sealed class Configuration : Java.Lang.Object
    {
        public float FontScale { get; set; } = 1f;
    }

    public sealed class ColorStateList : Java.Lang.Object
    {
        private ColorStateList(Color color)
        {
            DefaultColor = color;
        }

        internal Color DefaultColor { get; }

        public static ColorStateList ValueOf(Color color)
        {
            return new ColorStateList(color);
        }
    }

    public sealed class AssetManager : Java.Lang.Object
    {
        /// <summary>Opens a file of the Assets folder beside the program.</summary>
        public Stream Open(string fileName)
        {
            string path = System.IO.Path.Combine(AppContext.BaseDirectory, "Assets", fileName);
            if (!File.Exists(path))
            {
                // This is a System.IO.FileNotFoundException; Mono.Android's AssetManager.Open
                // throws Java.IO.FileNotFoundException, so handlers written for Java exceptions
                // won't catch it.
                throw new FileNotFoundException(fileName);
            }

            return File.OpenRead(path);
        }
    }

    public sealed partial class Resources : Java.Lang.Object
    {
        private Dictionary<string, string> _strings;

        internal Resources()
        {
        }

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();

        public Configuration Configuration { get; private set; } = new Configuration();

        internal Theme AppTheme { get; } = new Theme();

        public void UpdateConfiguration(Configuration config, DisplayMetrics metrics)
        {
            Configuration = config;
            // Only density, scaled density and the pixel size are taken from the metrics given;
            // Android copies the whole DisplayMetrics.
            if (metrics != null)
            {
                DisplayMetrics.Density = metrics.Density;
                DisplayMetrics.ScaledDensity = metrics.ScaledDensity;
                DisplayMetrics.WidthPixels = metrics.WidthPixels;
                DisplayMetrics.HeightPixels = metrics.HeightPixels;
            }
        }

        /// <summary>
        /// The id of a resource, read from the nested class (Layout, Id, String, Drawable, ...) of the generated
        /// Resource classes loaded; 0 when there is none.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            // The name is matched only as a bare field name and defPackage is ignored; Android
            // also accepts "package:type/entry" names and looks the entry up in the named package.
            foreach (Type kind in ResourceKinds(defType))
            {
                FieldInfo field = kind.GetField(name, BindingFlags.Public | BindingFlags.Static);
                if (field != null && field.FieldType == typeof(int))
                {
                    int id = (int)field.GetValue(null);
                    if (id != 0)
                    {
                        return id;
                    }
                }
            }

            return 0;
        }

        public string GetString(int id)
        {
            string name = NameOf(id, "string");
            if (name != null && Strings().TryGetValue(name, out string value))
            {
                return value;
            }

            throw new NotFoundException($"String resource ID #0x{id:x}");
        }

        /// <summary>The drawable resource with this id (the stand-in draws nothing: it keeps the name).</summary>
        public Drawable GetDrawable(int id, Theme theme)
        {
            string name = NameOf(id, "drawable") ?? throw new NotFoundException($"Resource ID #0x{id:x}");
            return new ResourceDrawable(name);
        }

        private static IEnumerable<Type> ResourceKinds(string defType)
        {
            string kindName = CultureInfo.InvariantCulture.TextInfo.ToTitleCase(defType);
            Android.Runtime.ResourceIdManager.UpdateIdValues();
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }

                foreach (Type resource in types.Where(t => t.Name == "Resource" && !t.IsNested))
                {
                    Type kind = resource.GetNestedType(kindName, BindingFlags.Public);
                    if (kind != null)
                    {
                        yield return kind;
                    }
                }
            }
        }

        private static string NameOf(int id, string defType)
        {
            foreach (Type kind in ResourceKinds(defType))
            {
                FieldInfo field = kind.GetFields(BindingFlags.Public | BindingFlags.Static)
                    .FirstOrDefault(f => f.FieldType == typeof(int) && (int)f.GetValue(null) == id);
                if (field != null)
                {
                    return field.Name;
                }
            }

            return null;
        }

        private Dictionary<string, string> Strings()
        {
            if (_strings == null)
            {
                var strings = new Dictionary<string, string>();
                string folder = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "values");
                if (Directory.Exists(folder))
                {
                    foreach (string file in Directory.GetFiles(folder, "*.xml"))
                    {
                        foreach (XElement element in XDocument.Load(file).Root.Elements("string"))
                        {
                            strings[(string)element.Attribute("name")] = element.Value;
                        }
                    }
                }

                _strings = strings;
            }

            return _strings;
        }

        public sealed class Theme : Java.Lang.Object
        {
        }

        public class NotFoundException : AndroidRuntimeException
        {
            public NotFoundException(string message) : base(message)
            {
            }
        }
    }
}
