namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Address of a document in one language (two-letter locale).
    /// </summary>
    public class URL
    {
        public string Locale { get; set; }

        public string Url { get; set; }
    }
}
