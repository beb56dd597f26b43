/*
 * Upload form of a result that uses BaseResult's field names; the result data, questionnaire and
 * reader configuration objects that BaseResult keeps out of SQLite are plain members here, and the
 * questionnaire is also carried as JSON text.
 */
using System;
using System.Collections.Generic;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Fields every result upload to the portal carries.
    /// </summary>
    public class PortalApiModel
    {
        public string Id { get; set; }

        public string UniqueId { get; set; }

        public DateTime Timestamp { get; set; }

        public bool IsPending { get; set; }

        public string Operator { get; set; }

        public string BatchID { get; set; }

        public Dictionary<string, string> ResultData { get; set; }

        public QuestionnaireData QuestionnaireData { get; set; }

        public string QuestionnaireDataJson { get; set; }

        public ReaderConfigurationVersions ReaderConfigurations { get; set; }
    }
}
