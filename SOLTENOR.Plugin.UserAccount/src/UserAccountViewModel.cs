/*
 * Backs the user account page by exposing the current user's profile and a localized caption for
 * each field. The language provider is resolved once at construction, and every caption getter
 * asks it again on each read. The profile is fetched from the first IUserTypeManager on first
 * access and kept after that.
 */
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.Plugin.UserAccount
{
    public class UserAccountViewModel : SOLTENORPluginViewModel
    {
        private ILanguageProvider langProvider;
        private UserProfile _profile;



        public UserAccountViewModel()
        {
            langProvider = Soltenor.Resolve<ILanguageProvider>();
        }
        public UserProfile Profile
        {
            // The first non-null result is cached, so later changes in the manager are not seen. A
            // null profile is looked up again on the next read.
            get { return _profile ?? (_profile = Soltenor.ResolveFirst<IUserTypeManager>().UserProfile); }
        }
        public string PageTitle
        {
            get { return langProvider.GetText("USER_ACCOUNT_PAGE_TITLE"); }
        }

        public string FamilyNameTitle
        {
            get { return langProvider.GetText("USER_ACCOUNT_FAMILYNAME_TITLE"); }
        }

        public string UserTitle_Title
        {
            get { return langProvider.GetText("USER_ACCOUNT_USERTITLE_TITLE"); }
        }

        public string GivenNameTitle
        {
            get { return langProvider.GetText("USER_ACCOUNT_GIVENNAME_TITLE"); }
        }

        public string EmailTitle
        {
            get { return langProvider.GetText("USER_ACCOUNT_EMAIL_TITLE"); }
        }

        public string SexTitle
        {
            get { return langProvider.GetText("USER_ACCOUNT_SEX_TITLE"); }
        }

        public string DOB_Title
        {
            get { return langProvider.GetText("USER_ACCOUNT_DOB_TITLE"); }
        }

        public string CountryTitle
        {
            get { return langProvider.GetText("USER_ACCOUNT_COUNTRY_TITLE"); }
        }

        public string SkinTitle
        {
            get { return langProvider.GetText("USER_ACCOUNT_SKIN_TITLE"); }
        }
    }
}
