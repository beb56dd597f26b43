/*
 * Groups a BaseBatch with its EBatchStatus, its TestType and its list of strip interpretation
 * settings, so they can be passed together.
 */
using System.Collections.Generic;
using SOLTENOR.PluginFramework.BaseContracts;
using SQLite;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public class BatchWithStatus
    {
        public EBatchStatus Status { get; set; }

        public BaseBatch Batch { get;set; }
        public TestType TestType { get; set; }
        public List<StripInterpretationInfo> Strips { get; set; }

    }

}
