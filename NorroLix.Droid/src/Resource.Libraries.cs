namespace NorroLix.Droid
{
    public partial class Resource
    {
        /// <summary>Gives the library projects' resource fields the app's ids, as the Android build does.</summary>
        public static void UpdateIdValues()
        {
            global::SOLTENOR.Plugin.DALREBEXDetector.Droid.Resource.Drawable.danger = Drawable.danger;
            global::SOLTENOR.Plugin.DALREBEXDetector.Droid.Resource.Drawable.done = Drawable.done;
        }
    }
}
