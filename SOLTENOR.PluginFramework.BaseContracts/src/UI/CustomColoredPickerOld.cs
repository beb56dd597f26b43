namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// The earlier coloured picker that 046's old renderer draws; it has the same properties as CustomColoredPicker.
    /// </summary>
    public class CustomColoredPickerOld : CustomColoredPicker
    {
    }
}
