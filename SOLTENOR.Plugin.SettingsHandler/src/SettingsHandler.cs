using MvvmCross.Platform.Plugins;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.SettingsHandler
{
    /// <summary>
    /// This the PluginLoader for the settings handler plugin.
    /// It provides a static Instance that can be used to call EnsureLoaded().
    /// </summary>
    public class PluginLoader : IMvxPluginLoader
    {
        /// <summary>
        /// Shared loader; the _loaded flag lives on this instance, so only calls through it are
        /// deduplicated.
        /// </summary>
        public static readonly PluginLoader Instance = new PluginLoader();

        /// <summary>
        /// Not synchronized: two threads calling EnsureLoaded at once can both pass the check and
        /// register twice.
        /// </summary>
        private bool _loaded;

        /// <summary>
        /// This method is used to ensure the SettingsPlugin is only registered once.
        /// </summary>
        public void EnsureLoaded()
        {
            if (_loaded)
            {
                return;
            }
            // Ensure it doesn't get called multible times, also will resolve if MVvmCross will start this class automatically
            _loaded = true;
            // Runs at most once per loader instance; a failure here still leaves _loaded set, so a
            // retry does nothing.
            Soltenor.RegisterSOLTENORPlugin<SettingsHandlerPlugin>();
        }
    }   
    /// <summary>
    /// Encapsulates the management of all user settings in the application.    
    /// This class wraps all of the user facing settings for the app in a more 
    /// typesafe and explicit manner, and prevents common typos and errors in the 
    /// keys and values used in the application.
    /// </summary>
    public class SettingsHandler : ISettingsHandler
    {
        private IKeyStore keystore;

        #region KeyValues
        // All of the keys used to access the underlying settings are stored as `readonly` fields.
        // This permits us to keep tight control and not get into a situation where we are mapping
        // multiple settings to the same underlying key.
        readonly string BarcodeMandatedKey;
        readonly string TouchToFocusKey;
        readonly string ReaderInformationOverlayKey;
        readonly string ProgressBarKey;       
        readonly string RecentOperatorKey;
        readonly string IsAuthenticatedKey;
        readonly string BarcodeCameraChoiceKey;

        #endregion

        /// <summary>
        /// Defaults are read once from app resources in the constructor; changing them later only
        /// affects keys that are still missing or a later ResetToDefault.
        /// </summary>
        public bool defaultBarcodeValue { get; set; }
        public bool defaultTouchToFocusValue { get; set; }
        public bool defaultReaderInformationOverlayValue { get; set; }
        public bool defaultProgressBarValue { get; set; }
        public bool defaultBarcodeCameraChoice { get; set; }
        public string defaultRecentOperatorValue { get; set; }


        public SettingsHandler()
        {
            // Keys set here
            BarcodeMandatedKey = "barcode_mandated";
            TouchToFocusKey = "touch_to_focus_shown";
            ReaderInformationOverlayKey = "information_overlay";
            RecentOperatorKey = "recent_operator";
            ProgressBarKey = "show_progress_bar";
            IsAuthenticatedKey = "is_authenticated";
            BarcodeCameraChoiceKey = "barcode_camera_choice";

            // Defaults set here
            Soltenor.Resolve<ILoggerService>().Print("Initializing settings handler");
            // Resources must already be registered before this handler is built, as every default
            // is read here.
            IResourceProxy ResourceProxy = Soltenor.ResolveFirst<IResourceProxy>();
            defaultBarcodeValue = ResourceProxy.GetResource<bool>("BarcodeMandatedDefaultSetting");
            defaultProgressBarValue = ResourceProxy.GetResource<bool>("ShowProgressBarDefaultSetting");
            defaultTouchToFocusValue = ResourceProxy.GetResource<bool>("ShowTouchToFocusDefaultSetting");
            defaultReaderInformationOverlayValue = ResourceProxy.GetResource<bool>("ShowReaderInformationOverlayDefaultSetting");
            defaultBarcodeCameraChoice = ResourceProxy.GetResource<bool>("DefaultBarcodeCamera");
            defaultRecentOperatorValue = string.Empty; 
            Soltenor.Resolve<ILoggerService>().Print("Default Values Set");
            // The key store is resolved after the defaults, so a missing store fails only after
            // the resource reads succeeded.
            init();
        }

        private void init()
        { 
            Soltenor.Resolve<ILoggerService>().Print("Initializing settings handler");
            this.keystore = Soltenor.ResolveFirst<IKeyStore>();
            Soltenor.Resolve<ILoggerService>().Print("Keystore resolved");
        }

        public bool BarcodeMandated
        {
            get
            {
                // A missing key is written with the default on first read, so later changes to the
                // resource default do not reach users who already have it stored.
                if (!keystore.HasKey(BarcodeMandatedKey))
                {
                    keystore.SetKey(BarcodeMandatedKey, defaultBarcodeValue.ToString());
                    return defaultBarcodeValue;
                }

                // A stored value that does not parse as a bool reads as false, not as the default;
                // "True" and "false" both parse, case-insensitively.
                bool.TryParse(keystore.GetKey(BarcodeMandatedKey), out var result);
                return result;
            }
            set => keystore.SetKey(BarcodeMandatedKey, value.ToString());
        }

        /// <summary>
        /// Stored as a bool text, so only two camera choices can be represented.
        /// </summary>
        public bool BarcodeCameraChoice
        {
            get
            {
                if (!keystore.HasKey(BarcodeCameraChoiceKey))
                {
                    // Store the default value
                    keystore.SetKey(BarcodeCameraChoiceKey, defaultBarcodeCameraChoice.ToString());
                    // return the default value
                    return defaultBarcodeCameraChoice;
                }

                bool.TryParse(keystore.GetKey(BarcodeCameraChoiceKey), out var result);
                return result;
            }
            set => keystore.SetKey(BarcodeCameraChoiceKey, value.ToString());
        }

        public bool TouchToFocusShown
        {
            get
            {
                if (!keystore.HasKey(TouchToFocusKey))
                {
                    // Store the default value
                    keystore.SetKey(TouchToFocusKey, defaultTouchToFocusValue.ToString());
                    // return the default value
                    return defaultTouchToFocusValue;
                }

                bool.TryParse(keystore.GetKey(TouchToFocusKey), out var result);
                return result;
            }
            set => keystore.SetKey(TouchToFocusKey, value.ToString());
        }

        public bool ReaderInformationOverlayShown
        {
            get
            {
                if (!keystore.HasKey(ReaderInformationOverlayKey))
                {
                    // Store the default value
                    keystore.SetKey(ReaderInformationOverlayKey, defaultReaderInformationOverlayValue.ToString());
                    // return the default value
                    return defaultReaderInformationOverlayValue;
                }

                bool.TryParse(keystore.GetKey(ReaderInformationOverlayKey), out var result);
                return result;
            }
            set => keystore.SetKey(ReaderInformationOverlayKey, value.ToString());
        }

        public bool ProgressBarShown
        {
            get
            {
                if (!keystore.HasKey(ProgressBarKey))
                {
                    // Store the default value
                    keystore.SetKey(ProgressBarKey, defaultProgressBarValue.ToString());
                    // return the default value
                    return defaultProgressBarValue;
                }

                bool.TryParse(keystore.GetKey(ProgressBarKey), out var result);
                return result;
            }
            set => keystore.SetKey(ProgressBarKey, value.ToString());
        }

        /// <summary>
        /// Unlike the bool settings, the stored text is returned as is, with no parsing.
        /// </summary>
        public string RecentOperatorValue
        {
            get
            {
                if (!keystore.HasKey(RecentOperatorKey))
                {
                    keystore.SetKey(RecentOperatorKey, defaultRecentOperatorValue);
                    return defaultRecentOperatorValue;
                }

               return keystore.GetKey(RecentOperatorKey);
                
            }

            // A null value throws here because of the ToString call; the empty string is the reset
            // value instead.
            set => keystore.SetKey(RecentOperatorKey, value.ToString());
        }

        public bool IsAuthenticated
        {
            get
            {
                // Has no resource default: first read stores and returns false, and ResetToDefault
                // leaves it untouched.
                if (!keystore.HasKey(IsAuthenticatedKey))
                {
                    keystore.SetKey(IsAuthenticatedKey, false.ToString());
                    return false;
                }

                bool.TryParse(keystore.GetKey(IsAuthenticatedKey), out var result);
                return result;
            }
            set => keystore.SetKey(IsAuthenticatedKey, value.ToString());
        }

        #region Defaults
        /// <summary>
        /// Resets only four settings; ProgressBarShown, BarcodeCameraChoice and IsAuthenticated
        /// keep their stored values.
        /// </summary>
        public void ResetToDefault()
        {
            BarcodeMandated = defaultBarcodeValue;
            TouchToFocusShown = defaultTouchToFocusValue;
            ReaderInformationOverlayShown = defaultReaderInformationOverlayValue;
            RecentOperatorValue = defaultRecentOperatorValue;
        }
        #endregion
    }
}
