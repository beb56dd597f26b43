namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// The "UserProfile" object of the user data download.
    /// </summary>
    public class UserProfile
    {
        public string User_GivenName { get; set; }
    }
}
