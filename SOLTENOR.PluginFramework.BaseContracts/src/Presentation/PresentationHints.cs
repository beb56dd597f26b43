using MvvmCross.Core.ViewModels;

namespace SOLTENOR.PluginFramework
{
    /// <summary>Asks the presenter to close the view model's page.</summary>
    public class CloseWithoutTransitionHint : MvxPresentationHint
    {
        public CloseWithoutTransitionHint(IMvxViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public IMvxViewModel ViewModel { get; }
    }

    /// <summary>
    /// Passed as the parameter object of ShowViewModel: its Reuse property becomes the "Reuse"
    /// request parameter, which lets the presenter show the page made earlier for the view model.
    /// </summary>
    public class MvxReuseViewModelPresentationHint
    {
        public MvxReuseViewModelPresentationHint(bool reuse)
        {
            Reuse = reuse;
        }

        public bool Reuse { get; }
    }
}
