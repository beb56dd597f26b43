/*
 * Builds an instruction carousel in which each slide gets a row of small round indicator buttons,
 * with that slide's own position shown in gray and all the others in white. The next and back
 * handlers move CurrentPage one step within the bounds of Children. Both back paths are routed to
 * the view model's Previous. The page reports "Detail" as its region name.
 */
using System;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.RalvaRix
{
    public partial class InstructionCarouselPage : SOLTENORCarouselPage, IRegionView
    {
        ILanguageProvider languageProvider;
        IResourceProxy resourceProxy;

        public InstructionCarouselPage()
        {
            InitializeComponent();

            languageProvider = Soltenor.Resolve<ILanguageProvider>();
            resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();

            // Runs once per slide after InitializeComponent, so the XAML must hold stacks named
            // PageIndicator1 to PageIndicatorN; three slides give three stacks of three buttons
            // each.
            for (int i = 0; i < Children.Count; i++)
            {
                GenerateButtons(i);
            }

            EnableBackButtonOverride = true;
            // The custom back action goes through the same override as the hardware back button,
            // so both reach Previous.
            CustomBackButtonAction = (() =>
            {
                OnBackButtonPressed();
            });
        }

        void GenerateButtons(int curSlideIndex)
        {
            //Create button for each page 
            for (int i = 0; i < Children.Count; i++)
            {
                // The name comes from curSlideIndex, not i, so every button for slide 0 goes into
                // PageIndicator1.
                var stackName = $"PageIndicator{curSlideIndex + 1}";
                StackLayout pageStack = this.FindByName<StackLayout>(stackName);

                // Only the position matching this slide is filled gray.
                if (i != curSlideIndex)
                {
                    Button button = new Button();

                    button.HeightRequest = 10;
                    button.WidthRequest = 10;
                    button.BorderRadius = 5;
                    button.BorderWidth = 0.5;
                    button.BorderColor = Color.Gray;
                    button.BackgroundColor = Color.White;
                    pageStack.Children.Add(button);
                }
                else
                {
                    Button button = new Button();

                    button.HeightRequest = 10;
                    button.WidthRequest = 10;
                    button.BorderRadius = 5;
                    button.BorderWidth = 0.5;
                    button.BorderColor = Color.Gray;
                    button.BackgroundColor = Color.Gray;
                    pageStack.Children.Add(button);
                }
            }
        }


        void NextPageButton_Clicked(object sender, EventArgs e)
        {
            int count = Children.Count;

            if (count > 1)
            {
                var currIndex = Children.IndexOf(CurrentPage);

                // On the last slide nothing changes; with four slides, index 3 plus 1 is not less
                // than 4.
                if (currIndex + 1 < count)
                {
                    CurrentPage = Children[currIndex + 1];
                }
            }
        }

        void BackPageButton_Clicked(object sender, EventArgs e)
        {

            if (Children.Count > 1)
            {
                var currIndex = Children.IndexOf(CurrentPage);

                // On the first slide the index would be -1, so nothing changes.
                if (currIndex - 1 >= 0)
                {
                    CurrentPage = Children[currIndex - 1];
                }
            }
        }

        public string GetRegionName()
        {
            return "Detail";
        }

        /// <summary>
        /// Returning true marks the press as handled after Previous is called.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            (BindingContext as InstructionCarouselViewModel).Previous();

            return true;
        }
    }
}
