/*
 * Code-behind for the questionnaire page. The constructor turns off the swipe gesture on the
 * "Root" master-detail page and sends both back-button paths to the view model's Previous. It also
 * subscribes to visibility changes so the page scrolls to each section as it appears, and to
 * slider and age-field events, which it forwards to view-model commands. Each handler reads
 * BindingContext into vm again before using it.
 */
using System;
using Xamarin.Forms;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework;

namespace SOLTENOR.Plugin.Questionnaire
{	
	public partial class QuestionnairePage : SOLTENORContentPage, IRegionView
    {
        QuestionnaireViewModel vm;

		public QuestionnairePage()
		{
            InitializeComponent();

			var regionService = Soltenor.Resolve<IRegionService>();
			var Master = regionService.ResolveRegion("Root") as MasterDetailPage;
			Master.IsGestureEnabled = false;

			// The custom back action calls the same override as the hardware back button, so both
			// go through vm.Previous.
			EnableBackButtonOverride = true;
			CustomBackButtonAction = () =>
			{
				OnBackButtonPressed();
			};

            // These handlers look only at the IsVisible property and act only when it becomes
            // true; other property changes are ignored.
            QuestionSection2Stack.PropertyChanged += QuestionSection2Stack_PropertyChanged;
            QuestionSection3Stack.PropertyChanged += QuestionSection3Stack_PropertyChanged;
            QuestionSection4Stack.PropertyChanged += QuestionSection4Stack_PropertyChanged;
            txtUserAge.Unfocused += TxtUserAge_Unfocused;
            QuestionnaireSaveButton.PropertyChanged += QuestionnaireSaveButton_PropertyChanged;

            // Each delegate runs when the user lets go of the slider, so the command runs once per
            // drag and not on every value change.
            slider1_2.StopTrackingTouchEvent = Slider1_2StopTracking;
            slider2_3.StopTrackingTouchEvent = Slider2_3StopTracking;
            slider2_5.StopTrackingTouchEvent = Slider2_5StopTracking;
        }

        private void TxtUserAge_Unfocused(object sender, FocusEventArgs e)
        {
            // vm is set from the current BindingContext on every call, so the field always matches
            // the bound view model at the moment of the event.
            vm = (BindingContext as QuestionnaireViewModel);
            vm.UserAgeUnfocusedCommand.Execute(null);
        }

        private void Slider1_2StopTracking()
        {
            vm = (BindingContext as QuestionnaireViewModel);
            vm.Slider1_2StopTrackingCommand.Execute(null);
        }

        private void Slider2_3StopTracking()
        {
            vm = (BindingContext as QuestionnaireViewModel);
            vm.Slider2_3StopTrackingCommand.Execute(null);
        }

        private void Slider2_5StopTracking()
        {
            vm = (BindingContext as QuestionnaireViewModel);
            vm.Slider2_5StopTrackingCommand.Execute(null);
        }

        private void QuestionnaireSaveButton_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsVisible" && QuestionnaireSaveButton.IsVisible)
            {
                // The work is posted to the main thread, and the 100 ms wait comes before Height
                // is read and the scroll happens.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await System.Threading.Tasks.Task.Delay(100);
                    // The target is 100 units past the bottom of mainGrid, so for a Height of 1200
                    // it scrolls to 1300, and the jump is not animated.
                    await scrollview.ScrollToAsync(0, mainGrid.Height + 100, false);
                });
            }
        }

        void QuestionSection2Stack_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsVisible" && QuestionSection2Stack.IsVisible)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await System.Threading.Tasks.Task.Delay(100);
                    // The view scrolls to 60 units above the top of the section, so a Y of 800
                    // gives 740 and leaves a small margin above it.
                    await scrollview.ScrollToAsync(0, QuestionSection2Stack.Y - 60 , false);
                });
            }
        }

        void QuestionSection3Stack_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsVisible" && QuestionSection3Stack.IsVisible)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await System.Threading.Tasks.Task.Delay(100);
                    await scrollview.ScrollToAsync(0, QuestionSection3Stack.Y - 60 , false);
                });
            }
        }
        void QuestionSection4Stack_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsVisible" && QuestionSection4Stack.IsVisible)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await System.Threading.Tasks.Task.Delay(100);
                    await scrollview.ScrollToAsync(0, QuestionSection4Stack.Y - 60, false);
                });
            }
        }


        public string GetRegionName()
        {
            // "Detail" tells the region service which region this view goes into.
            return "Detail";
        }

        protected override bool OnBackButtonPressed()
        {
            vm = (BindingContext as QuestionnaireViewModel);
            vm.Previous();
            // Returning true marks the back press as handled, so the platform does not pop the
            // page itself and navigation is left to Previous.
            return true;
        }
	}
}
