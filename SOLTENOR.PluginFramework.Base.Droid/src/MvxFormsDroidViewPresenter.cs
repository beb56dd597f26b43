/*
 * Presents MvvmCross view models as Xamarin.Forms pages through the resolved IBaseUI presentation
 * helpers. Show creates a page for the request, binds it to a freshly loaded view model, presents
 * it and records the pair in a dictionary. Close looks the view model up there, closes its page
 * and drops the entry. ChangePresentation turns the two close hints into Close calls.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class MvxFormsDroidViewPresenter : MvxAndroidViewPresenter, IMvxPageNavigationHost
    {
        private readonly IBaseUI _baseUI;
        private Page _basePage;
        /// <summary>
        /// Maps each presented view model to its page; Close depends on an entry added by
        /// TryShowPage.
        /// </summary>
        private Dictionary<IMvxViewModel, Page> presentedViewModels = new Dictionary<IMvxViewModel, Page>();

        public MvxFormsDroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies) : base(androidViewAssemblies)
        {
            _baseUI = Soltenor.ResolveFirst<IBaseUI>();
        }

        /// <summary>
        /// As async void, Show returns to its caller before the page has been presented.
        /// </summary>
        public override async void Show(MvxViewModelRequest request)
        {
            if (await TryShowPage(request))
            {
                return;
            }

            Mvx.Error("Skipping request for {0}", request.ViewModelType.Name);
        }

        public override async void Close(IMvxViewModel viewModel)
        {
            Page page = null;
            presentedViewModels.TryGetValue(viewModel, out page);
            // A view model that was never shown here, or was already closed, only logs an error.
            if (page == null)
            {
                Mvx.Error("Cannot find to page to close for {0}", viewModel.GetType().Name);
                return;
            }

            await _baseUI.PresentationHelpers.ClosePage(page, true);

            // The entry is removed only after ClosePage completes.
            presentedViewModels.Remove(viewModel);
        }

        private async Task<bool> TryShowPage(MvxViewModelRequest request)
        {
            var preserve = false;
            var tmpReuse = string.Empty;
            // A "Reuse" parameter is parsed by Convert.ToBoolean, so "true" or "True" keeps
            // preserve on, and other non-boolean text throws FormatException.
            if (request.ParameterValues != null && request.ParameterValues.TryGetValue("Reuse", out tmpReuse))
                preserve = Convert.ToBoolean(tmpReuse);
            var page = _baseUI.PresentationHelpers.CreatePage(request, preserve);
            if (page == null)
            {
                // A null page means the helpers could not build one, and Show logs the request as
                // skipped.
                return false;
            }

            var viewModel = _baseUI.PresentationHelpers.LoadViewModel(request);

            page.BindingContext = viewModel;
            await _baseUI.PresentationHelpers.PresentPage(page);

            // Dictionary.Add throws if the same view model instance is already recorded.
            presentedViewModels.Add(viewModel, page);
            return true;
        }

        public override void ChangePresentation(MvxPresentationHint hint)
        {
            if (hint is MvxClosePresentationHint)
            {
                // Both hint checks are independent, so each matching hint type leads to a Close
                // call.
                Close(((MvxClosePresentationHint)hint).ViewModelToClose);
            }
            if (hint is CloseWithoutTransitionHint)
            {
                Close(((CloseWithoutTransitionHint)hint).ViewModel);
            }
        }

        public IMvxBasePageProvider BasePageProvider { get; set; }
        public IMvxPageNavigationProvider NavigationProvider { get; set; }
    }
}
