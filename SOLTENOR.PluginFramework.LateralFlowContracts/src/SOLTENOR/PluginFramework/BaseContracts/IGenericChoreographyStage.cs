/*
 * Stage contract with an Order value and ShowStage for a result and id.
 */
using System;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    public interface IGenericChoreographyStage
    {
        int Order { get; }

        void ShowStage(BaseResult model, Guid id);
    }
}
