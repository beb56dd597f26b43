namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Cast by value from Xamarin.Essentials.BatteryPowerSource: same names, same numbers.
    /// </summary>
    public enum PowerSource
    {
        Unknown = 0,
        Battery = 1,
        AC = 2,
        Usb = 3,
        Wireless = 4
    }
}
