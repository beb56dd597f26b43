/*
 * Fills a page of 25 question-and-answer label pairs with localized text, using a language
 * provider taken from the plugin framework's container. The constructor runs in a fixed order: it
 * resolves the provider, builds the XAML tree, then assigns each label its text by key. Answers 2,
 * 4 and 18 are unescaped before display. GetRegionName always reports the Detail region.
 */
using System.CodeDom.Compiler;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace NorroLix.Core
{
	public partial class FAQPage : ContentPage, IRegionView, INavigationRoot
	{
        /// <summary>
        /// Set once in the constructor and used only there, so later language changes do not
        /// refresh the labels.
        /// </summary>
        ILanguageProvider _langProvider;

		public FAQPage()
		{
            _langProvider = Soltenor.Resolve<ILanguageProvider>();

			// Creates the named labels from XAML. Assigning any Text before this call would
			// dereference fields that are still null.
			InitializeComponent();

            // Keys follow the pattern FAQ_n_QUESTION for n from 1 to 25. Adding an entry needs a
            // matching label in the XAML, a key in each language's texts and an assignment here.
            FAQQuestion1Label.Text = _langProvider.GetText("FAQ_1_QUESTION");
            FAQQuestion2Label.Text = _langProvider.GetText("FAQ_2_QUESTION");
            FAQQuestion3Label.Text = _langProvider.GetText("FAQ_3_QUESTION");
            FAQQuestion4Label.Text = _langProvider.GetText("FAQ_4_QUESTION");
            FAQQuestion5Label.Text = _langProvider.GetText("FAQ_5_QUESTION");
            FAQQuestion6Label.Text = _langProvider.GetText("FAQ_6_QUESTION");
            FAQQuestion7Label.Text = _langProvider.GetText("FAQ_7_QUESTION");
            FAQQuestion8Label.Text = _langProvider.GetText("FAQ_8_QUESTION");
            FAQQuestion9Label.Text = _langProvider.GetText("FAQ_9_QUESTION");
            FAQQuestion10Label.Text = _langProvider.GetText("FAQ_10_QUESTION");
            FAQQuestion11Label.Text = _langProvider.GetText("FAQ_11_QUESTION");
            FAQQuestion12Label.Text = _langProvider.GetText("FAQ_12_QUESTION");
            FAQQuestion13Label.Text = _langProvider.GetText("FAQ_13_QUESTION");
            FAQQuestion14Label.Text = _langProvider.GetText("FAQ_14_QUESTION");
            FAQQuestion15Label.Text = _langProvider.GetText("FAQ_15_QUESTION");
            FAQQuestion16Label.Text = _langProvider.GetText("FAQ_16_QUESTION");
            FAQQuestion17Label.Text = _langProvider.GetText("FAQ_17_QUESTION");
            FAQQuestion18Label.Text = _langProvider.GetText("FAQ_18_QUESTION");
            FAQQuestion19Label.Text = _langProvider.GetText("FAQ_19_QUESTION");
            FAQQuestion20Label.Text = _langProvider.GetText("FAQ_20_QUESTION");
            FAQQuestion21Label.Text = _langProvider.GetText("FAQ_21_QUESTION");
            FAQQuestion22Label.Text = _langProvider.GetText("FAQ_22_QUESTION");
            FAQQuestion23Label.Text = _langProvider.GetText("FAQ_23_QUESTION");
            FAQQuestion24Label.Text = _langProvider.GetText("FAQ_24_QUESTION");
            FAQQuestion25Label.Text = _langProvider.GetText("FAQ_25_QUESTION");

            // Most answers are shown exactly as the provider returns them. A literal backslash-n
            // in these strings would display as two characters, not as a line break.
            FAQAnswer1Label.Text = _langProvider.GetText("FAQ_1_ANSWER");
            // Regex.Unescape turns escape sequences written in the stored text into real
            // characters. For example, the text "Step 1\nStep 2" with a literal backslash becomes
            // two lines. A null result from the provider would throw here.
            FAQAnswer2Label.Text = Regex.Unescape(_langProvider.GetText("FAQ_2_ANSWER"));
            FAQAnswer3Label.Text = _langProvider.GetText("FAQ_3_ANSWER");
            FAQAnswer4Label.Text = Regex.Unescape(_langProvider.GetText("FAQ_4_ANSWER"));
            FAQAnswer5Label.Text = _langProvider.GetText("FAQ_5_ANSWER");
            FAQAnswer6Label.Text = _langProvider.GetText("FAQ_6_ANSWER");
            FAQAnswer7Label.Text = _langProvider.GetText("FAQ_7_ANSWER");
            FAQAnswer8Label.Text = _langProvider.GetText("FAQ_8_ANSWER");
            FAQAnswer9Label.Text = _langProvider.GetText("FAQ_9_ANSWER");
            FAQAnswer10Label.Text = _langProvider.GetText("FAQ_10_ANSWER");
            FAQAnswer11Label.Text = _langProvider.GetText("FAQ_11_ANSWER");
            FAQAnswer12Label.Text = _langProvider.GetText("FAQ_12_ANSWER");
            FAQAnswer13Label.Text = _langProvider.GetText("FAQ_13_ANSWER");
            FAQAnswer14Label.Text = _langProvider.GetText("FAQ_14_ANSWER");
            FAQAnswer15Label.Text = _langProvider.GetText("FAQ_15_ANSWER");
            FAQAnswer16Label.Text = _langProvider.GetText("FAQ_16_ANSWER");
            FAQAnswer17Label.Text = _langProvider.GetText("FAQ_17_ANSWER");
            // Same unescaping as answers 2 and 4. Only these three keys are expected to carry
            // escape sequences.
            FAQAnswer18Label.Text = Regex.Unescape(_langProvider.GetText("FAQ_18_ANSWER"));
            FAQAnswer19Label.Text = _langProvider.GetText("FAQ_19_ANSWER");
            FAQAnswer20Label.Text = _langProvider.GetText("FAQ_20_ANSWER");
            FAQAnswer21Label.Text = _langProvider.GetText("FAQ_21_ANSWER");
            FAQAnswer22Label.Text = _langProvider.GetText("FAQ_22_ANSWER");
            FAQAnswer23Label.Text = _langProvider.GetText("FAQ_23_ANSWER");
            FAQAnswer24Label.Text = _langProvider.GetText("FAQ_24_ANSWER");
            FAQAnswer25Label.Text = _langProvider.GetText("FAQ_25_ANSWER");
		}

        /// <summary>
        /// Returns a constant, so this page is always placed in the Detail region whatever its
        /// state.
        /// </summary>
        public string GetRegionName()
        {
            return RegionConstants.Detail;
        }
	}
}
