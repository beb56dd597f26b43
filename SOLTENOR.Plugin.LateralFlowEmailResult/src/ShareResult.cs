/*
 * Builds and sends a share message for a test result. The body comes either from a resolved email
 * package's key/value entries or from the result's interpretations rendered through a localized
 * line format, and a localized ending follows in both cases. Entries whose keys contain "image"
 * are decoded from Base64 and written as numbered .jpg files when the image resource flag is on. A
 * stored address becomes the recipient only when email entry is enabled and the address is
 * non-empty. When the CSV flag is on, a CSV file is written and attached next to any images before
 * the device communication agent sends the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using Xamarin.Forms;
using System.IO;

namespace SOLTENOR.Plugin.LateralFlowEmailResult
{
    /// <summary>
    /// import interface and implement
    /// </summary>
    /// <remarks>
    /// <list type="bullet">
    /// <item>how to share an OLA test result </item>
    /// </list>
    /// </remarks>
    public class ShareResult : SOLTENORPluginClass, IShareResult<ApplicationResultModel>
    {
        /// <summary>
        /// Share the specified result.
        /// </summary>
        /// <param name="result">Result.</param>
        void IShareResult<ApplicationResultModel>.Share(ApplicationResultModel result)
        {
            var languageProvider = Soltenor.Resolve<ILanguageProvider>();
            var resources = Soltenor.ResolveFirst<IResourceProxy>();
            string subject = languageProvider.GetText("SHARE_EMAIL_TEMPLATE_SUBJECT");
            string message = languageProvider.GetText("SHARE_EMAIL_TEMPLATE_MESSAGE");
            // Stays empty unless a stored address passes the check further down.
            string emailString = string.Empty;
            string body = string.Empty;
            string strFilePath = string.Empty;
            // Gathers the written image paths and, with the CSV option on, the CSV path; the list
            // is later passed as the attachments.
            List<string> strFilePaths = new List<string>();
            if (Soltenor.CanResolve<IEmailDTOPackage>())
            {
                // Each value is either body text or, when its key contains "image", Base64 image
                // data; entries are handled in the dictionary's enumeration order.
                Dictionary<string, string> mailDTOs= Soltenor.ResolveFirst<IEmailDTOPackage>().passEmail(result);
                bool includeImage = resources.GetResource<bool>("DoesResultShareIncludeImage", false);
                // Counts only images actually written, so numbering starts at 1: the first becomes
                // the localized prefix plus "1.jpg", the second the prefix plus "2.jpg".
                int imageIndex = 0;
                foreach (KeyValuePair<string, string> item in mailDTOs)
                {
                    // Image entries never reach the body; with includeImage off they are dropped
                    // entirely.
                    if (item.Key.Contains("image")) 
                    {
                        if (includeImage) 
                        {
                            string fileName = languageProvider.GetText("SHARE_EMAIL_PICTURE_FILE") + (imageIndex + 1) + ".jpg";
                            imageIndex++;
                            string byteData = item.Value;
                            // A value that is not valid Base64 throws FormatException here, which
                            // ends the whole share.
                            byte[] imageBytes = Convert.FromBase64String(byteData);
                            ImageSource.FromStream(() => new MemoryStream(imageBytes));
                            strFilePath = Soltenor.Resolve<IDocumentsPathSourceService>().GetPublicFilePath(fileName);
                            Soltenor.Resolve<IFileService>().WriteAllBytes(strFilePath, imageBytes);
                            strFilePaths.Add(strFilePath);
                        }
                    } 
                    else
                     body = body + item.Value + " \n \n";
                }
            }
            else{
                // Without an email package, the body opens with the template message.
                body = message + "\n \n";
                string interpretationFormat = languageProvider.GetText("SHARE_EMAIL_TEMPLATE_INTREPRETATION_LINE");
                foreach (var interpretation in result.Interpretations)
                {
                    // The classification value is itself used as a text key, so the body shows its
                    // localized label.
                    string classStr = languageProvider.GetText(interpretation.Classification);
                    // The name fills placeholder {0} and the localized classification fills {1}.
                    body = body +
                        string.Format(interpretationFormat, interpretation.Name, classStr) + " \n \n";
                }
            }
            body = body + languageProvider.GetText("SHARE_EMAIL_TEMPLATE_ENDING");



            //Resolve collection service
            bool hasEnabledCollection = Soltenor.ResolveFirst<IResourceProxy>()
                                               .GetResource<bool>("EmailEntryEnabled", false);
            string storedEmail = Soltenor.ResolveFirst<IKeyStore>().GetKey("emailID");
            // With the feature off, or with a null or empty stored value, the recipient stays
            // empty.
            bool condition = hasEnabledCollection && storedEmail != string.Empty && storedEmail != null;
            if (condition) //Check if entry mode has been reached
            {
                emailString = storedEmail;
            }

            IDeviceCommunicationAgent deviceCommunicationAgent = Soltenor.ResolveFirst<IDeviceCommunicationAgent>();

                // With the CSV option on, a sheet is always attached next to any image files; with
                // it off, only images written above are attached.
                if (resources.GetResource<bool>("DoesResultShareIncludeCSV", false))
                {
                    IResultToCSVManager csvManager;
                    // A registered CSV manager writes its own file and exposes its path; otherwise
                    // a CSV is built here from the result converted to a DTO.
                    if (Soltenor.TryResolveFirst(out csvManager))
                    {
                        csvManager.WriteShareResultCSVFile(result);
                        strFilePaths.Add(csvManager.ShareResultCSVFilePath);
                        // The attachment flag is true because the list now holds at least the CSV
                        // path.
                        deviceCommunicationAgent.EmailOrSMS(emailString, null, subject, body, false, true, strFilePaths);
                    }
                    else
                    {
                      string fileName = languageProvider.GetText("SHARE_EMAIL_FILENAME") + ".csv";
                      LateralFlowTestResultDTO testResult = new LateralFlowTestResultDTOConverter().ToDTO(result);
                      string csv = Soltenor.Resolve<IModelToCsvService>().ModelToCsv(testResult);
                      // The localized file name is turned into a public path, and the text written
                      // there is attached.
                      string strPath = Soltenor.Resolve<IDocumentsPathSourceService>().GetPublicFilePath(fileName);
                      Soltenor.Resolve<IFileService>().WriteAllText(strPath, csv);
                      strFilePaths.Add(strPath);
                      deviceCommunicationAgent.EmailOrSMS(emailString, null, subject, body, false, true, strFilePaths);

                    }
                }
                else
                {
                    // Only image files, if any, are attached here.
                    deviceCommunicationAgent.EmailOrSMS(emailString, null, subject, body, false, strFilePaths.Count > 0, strFilePaths.Count > 0 ? strFilePaths : null);
                }


        }

        /// <summary>
        /// Display text
        /// </summary>
        public string ShareType
        {
            // The private setter limits assignment to this class, and Share never sets it.
            get;
            private set;
        }

        /// <summary>
        /// Source of an image that is displayed to the user
        /// </summary>
        public ImageSource ShareIcon
        {
            // Like ShareType, this can be set only inside this class and is not set by Share.
            get;
            private set;
        }
    }
}
