/*
 * A view model for one result that switches the body text between a short summary and a longer
 * blurb. ResultSummaryViewModel.ExtendedAction opens it with three named values, and Init sets up
 * the summary view first. ResultCommand flips the text back and forth, driven by the ResultShown
 * state. DoneCommand closes the view model.
 */
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.ResultDetail.NorroLix
{
    public class ExtendedResultDetailViewModel : MvxViewModel
    {
        private string _expandedDetailTitle;
        private string _expandedDetailSummary;
        private string _expandedDetailBlurb;
        private string _expandedDetailBody;

        private string _extendedResultButtonText;

        /// <summary>
        /// Holds "Summary" or "Full", and ResultAction uses it to pick the next state, so no other
        /// value should be stored here.
        /// </summary>
        private string _resultshown;

        public ExtendedResultDetailViewModel()
        {
            DoneCommand       = new Command(DoneAction);
            ResultCommand = new Command(ResultAction);
        }

        /// <summary>
        /// MvvmCross matches these parameter names to the property names of the anonymous object
        /// passed to ShowViewModel in ResultSummaryViewModel.ExtendedAction, so renaming either
        /// side leaves the values null.
        /// </summary>
        public void Init(string ExpandedTitle, string ExpandedSummary, string ExpandedBlurb)
        {
            ExpandedDetailTitle = ExpandedTitle;
            ExpandedDetailSummary = ExpandedSummary;
            ExpandedDetailBlurb = ExpandedBlurb;
            // The page opens in summary mode. The body copies the summary, and the button shows
            // the short-type label, so the first tap in ResultAction switches to the blurb.
            ResultShown = "Summary";
            ExpandedDetailBody = ExpandedDetailSummary; 
            ExtendedResultButtonText = ExtendedResultShortButtonText;
        }

        public string ExpandedDetailTitle
        {
            get => _expandedDetailTitle;
            set
            {
                _expandedDetailTitle = value;
                RaisePropertyChanged(() => ExpandedDetailTitle);
            }
        }

        public string ExpandedDetailSummary
        {
            get => _expandedDetailSummary;
            set
            {
                _expandedDetailSummary = value;
                RaisePropertyChanged(() => ExpandedDetailSummary);
            }
        }

        public string ExpandedDetailBlurb
        {
            get => _expandedDetailBlurb;
            set
            {
                _expandedDetailBlurb = value;
                RaisePropertyChanged(() => ExpandedDetailBlurb);
            }
        }

        /// <summary>
        /// Each of these label getters resolves the language provider and looks up the text again
        /// on every read, and none of them is cached.
        /// </summary>
        public string ExtendedResultBackButtonText
        {
            get
            {
                var langProvider = Soltenor.Resolve<ILanguageProvider>();
                return langProvider.GetText("EXTENDED_RESULT_BUTTON");
            }
        }
        public string ExtendedResultShortButtonText
        {
            get
            {
                var langProvider = Soltenor.Resolve<ILanguageProvider>();
                return langProvider.GetText("EXTENDED_RESULT_SHORT_RESULT_TYPE_BUTTON");
            }
        }
        public string ExtendedResultLongButtonText
        {
            get
            {
                var langProvider = Soltenor.Resolve<ILanguageProvider>();
                return langProvider.GetText("EXTENDED_RESULT_LONG_RESULT_TYPE_BUTTON");
            }
        }

        public string ExpandedDetailBody
        {
            get => _expandedDetailBody;
            set
            {
                _expandedDetailBody = value;
                RaisePropertyChanged(() => ExpandedDetailBody);
            }
        }

        public string ExtendedResultButtonText
        {
            get => _extendedResultButtonText;
            set
            {
                _extendedResultButtonText = value;
                RaisePropertyChanged(() => ExtendedResultButtonText);
            }
        }

        public string ResultShown
        {
            get => _resultshown;
            set
            {
                _resultshown = value;
                RaisePropertyChanged(() => ResultShown);
            }
        }

        public ICommand DoneCommand { get; set; }

        private void DoneAction()
        {
            // Closes this view model and returns to the summary list, which then reappears and
            // resets its tap guard.
            Close(this);
        }

        public ICommand ResultCommand { get; set; }

        /// <summary>
        /// Toggles between the two states. For example, with "Summary" the body becomes the blurb,
        /// the button gets the long-type label and the state becomes "Full", and a second tap
        /// reverses all three. Any other state, such as null before Init, leaves everything
        /// unchanged.
        /// </summary>
        private void ResultAction()
        {
            if (ResultShown == "Summary")
            {
                ExpandedDetailBody = ExpandedDetailBlurb;
                ExtendedResultButtonText = ExtendedResultLongButtonText;
                ResultShown = "Full";

            }
            else if (ResultShown == "Full")
            {
                ExpandedDetailBody = ExpandedDetailSummary;
                ExtendedResultButtonText = ExtendedResultShortButtonText;
                ResultShown = "Summary";
            }

        }
    }
}
