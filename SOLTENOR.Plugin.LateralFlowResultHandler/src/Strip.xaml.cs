/*
 * Shows one carousel page per test strip of a lateral flow result, with the strip image, its C
 * score, and the T score and T/C ratio of every T line on it. The view model in the binding
 * context supplies the strips. OnAppearing first grows the carousel to one page per strip, stores
 * it in Carousel, and then builds each page through RenderContentPage. Transparent buttons at the
 * left and right edges of each page step through Carousel, so it has to be set before any page is
 * rendered.
 */
using System;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;


namespace SOLTENOR.Plugin.LateralFlowResultHandler
{
    public partial class StripDetailPage : CarouselPage,IRegionView
    {
        
        public StripDetailPage()
        {
            Title = Soltenor.Resolve<ILanguageProvider>().GetText("RESULT_HANDLER_STRIP_PAGE_TITLE");
            InitializeComponent();
            // Starts the carousel with one blank page. OnAppearing counts this page as the first
            // strip's page and adds pages only for the remaining strips; RenderContentPage fills
            // it in later.
            LateralFlowResultHandlerCarousel.Children.Add(new ContentPage());

        }

        public string GetRegionName()
        {
            return "Detail";
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            var carousel = this.FindByName<CarouselPage>("LateralFlowResultHandlerCarousel");
            // Expects the binding context to be a StripDetailViewModel whose Init has already run;
            // otherwise viewModel or its Result is null and the next line throws.
            var viewModel = this.BindingContext as StripDetailViewModel;

            var numStrips = viewModel.Result.TestStrips.Count;

            // Adds pages until there is one per strip: i starts at the current page count minus
            // one and runs while it is below numStrips minus one. With one page and three strips
            // it runs for i 0 and 1, giving three pages with AutomationId suffixes 0 and 1 on the
            // added ones; with as many pages as strips, or more, it adds none.
            for (int i = carousel.Children.Count - 1; i < numStrips - 1; i++)
            {
                var page = new ContentPage { AutomationId = "StripDetailPage-ContentPage-StripDetailPage-" + i };
                carousel.Children.Add(page);
            }

            // The forward and back button handlers read the carousel through this property, so it
            // is set before any page with buttons is built.
            Carousel = carousel;

            // A page's position in the carousel is its strip index, so page k is built from
            // Strips[k].
            foreach (ContentPage page in carousel.Children)
            {
                RenderContentPage(carousel.Children.IndexOf(page), page);
            }

            // Each time the carousel itself appears, it goes back to the first strip and rebuilds
            // every page from the current view model.
            carousel.Appearing += (s, e) =>
            {
                Carousel.CurrentPage = Carousel.Children[0];

                foreach (ContentPage page in carousel.Children)
                {
                    RenderContentPage(carousel.Children.IndexOf(page), page);
                }
            };
        }

        public CarouselPage Carousel { get; set; }

        /// <summary>
        /// Replaces the page's content with a newly built layout for strip i and returns the same
        /// page. i must be a valid index into the view model's Strips, which Init fills from the
        /// same TestStrips list that OnAppearing counts.
        /// </summary>
        public ContentPage RenderContentPage(int i, ContentPage page)
        {
            var model = BindingContext as StripDetailViewModel;
            page.BackgroundColor = Color.Black;

            var layout = new RelativeLayout { AutomationId = "StripDetailPage-RelativeLayout-StripDetailOuterLayout" };

            var stackLayout = new StackLayout { AutomationId = "StripDetailPage-StackLayout-StripDetailInnerLayout", Orientation=StackOrientation.Vertical, BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill };

            // Labels are one-based: index 0 shows as Strip 1.
            var headerText = new Label { AutomationId = "StripDetailPage-Label-HeaderText", Text = "Strip " + (i + 1).ToString() };
            headerText.TextColor = Color.White;
            stackLayout.Children.Add(headerText);

            var stripLayout = new Grid { AutomationId = "StripDetailPage-Grid-ImageLyout", WidthRequest=20, HeightRequest=50};
            var stripImage = new Image { AutomationId = "StripDetailPage-Image-StripImage"};
            
            var imageConverter = new Base64ToImageSourceConverter();
            // The strip image arrives as a base64 string and is passed to the converter with no
            // target type, parameter or culture.
            stripImage.Source = (ImageSource)imageConverter.Convert(model.Strips[i].StripImageBase64, null, null, null);
            // Scale draws the image eight times larger around its centre, without changing its
            // 30-unit width request or the 20 by 50 grid that holds it.
            stripImage.Scale = 8;
            stripImage.WidthRequest = 30;
            stripImage.HorizontalOptions = LayoutOptions.Center;
            stripLayout.Children.Add(stripImage);
            stackLayout.Children.Add(stripLayout);

            var clineHeader = new Label { AutomationId = "StripDetailPage-Label-Cline", Text = "CScore", FontAttributes = FontAttributes.Bold };
            
            clineHeader.TextColor = Color.White;

            stackLayout.Children.Add(clineHeader);


            var clineText = new Label { AutomationId = "StripDetailPage-Label-ClineText", Text = model.Strips[i].CLine.CScore.ToString() };
            clineText.TextColor = Color.White;
            stackLayout.Children.Add(clineText);

            // Adds one block per T line below the C score, in list order and labelled from Tline
            // 1, each with a T score row and a TC ratio row.
            var numTLines = model.Strips[i].TLines.Count;
            for (int j = 0; j < numTLines; j++)
            {
                var tLine = new StackLayout { AutomationId = "StripDetailPage-StackLayout-TLineLayout-" + j, Orientation = StackOrientation.Vertical };

                
                var lineHeader = new Label { AutomationId = "StripDetailPage-Label-LineHeader-" + j, Text = "Tline " + (j + 1).ToString()};

                lineHeader.TextColor = Color.White;
                lineHeader.FontAttributes = FontAttributes.Bold;

                var tScoreStackLayout = new StackLayout { AutomationId = "StripDetailPage-StackLayout-TScoreLayout-" + j, Orientation = StackOrientation.Horizontal };
                var tLineHeader = new Label { AutomationId = "StripDetailPage-Label-TScoreHeader-" + j, Text = "TScore" };
                    
                tLineHeader.TextColor = Color.White;
                tScoreStackLayout.Children.Add(tLineHeader);

                var tLineScore = new Label { AutomationId = "StripDetailPage-Label-TScoreValue-" + j, Text = model.Strips[i].TLines[j].TScore.ToString() };
                tLineScore.TextColor = Color.White;
                tScoreStackLayout.Children.Add(tLineScore);


                var tRatioStackLayout = new StackLayout { AutomationId = "StripDetailPage-StackLayout-TCRatioLayout-" + j, Orientation = StackOrientation.Horizontal };
                var tRatioHeader = new Label { AutomationId = "StripDetailPage-Label-TCRatioHeader-" + j, Text = "TC Ratio" };
                    
                tRatioHeader.TextColor = Color.White;
                tRatioStackLayout.Children.Add(tRatioHeader);

                var tRatioScore = new Label { AutomationId = "StripDetailPage-Label-TCRatioValue-" + j, Text = model.Strips[i].TLines[j].TCRatio.ToString() };
                tRatioScore.TextColor = Color.White;
                tRatioStackLayout.Children.Add(tRatioScore);

                tLine.Children.Add(lineHeader);
                tLine.Children.Add(tScoreStackLayout);
                tLine.Children.Add(tRatioStackLayout);

                stackLayout.Children.Add(tLine);
            }
            // The text column fills the whole relative layout, from the origin to the parent's
            // full width and height, and the arrows and buttons added after it are drawn on top of
            // it.
            layout.Children.Add(stackLayout, Constraint.Constant(0), Constraint.Constant(0),
                        Constraint.RelativeToParent((parent) => { return parent.Width; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));



            var nextArrowImage = new Image { AutomationId = "StripDetailPage-Image-NextArrow" };
            var backArrowImage = new Image { AutomationId = "StripDetailPage-Image-BackArrow" };

            var forwardButton = new Button { AutomationId = "StripDetailPage-Button-ForwardButton", BackgroundColor = Color.Transparent, BorderColor = Color.Transparent };
            var backButton = new Button { AutomationId = "StripDetailPage-Button-BackButton", BackgroundColor = Color.Transparent, BorderColor = Color.Transparent };
            forwardButton.Clicked += ForwardButton_Clicked;
            backButton.Clicked += BackButton_Clicked;

            // The next arrow is placed at a fixed 50,50 with no size constraint. The back arrow
            // sits at the left edge, 45% of the page height down, as a square whose side is 10% of
            // the page height.
            layout.Children.Add(nextArrowImage, Constraint.Constant(50), Constraint.Constant(50));
            layout.Children.Add(backArrowImage, Constraint.Constant(0), Constraint.RelativeToParent((parent) => { return parent.Height * 0.45; }),
                        Constraint.RelativeToParent((parent) => { return parent.Height * 0.10; }),Constraint.RelativeToParent((parent) => { return parent.Height * 0.10; }));

            // Both buttons are invisible tap strips as tall as the page and 10% of its height
            // wide, at the right and left edges. For a 400 by 800 page each is 80 wide, and the
            // forward one starts at x 320.
            layout.Children.Add(forwardButton, Constraint.RelativeToParent((parent) => { return parent.Width - parent.Height * 0.10; }), Constraint.Constant(0), 
                        Constraint.RelativeToParent((parent) => { return parent.Height * 0.10; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));

            layout.Children.Add(backButton, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent((parent) => { return parent.Height * 0.10; }), Constraint.RelativeToParent((parent) => { return parent.Height; }));

            page.Content = layout;

            return page;
        }

        private void BackButton_Clicked(object sender, EventArgs e)
        {
            // On the first page there is no page before it, and the tap does nothing.
            var pos = Carousel.Children.IndexOf(Carousel.CurrentPage);
            if (pos > 0)
            {
                Carousel.CurrentPage = Carousel.Children[pos - 1];
            }
        }

        private void ForwardButton_Clicked(object sender, EventArgs e)
        {
            // On the last page there is no page after it, and the tap does nothing.
            var pos = Carousel.Children.IndexOf(Carousel.CurrentPage);
            if (pos < Carousel.Children.Count - 1)
            {
                Carousel.CurrentPage = Carousel.Children[pos + 1];
            }
        }


    }
}
