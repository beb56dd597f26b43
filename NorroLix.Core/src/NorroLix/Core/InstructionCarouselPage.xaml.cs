/*
 * Shows instruction pages in a carousel, with a row of page-indicator dots on each page and
 * handlers that step to the next or previous page. After InitializeComponent, the constructor
 * calls GenerateButtons once per child page. Each call fills that page's "PageIndicator{n}"
 * StackLayout with one small button per page, filling the button at the page's own position gray
 * and the others white. The size and border values are chosen per platform and kept in fields
 * shared by these calls.
 */
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorroLix.Core
{
    /// <summary>
    /// A page for displaying Instructions for NorroLix
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstructionCarouselPage : SOLTENORCarouselPage, IRegionView
    {
        /// <summary>
        /// Language text provider for Instruction and Preparation Carousel pages
        /// </summary>
        private ILanguageProvider languageProvider;

        /// <summary>
        /// Provider for resource proxy which talks to backend and returns resource information
        /// </summary>
        private IResourceProxy resourceProxy;

        // Previous/Next Buttons Size & Style
        private double heightRequest;
        /// <summary>
        /// These fields are set again on every GenerateButtons call; on a platform other than
        /// Android or iOS they stay 0.
        /// </summary>
        private double widthRequest;
        private double borderWidth;
        private int borderRadius;
        /// <summary>
        ///  Instructions Carousel Page Constructor
        /// </summary>
        public InstructionCarouselPage()
        {
            InitializeComponent();
            languageProvider = Soltenor.Resolve<ILanguageProvider>();
            resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();
            // Must run after InitializeComponent, because the child pages and the named indicator
            // layouts only exist from then on.
            for (int i = 0; i < Children.Count; i++)
            {
                GenerateButtons(i);
            }
            EnableBackButtonOverride = true;
            CustomBackButtonAction = () =>
                {
                    OnBackButtonPressed();
                };
        }

        /// <summary>
        /// Generates Next and Back buttons for each ContentPage
        /// </summary>
        /// <param name="pageIndex">Integer representing ContentPage index</param>
        private void GenerateButtons(int pageIndex)
        {
            // Android gets 15×15 buttons with radius 8 and border 0.75; iOS gets 10×10 buttons
            // with radius 5 and border 0.5.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    heightRequest = 15;
                    break;
                case Device.iOS:
                    heightRequest = 10;
                    break;
            }
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    widthRequest = 15;
                    break;
                case Device.iOS:
                    widthRequest = 10;
                    break;
            }
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    borderRadius = 8;
                    break;
                case Device.iOS:
                    borderRadius = 5;
                    break;
            }
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    borderWidth = 0.75;
                    break;
                case Device.iOS:
                    borderWidth = 0.5;
                    break;
            }
            //Generate buttons for indexed page
            for (int i = 0; i < Children.Count; i++)
            {
                // The layout name is 1-based: pageIndex 0 looks up "PageIndicator1". If no element
                // has that name, the lookup gives null.
                var stackString = ("PageIndicator" + (pageIndex + 1));
                var stackLayoutForIndicators = this.FindByName<StackLayout>(stackString);
                // With three pages and pageIndex 1, the row reads white, gray, white, marking the
                // second page as current.
                if (i != pageIndex)
                {
                    var inactiveButton = new Button
                    {
                        HeightRequest = heightRequest,
                        WidthRequest = widthRequest,
                        BorderWidth = borderWidth,
                        BorderRadius = borderRadius,
                        BorderColor = Color.Gray,
                        BackgroundColor = Color.White
                    };
                    stackLayoutForIndicators.Children.Add(inactiveButton);
                }
                else
                {
                    var activeButton = new Button
                    {
                        HeightRequest = heightRequest,
                        WidthRequest = widthRequest,
                        BorderWidth = borderWidth,
                        BorderRadius = borderRadius,
                        BorderColor = Color.Gray,
                        BackgroundColor = Color.Gray
                    };
                    stackLayoutForIndicators.Children.Add(activeButton);
                }
            }
        }

        /// <summary>
        /// Navigate to next ContentPage in carousel
        /// </summary>
        private void NextPageButton_Clicked(object sender, EventArgs e)
        {
            var numberOfPages = Children.Count;
            // With zero or one page there is nowhere to move, so nothing happens.
            if (numberOfPages > 1)
            {
                var currentIndex = Children.IndexOf(CurrentPage);
                // On the last page the carousel stays put and does not wrap to the first page.
                if (currentIndex + 1 < numberOfPages)
                {
                    CurrentPage = Children[currentIndex + 1];
                }
            }
        }

        /// <summary>
        /// Navigate to previous ContentPage in carousel
        /// </summary>
        private void BackPageButton_Clicked(object sender, EventArgs e)
        {
            var numberOfPages = Children.Count;
            if (numberOfPages > 1)
            {
                var currentIndex = Children.IndexOf(CurrentPage);
                // On the first page the carousel stays put and does not wrap to the last page.
                if (currentIndex - 1 >= 0)
                {
                    CurrentPage = Children[currentIndex - 1];
                }
            }
        }

        /// <inheritdoc/>
        public string GetRegionName()
        {
            // Names the Detail region as the point where sub-views attach to this page.
            return RegionConstants.Detail;
        }
    }
}
