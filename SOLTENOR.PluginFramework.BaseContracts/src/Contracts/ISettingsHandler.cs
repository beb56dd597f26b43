/*
 * Read-only flags for whether touch-to-focus, reader overlay and progress bar are shown.
 */
namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface ISettingsHandler
    {
        bool TouchToFocusShown { get; }
        bool ReaderInformationOverlayShown { get; }
        bool ProgressBarShown { get; }
    }
}
