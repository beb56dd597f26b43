namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// The earlier coloured picker that SOLTENOR.PluginFramework.Base.Droid's old renderer draws; it has the same properties as CustomColoredPicker.
    /// </summary>
    public class CustomColoredPickerOld : CustomColoredPicker
    {
    }
}
