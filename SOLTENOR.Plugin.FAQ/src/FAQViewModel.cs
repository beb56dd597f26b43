/*
 * Supplies the FAQ screen's localized texts: a title, plus a heading and a question for each of
 * five entries. Every getter reads its text from the language provider by a fixed key each time it
 * is accessed, so no text is cached in the view model.
 */
using MvvmCross.Core.ViewModels;
using SOLTENOR.Plugin.Messenger;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.FAQ
{
	public class FAQViewModel : MvxViewModel
	{
		/// <summary>
		/// Resolved once in the constructor and shared by every getter below.
		/// </summary>
		private ILanguageProvider langProvider;

		public FAQViewModel()
		{
            langProvider = Soltenor.Resolve<ILanguageProvider>();
		}

        /// <summary>
        /// No change notification is raised for these properties; their values only change if the
        /// provider returns different text for the same key.
        /// </summary>
        public string FAQ_Title
        {
			get
			{
				return langProvider.GetText("FAQ_TITLE");
			}
        }
        /// <summary>
        /// Entries are numbered 1 to 5, and each one is a Heading/Question pair whose keys follow
        /// the FAQ_n_HEADING and FAQ_n_QUESTION pattern.
        /// </summary>
        public string FAQ1Heading
        {
            get
            {
				return langProvider.GetText("FAQ_1_HEADING");
            }
        }
        public string FAQ1Question
        {
            get
            {
                return langProvider.GetText("FAQ_1_QUESTION");
            }
        }
        public string FAQ2Heading
        {
            get
            {
                return langProvider.GetText("FAQ_2_HEADING");
            }
        }
        public string FAQ2Question
        {
            get
            {
                return langProvider.GetText("FAQ_2_QUESTION");
            }
        }
        public string FAQ3Heading
        {
            get
            {
                return langProvider.GetText("FAQ_3_HEADING");
            }
        }
        public string FAQ3Question
        {
            get
            {
                return langProvider.GetText("FAQ_3_QUESTION");
            }
        }
        public string FAQ4Heading
        {
            get
            {
                return langProvider.GetText("FAQ_4_HEADING");
            }
        }
        public string FAQ4Question
        {
            get
            {
                return langProvider.GetText("FAQ_4_QUESTION");
            }
        }
        public string FAQ5Heading
        {
            get
            {
                return langProvider.GetText("FAQ_5_HEADING");
            }
        }
        public string FAQ5Question
        {
            get
            {
                return langProvider.GetText("FAQ_5_QUESTION");
            }
        }

    }
}
