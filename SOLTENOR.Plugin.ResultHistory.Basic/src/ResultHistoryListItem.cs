/*
 * Wraps one ApplicationResultModel as a list row view model, and the page reads Model back when a
 * row is tapped or deleted.
 */
using MvvmCross.Core.ViewModels;
using SOLTENOR.PluginFramework.LateralFlowContracts;

namespace SOLTENOR.Plugin.ResultHistory.Basic
{
    public class ResultHistoryListItem : MvxViewModel
    {
        ApplicationResultModel _model;

        public ResultHistoryListItem(ApplicationResultModel model)
        {
            Model = model;
        }

        public ApplicationResultModel Model { get; }
    }
}
