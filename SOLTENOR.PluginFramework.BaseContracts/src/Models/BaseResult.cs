using System;
using System.Collections.Generic;
using SQLite;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Stored result. SQLite keeps the Json strings; the objects beside them are serialised into
    /// them by the callers.
    /// </summary>
    public class BaseResult
    {
        /// <summary>
        /// Row key; a new result gets a fresh one, so that rows can be updated and deleted by id.
        /// </summary>
        [PrimaryKey]
        public string Id { get; set; } = Guid.NewGuid().ToString();

        public string UniqueId { get; set; }

        public string BatchName { get; set; }

        public string BatchID { get; set; }

        public DateTime Timestamp { get; set; }

        public bool IsPending { get; set; }

        [Ignore]
        public List<string> Barcode { get; set; }

        public string Operator { get; set; }

        public string StringLocation { get; set; }

        public string AuthorisationID { get; set; }

        public string Base64DashboardImage { get; set; }

        [Ignore]
        public Dictionary<string, string> ResultData { get; set; }

        public string ResultDataJson { get; set; }

        [Ignore]
        public QuestionnaireData QuestionnaireData { get; set; }

        public string QuestionnaireDataJson { get; set; }

        [Ignore]
        public ReaderConfigurationVersions ReaderConfigurations { get; set; }

        public string ReaderConfigurationsJson { get; set; }

        public string TimeStampInfoJson { get; set; }
    }
}
