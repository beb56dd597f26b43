using System;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.UserTypeManager
{
    /// <summary>
    /// User type manager.
    /// </summary>
    public class UserTypeManager : IUserTypeManager
    {
        /// <summary>
        /// These keys persist the role and given name in the key store, so they survive restarts,
        /// unlike the build and EULA values held only in memory.
        /// </summary>
        static string userTypeKey = "USER_TYPE";
        static string userGivenNameKey = "USER_GIVENNAME";

        IKeyStore keystore;

        UserProfile _userProfile;

        /// <summary>
        /// Initializes a new instance of the <see cref="SOLTENOR.Plugin.UserTypeManager.UserTypeManager"/> class.
        /// </summary>
        public UserTypeManager()
        {
            keystore = Soltenor.ResolveFirst<IKeyStore>();
            // -1 means "no minimum", so before any download AppCompatible reports true.
            MinimumBuild = -1;
        }

        /// <summary>
        /// Gets or sets the user given name.
        /// </summary>
        /// <value>The user given name.</value>
        public string UserGivenName
        {
            get
            {
                if (keystore.HasKey(userGivenNameKey))
                {
                    string name = keystore.GetKey(userGivenNameKey);
                    // A present key with a null value is logged but still returned as null.
                    if (name == null)
                    {
                        Soltenor.Resolve<ILoggerService>().Print("Failed to parse User Given Name");
                    }
                    return name;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // The profile setter passes User_GivenName straight through; a profile without a
                // given name stores an empty name, as the key store cannot encrypt null.
                keystore.SetKey(userGivenNameKey, value ?? string.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the type of the user.
        /// </summary>
        /// <value>The type of the user.</value>
        public UserType UserType
        {
            get
            {
                if (keystore.HasKey(userTypeKey))
                {
                    string type = keystore.GetKey(userTypeKey);
                    UserType t = UserType.NONE;
                    // An unparseable stored value yields NONE, because TryParse sets the out value
                    // to default on failure, and the failure is logged.
                    if (!Enum.TryParse<UserType>(type, out t))
                    {
                        Soltenor.Resolve<ILoggerService>().Print("Failed to parse UserType");
                    }
                    return t;
                }
                else
                {
                    return UserType.NONE;
                }
            }
            set
            {
                // The enum name is stored as text so the getter can parse it back.
                keystore.SetKey(userTypeKey, value.ToString());
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this
        /// <see cref="SOLTENOR.Plugin.UserTypeManager.UserTypeManager"/> EULA accepted.
        /// </summary>
        /// <value><c>true</c> if EULA accepted; otherwise, <c>false</c>.</value>
        public bool EulaAccepted
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the minimum build.
        /// </summary>
        /// <value>The minimum build.</value>
        public int MinimumBuild
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the latest build.
        /// </summary>
        /// <value>The latest build.</value>
        public int LatestBuild
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the app version status.
        /// </summary>
        /// <value>The app version status.</value>
        public AuthenticationStatus AppVersionStatus
        {
            get
            {
                // Incompatibility takes precedence over being outdated.
                if (!AppCompatible)
                {
                    return AuthenticationStatus.APP_VERSION_INCOMPATIBLE;
                }

                // BuildId must be an integer string or this throws. With the default LatestBuild
                // of 0 or the normalised -1, no build is ever reported outdated. For example,
                // BuildId 120 with LatestBuild 125 gives OUTDATED.
                if (int.Parse(Soltenor.ResolveFirst<IBuildInformation>().BuildId) < LatestBuild)
                {
                    return AuthenticationStatus.APP_VERSION_OUTDATED;
                }
                else
                {
                    return AuthenticationStatus.APP_VERSION_OK;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="SOLTENOR.Plugin.UserTypeManager.UserTypeManager"/> app compatible.
        /// </summary>
        /// <value><c>true</c> if app compatible; otherwise, <c>false</c>.</value>
        public bool AppCompatible
        {
            get
            {
                // Only a positive minimum is enforced; 0 or -1 means none was supplied. For
                // example, minimum 100 with BuildId 99 gives incompatible.
                if (MinimumBuild > 0)
                {

                    if (int.Parse(Soltenor.ResolveFirst<IBuildInformation>().BuildId) < MinimumBuild)
                    {
                        return false;
                    }
                    else
                    {

                        return true;
                    }

                }
                else
                {
                    Soltenor.Resolve<ILoggerService>().Log(LogLevel.INFO, "Minimum Build not set by download, Defaulting to true.");
                    return true;
                }
                    
            }
        }

        /// <summary>
        /// Gets or sets the user profile.
        /// </summary>
        /// <value>The user profile.</value>
        public UserProfile UserProfile { 
            get { return _userProfile;}
            set { 
                _userProfile = value;
                // Assigning a null profile throws here after the field has already been set; the
                // download path only assigns non-null profiles.
                UserGivenName = _userProfile.User_GivenName;
            }
        }
    }
}
