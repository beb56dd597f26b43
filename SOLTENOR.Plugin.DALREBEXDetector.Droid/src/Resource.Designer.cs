namespace SOLTENOR.Plugin.DALREBEXDetector.Droid
{
    /// <summary>
    /// The library's resource ids, as a Xamarin.Android library project has them: the drawables live in the app
    /// (NorroLix.Droid), whose Resource.UpdateIdValues gives these fields the app's ids.
    /// </summary>
    public partial class Resource
    {
        public partial class Drawable
        {
            public static int danger;

            public static int done;

            static Drawable()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
        }
    }
}
