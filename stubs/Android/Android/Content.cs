// Stand-in for Mono.Android's Android.Content: the context every part reaches the device through, intents with
// their extras and component, broadcast receivers, the content resolver and shared preferences.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Android.App;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string AudioService = "audio";
        public const string NotificationService = "notification";
        public const string KeyguardService = "keyguard";

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual string PackageName => Android.App.Application.Instance.AppPackageName;

        public virtual Resources Resources => Android.App.Application.Instance.AppResources;

        public virtual AssetManager Assets => Android.App.Application.Instance.AppAssets;

        public virtual ContentResolver ContentResolver => Android.App.Application.Instance.AppContentResolver;

        public virtual Resources.Theme Theme => Resources.AppTheme;

        /// <summary>The alarm, notification and audio services of the stand-in device; null for any other name.</summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            return Android.App.Application.Instance.SystemService(name);
        }

        public virtual void StartActivity(Intent intent)
        {
            ActivityHost.Start(this, intent, -1);
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x00000001,
        NewTask = 0x10000000,
        SingleTop = 0x20000000
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public string PackageName { get; }

        public string ClassName { get; }

        public override string ToString()
        {
            return PackageName + "/" + ClassName;
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        internal const string ActionChooser = "android.intent.action.CHOOSER";
        internal const string ActionMain = "android.intent.action.MAIN";
        internal const string ExtraIntent = "android.intent.extra.INTENT";
        internal const string ExtraTitle = "android.intent.extra.TITLE";

        private Bundle _extras;

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context packageContext, Type type)
        {
            TargetType = type;
            Component = new ComponentName(packageContext.PackageName, type.FullName);
        }

        internal string Action { get; }

        internal Type TargetType { get; }

        internal ComponentName Component { get; private set; }

        internal ActivityFlags Flags { get; private set; }

        internal string MimeType { get; private set; }

        /// <summary>A copy of the extras, or null when there are none.</summary>
        public Bundle Extras => _extras == null ? null : new Bundle(_extras);

        public Android.Net.Uri Data { get; set; }

        private Bundle Values => _extras ?? (_extras = new Bundle());

        public Intent PutExtra(string name, string value)
        {
            Values.Values[name] = value;
            return this;
        }

        public Intent PutExtra(string name, string[] value)
        {
            Values.Values[name] = value;
            return this;
        }

        public Intent PutExtras(Bundle extras)
        {
            foreach (KeyValuePair<string, object> pair in extras.Values)
            {
                Values.Values[pair.Key] = pair.Value;
            }

            return this;
        }

        public Intent PutParcelableArrayListExtra(string name, IList<IParcelable> value)
        {
            Values.Values[name] = value.ToList();
            return this;
        }

        public bool HasExtra(string name)
        {
            return _extras != null && _extras.ContainsKey(name);
        }

        public int GetIntExtra(string name, int defaultValue)
        {
            return _extras == null ? defaultValue : _extras.GetInt(name, defaultValue);
        }

        public string GetStringExtra(string name)
        {
            return _extras?.GetString(name);
        }

        public Intent SetComponent(ComponentName component)
        {
            Component = component;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent SetType(string type)
        {
            // Setting the type leaves Data as it was, unlike Android's Intent.setType, which also
            // clears any data set before.
            MimeType = type;
            return this;
        }

        public static Intent CreateChooser(Intent target, string title)
        {
            Intent chooser = new Intent(ActionChooser);
            chooser.Values.Values[ExtraIntent] = target;
            chooser.Values.Values[ExtraTitle] = title;
            return chooser;
        }

        internal object Extra(string name)
        {
            return _extras != null && _extras.Values.TryGetValue(name, out object value) ? value : null;
        }

        public override string ToString()
        {
            var text = new StringBuilder("Intent {");
            if (Action != null)
            {
                text.Append(" act=").Append(Action);
            }

            if (MimeType != null)
            {
                text.Append(" typ=").Append(MimeType);
            }

            if (Component != null)
            {
                text.Append(" cmp=").Append(Component);
            }

            // Each extra is written out as key=value, with lists in brackets; Android's
            // Intent.toString only notes that there are extras.
            if (_extras != null)
            {
                foreach (KeyValuePair<string, object> pair in _extras.Values)
                {
                    string value = pair.Value is System.Collections.IEnumerable list && !(pair.Value is string)
                        ? "[" + string.Join(", ", list.Cast<object>()) + "]"
                        : Convert.ToString(pair.Value);
                    text.Append(' ').Append(pair.Key).Append('=').Append(value);
                }
            }

            return text.Append(" }").ToString();
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
    }

    public class ActivityNotFoundException : Android.Util.AndroidRuntimeException
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public sealed class ContentResolver : Java.Lang.Object
    {
        /// <summary>Opens a file: or content: address (content: addresses come from FileProvider).</summary>
        public Stream OpenInputStream(Android.Net.Uri uri)
        {
            return File.OpenRead(Android.Support.V4.Content.FileProvider.PathOf(uri));
        }
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);

        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);

        void Apply();
    }

    /// <summary>
    /// Preferences kept as Android keeps them: shared_prefs/NAME.xml under the data folder.
    /// </summary>
    internal sealed class SharedPreferences : ISharedPreferences
    {
        private static readonly Dictionary<string, SharedPreferences> _opened = new Dictionary<string, SharedPreferences>();
        private readonly string _file;
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        private SharedPreferences(string file)
        {
            _file = file;
            if (File.Exists(file))
            {
                // Only string entries are read here, while Android's preference files also hold
                // int, long, float, boolean and string-set entries; the next Commit rewrites the
                // file with the string entries alone.
                foreach (XElement element in XDocument.Load(file).Root.Elements("string"))
                {
                    _values[(string)element.Attribute("name")] = element.Value;
                }
            }
        }

        internal static SharedPreferences Open(string name)
        {
            lock (_opened)
            {
                if (!_opened.TryGetValue(name, out SharedPreferences prefs))
                {
                    prefs = new SharedPreferences(Path.Combine(HostData.SubDirectory("shared_prefs"), name + ".xml"));
                    _opened[name] = prefs;
                }

                return prefs;
            }
        }

        public string GetString(string key, string defValue)
        {
            lock (_values)
            {
                return _values.TryGetValue(key, out string value) ? value : defValue;
            }
        }

        public ISharedPreferencesEditor Edit()
        {
            return new Editor(this);
        }

        private void Commit(Dictionary<string, string> changes)
        {
            lock (_values)
            {
                foreach (KeyValuePair<string, string> pair in changes)
                {
                    if (pair.Value == null)
                    {
                        _values.Remove(pair.Key);
                    }
                    else
                    {
                        _values[pair.Key] = pair.Value;
                    }
                }

                var map = new XElement("map", _values.Select(p => new XElement("string", new XAttribute("name", p.Key), p.Value)));
                string temp = _file + ".tmp";
                new XDocument(map).Save(temp);
                File.Move(temp, _file, true);
            }
        }

        private sealed class Editor : ISharedPreferencesEditor
        {
            private readonly SharedPreferences _owner;
            private readonly Dictionary<string, string> _changes = new Dictionary<string, string>();

            internal Editor(SharedPreferences owner)
            {
                _owner = owner;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                _changes[key] = value;
                return this;
            }

            public void Apply()
            {
                // Apply writes the file before it returns; Android's apply updates memory at once
                // and writes to disk in the background.
                _owner.Commit(_changes);
            }
        }
    }
}
