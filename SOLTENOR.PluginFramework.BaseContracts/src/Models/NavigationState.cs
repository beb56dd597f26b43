namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Step asked of the test flow. Forward (SOLTENOR.Plugin.RalvaRix intro and carousel) is Next, Previous (SOLTENOR.Plugin.RalvaRix, SOLTENOR.Plugin.Questionnaire) is
    /// Back: the flow controller handles Next, Back and Reset.
    /// </summary>
    public enum NavigationState
    {
        Next = 0,
        Forward = Next,
        Back = 1,
        Previous = Back,
        Reset = 2
    }
}
