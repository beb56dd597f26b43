/*
 * Holds the title and blurb shown in an expanded result detail, raising a property-changed
 * notification on every assignment, and exposes a command that closes this view model.
 */
using MvvmCross.Core.ViewModels;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.LateralFlowResultHandler
{
    public class ExtendedResultDetailViewModel : MvxViewModel
    {
        private string _expandedDetailTitle;
        private string _expandedDetailBlurb;

        public ExtendedResultDetailViewModel()
        {
            DoneCommand = new Command(DoneAction);
        }

        /// <summary>
        /// Assigns through the properties rather than the backing fields so that both values raise
        /// change notifications to bound views.
        /// </summary>
        public void Init(string ExpandedTitle, string ExpandedBlurb)
        {
            ExpandedDetailTitle = ExpandedTitle;
            ExpandedDetailBlurb = ExpandedBlurb;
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

        public string ExpandedDetailBlurb
        {
            get => _expandedDetailBlurb;
            set
            {
                _expandedDetailBlurb = value;
                RaisePropertyChanged(() => ExpandedDetailBlurb);
            }
        }

        public System.Windows.Input.ICommand DoneCommand { get; set; }

        private void DoneAction()
        {
            // Asks MvvmCross to close this view model's view when DoneCommand runs.
            Close(this);
        }
    }
}
