/*
 * Code-behind for the questionnaire page. The constructor turns off the root master-detail swipe
 * gesture and routes back presses to a handler that only shows an alert. It also forwards three
 * sliders' stop-tracking events and the age field's unfocus to view model commands. Each time the
 * page appears it seeds its QuestionnaireViewModel with default answers. When the save button
 * becomes visible and every question is answered, the page scrolls to the fourth section.
 */
using Xamarin.Forms;
using SOLTENOR.PluginFramework.BaseContracts;
using System;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

namespace SOLTENOR.Plugin.Questionnaire
{
    public partial class QuestionnairePage : SOLTENORContentPage, IRegionView
    {
        /// <summary>
        /// Set in OnAppearing and refreshed by most handlers; the save-button handler reads it
        /// without refreshing, so it depends on OnAppearing or another handler having run first.
        /// </summary>
        QuestionnaireViewModel vm;

        public QuestionnairePage()
        {
            InitializeComponent();

           ((MasterDetailPage) Resolve<IRegionService>().ResolveRegion("Root")).IsGestureEnabled = false;

            // Routes the base page's custom back action to the same override used for the hardware
            // back button, so both paths show the same alert.
            base.EnableBackButtonOverride = true;
            base.CustomBackButtonAction = () => OnBackButtonPressed();

            QuestionSection2Stack.PropertyChanged += QuestionSection2Stack_PropertyChanged;
            QuestionSection3Stack.PropertyChanged += QuestionSection3Stack_PropertyChanged;
            QuestionSection4Stack.PropertyChanged += QuestionSection4Stack_PropertyChanged;


            txtUserAge.Unfocused += TxtUserAge_Unfocused;
            QuestionnaireSaveButton.PropertyChanged += QuestionnaireSaveButton_PropertyChanged;

            // Assignment replaces any earlier callback on these slider controls instead of adding
            // to it.
            slider1_2.StopTrackingTouchEvent = Slider1_2StopTracking;
            slider2_3.StopTrackingTouchEvent = Slider2_3StopTracking;
            slider2_5.StopTrackingTouchEvent = Slider2_5StopTracking;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            vm = this.BindingContext as QuestionnaireViewModel;
            // Runs on every appearance, so these defaults are sent to the view model again each
            // time the page is shown.
            vm.EditingAnswersDictionary("1.2", true);
            vm.EditingAnswersDictionary("2.3", true);
            vm.EditingAnswersDictionary("2.5", true);
            vm.AddingToDictionary("skintype", "normal");
            // 0.5.ToString() uses the current culture, so the stored text is "0.5" in most
            // cultures but "0,5" where a comma is the decimal separator.
            vm.AddingToDictionary("skintypenumerical", 0.5.ToString());
            vm.AddingToDictionary("sunexposure", "medium");
            vm.AddingToDictionary("sunexposurenumerical", 0.5.ToString());
            vm.AddingToDictionary("airpollution", "medium");
            vm.AddingToDictionary("airpollutionnumerical", 0.5.ToString());

        }

        private void TxtUserAge_Unfocused(object sender, FocusEventArgs e)
        {
            vm = this.BindingContext as QuestionnaireViewModel;
            vm.UserAgeUnfocusedCommand.Execute(null);
        }

        private void Slider1_2StopTracking()
        {
            vm = this.BindingContext as QuestionnaireViewModel;
            vm.Slider1_2StopTrackingCommand.Execute(null);
        }
        private void Slider2_3StopTracking()
        {
            vm = this.BindingContext as QuestionnaireViewModel;
            vm.Slider2_3StopTrackingCommand.Execute(null);
        }

        private void Slider2_5StopTracking()
        {
            vm = this.BindingContext as QuestionnaireViewModel;
            vm.Slider2_5StopTrackingCommand.Execute(null);
        }

        private void QuestionnaireSaveButton_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsVisible")
            {
                if (QuestionnaireSaveButton.IsVisible)
                {
                    if (vm.AllAnswered)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            // The 100 ms pause is followed by a non-animated scroll to the fourth
                            // section's Y position.
                            await Task.Delay(100);
                            await scrollview.ScrollToAsync(0, QuestionSection4Stack.Y, false);
                        });
                    }
                }
            }
        }

        private void QuestionSection2Stack_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsVisible")
            {
                var current = QuestionSection2Stack.IsVisible;
            }
        }

        private void QuestionSection3Stack_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsVisible")
            {
                var current = QuestionSection3Stack.IsVisible;
            }
        }

        private void QuestionSection4Stack_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsVisible")
            {
                var current = QuestionSection4Stack.IsVisible;
            }
        }

        public string GetRegionName()
        {
            return RegionConstants.Detail;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so back never leaves this page; the alert
            // only explains why.
            Application.Current.MainPage.DisplayAlert(null, "Stay here to complete your test.", "Ok");

            return true;
        }
    }
}
