/*
 * Phone's ringer state, numbered from zero: Unknown is 0, Loud is 3.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public enum DeviceRingerMode
    {
        Unknown,
        Silent,
        Vibrate,
        Loud
    }
}
