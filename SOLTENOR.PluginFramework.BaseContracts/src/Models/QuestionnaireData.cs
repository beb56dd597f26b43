using System.Collections.Generic;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Questionnaire answers sent with a result; the member names are its JSON keys.
    /// </summary>
    public class QuestionnaireData
    {
        public string test { get; set; }

        public string version { get; set; }

        public string lang { get; set; }

        public string device_id { get; set; }

        public Dictionary<string, string> questions { get; set; }

        public Dictionary<string, string> parameters { get; set; }
    }
}
