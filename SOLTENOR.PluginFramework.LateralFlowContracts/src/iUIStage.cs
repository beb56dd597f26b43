/*
 * Shows a UI stage for an interpreted lateral flow result, tagged with a message ID.
 */
using System;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.LateralFlowContracts
{
    public interface iUIStage
    {
        void ShowUIStage(Guid messageID, LateralFlowTestInterpretedResult model);
    }
}
