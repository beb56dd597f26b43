namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Cast by value from Xamarin.Essentials.BatteryState: same names, same numbers.
    /// </summary>
    public enum BatteryStatus
    {
        Unknown = 0,
        Charging = 1,
        Discharging = 2,
        Full = 3,
        NotCharging = 4,
        NotPresent = 5
    }
}
