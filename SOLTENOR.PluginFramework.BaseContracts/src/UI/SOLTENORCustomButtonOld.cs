namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>The earlier custom button that 046's old renderer draws; it has the same properties as SOLTENORCustomButton.</summary>
    public class SOLTENORCustomButtonOld : SOLTENORCustomButton
    {
    }
}
