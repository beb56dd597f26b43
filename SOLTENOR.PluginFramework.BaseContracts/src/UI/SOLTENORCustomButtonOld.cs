namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>The earlier custom button that SOLTENOR.PluginFramework.Base.Droid's old renderer draws; it has the same properties as SOLTENORCustomButton.</summary>
    public class SOLTENORCustomButtonOld : SOLTENORCustomButton
    {
    }
}
