/*
 * Runs a fixed eight-stage sequence of view models keyed 0 to 7, showing one at a time and moving
 * between them in response to ChoreographyMessage traffic. Each LoadStage call subscribes a new
 * handler tagged with a fresh Guid, hands that Guid and the shared ResultModel to the stage it
 * shows, and reacts only to messages carrying that Guid. Next, Back and Reset mostly unsubscribe
 * and then move the static stage counter through incrementStage, decrementStage or resetStage,
 * each of which calls LoadStage again. Next on the last stage builds the result handler and gives
 * it the questionnaire data. Back on stage 0 leaves the sequence.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using SOLTENOR.Plugin.Messenger;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.RalvaRix
{
	public class RalvaRixController : IRalvaRixController, IBasicDashboardStart, IThirdPartyEntryPoint
	{
		SOLTENORSubscriptionToken _choreographyToken;

		IResultHandler resultHandler;
		IPMFInfoLoaderService _infoLoader;
		ILanguageProvider languageProvider;
		IKeyStore keystore;

		/// <summary>
		/// Static, so every controller instance shares it; each constructor sets it back to 0.
		/// </summary>
		public static int stage { get; set; }
		/// <summary>
		/// Static and carried across stages: each ShowUIStage receives it, and any message with a
		/// non-null Model replaces it.
		/// </summary>
		public static LateralFlowTestInterpretedResult ResultModel { get; set; }
		private List<iUIStage> UIStages { get; set; }
		private INDXMessenger _messenger { get; set; }
		private ITestType SelectedTestType { get; set; }

		private Dictionary<int, iUIStage> UIStageDictionary { get; set; }

		/// <summary>
		/// Keystore key whose stored string is parsed as a bool in the Next handler; when present
		/// and false while on stage 4, navigation jumps to stage 6.
		/// </summary>
		private string timerRunningKey = "NORROLIX_TIMER_RUNNING_KEY";

		public RalvaRixController()
		{
			stage = 0;

			_messenger = Soltenor.Resolve<INDXMessenger>();

			languageProvider = Soltenor.Resolve<ILanguageProvider>();
			keystore = Soltenor.ResolveFirst<IKeyStore>();

			UIStageDictionary = InitialiseUIPages();

		}

		/// <summary>
		/// The Next handler compares entries by position with ElementAt, so entries are added in
		/// key order 0 to 7 to keep position and key in step. Stage 4 is the view model of the
		/// resolved IQuestionnaire.
		/// </summary>
		private Dictionary<int, iUIStage> InitialiseUIPages()
		{
			Dictionary<int, iUIStage> newDict = new Dictionary<int, iUIStage>();

			iUIStage preTestPage = new InstructionIntroViewModel();
			iUIStage carouselInstructionsPage = new InstructionCarouselViewModel();
			iUIStage timerPage = new TimerViewModel();
			iUIStage questionIntroPage = new QuestionsIntroViewModel();
			iUIStage questionnairePage = Soltenor.ResolveFirst<IQuestionnaire>().ViewModel;
			iUIStage timerExpiringPage = new TimerExpiringViewModel();
			iUIStage testConfirmationPage = new TestConfirmationViewModel();
			iUIStage readerInstructionsPage = new ReaderInstructionsViewModel();

			newDict.Add(0, preTestPage);
			newDict.Add(1, carouselInstructionsPage);
			newDict.Add(2, timerPage);
			newDict.Add(3, questionIntroPage);
			newDict.Add(4, questionnairePage);
			newDict.Add(5, timerExpiringPage);
			newDict.Add(6, testConfirmationPage);
			newDict.Add(7, readerInstructionsPage);

			return newDict;
		}

		public void Start()
		{
			stage = 0;

			LoadStage(stage);
		}

		public void StartAtStage(int stageToLoad)
		{
			stage = stageToLoad;

			LoadStage(stage);
		}


		private void LoadStage(int stageToLoad)
		{
			// Clearing the token first means the null check below always passes, so every load
			// makes a new subscription.
			_choreographyToken = null;
			// A new id for every load: the shown stage gets it, and messages carrying an earlier
			// stage's id are ignored.
			var choreographyMessageID = Guid.NewGuid();

			//Load view, sub to the messenger
			if (_choreographyToken == null) { _choreographyToken = _messenger.Subscribe<ChoreographyMessage>(obj =>
			{
				//Only care bout my messages
				if (obj.MessageID == choreographyMessageID)
				{
					//Make sure that the model is loaded
					if (obj.Model != null)
						ResultModel = obj.Model;

					switch (obj.NavigationState)
					{
						case NavigationState.Next:
							// Compares the current entry with the entry at Count-1, which is 7, so
							// Next on stage 7 finishes instead of advancing.
							if (UIStageDictionary.ElementAt(stage).Equals(UIStageDictionary.ElementAt(UIStageDictionary.Count-1)))
							{
								//If final element / last stage, finish!
								finishChoreography();
							}
							else
							{
								//Check for the timer running flag. Needed if the app has been backgrounded
								if (keystore.HasKey(timerRunningKey))
								{
									bool timerRunning = bool.Parse(keystore.GetKey(timerRunningKey));
									// Example: on stage 4 with the stored flag "False", Next loads
									// stage 6 directly and stage 5 is skipped.
									if (UIStageDictionary.ElementAt(stage).Equals(UIStageDictionary.ElementAt(4)) && (!timerRunning))
									{
										stage = 6;
										LoadStage(stage);
										return;
									}
								}

								// Leaving stage 3, ResultModel is replaced by a new model from the
								// resolved factory before stage 4 is shown.
								if (stage == 3)
								{
									ResultModel = Soltenor.ResolveFirst<IResultModelFactory<ApplicationResultModel>>().GetModel();
								}

								//if not final element, increment
								_messenger.Unsubscribe<ChoreographyMessage>(_choreographyToken);
								_choreographyToken = null;
								incrementStage();
							}
							break;

						case NavigationState.Back:
							if (stage == 0)
							{
								var thirdPartyHelper = Soltenor.Resolve<IThirdPartyWrapperHelperService>();

								if (thirdPartyHelper.IsWrapperSession)
								{
									//Return to the third party wrapper
									thirdPartyHelper.ReturnToThirdParty(AuthenticationStatus.CancelledByUser, new Dictionary<string, string>());
									return;
								}
								else
								{
									//Getting the dashboard choice from the resources so the matching dashboard is opened
									var resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();
									// With the default "Panel", the plugin requested by name is
									// "PanelDashboard".
									string dashboardName = resourceProxy.GetResource<string>("DashboardChoice", "Panel");
									dashboardName += "Dashboard";

									//Bring the user back to the main panel
									Soltenor.Resolve<IPluginFactoryGeneric>().CreateByNameOrDefault<IBasicDashboardStart>(dashboardName).Start();
									return;
								}
							}

							else if (stage >= 2)
							{
								//Ask the user whether to restart from the first stage
								Device.BeginInvokeOnMainThread(async () =>
								{
									if (await Application.Current.MainPage.DisplayAlert(ChoreographyReturnAlertTitle,
									 ChoreographyReturnAlertMessage,
									 ChoreographyReturnAlertYesButton,
									 ChoreographyReturnAlertNoButton))
										resetStage();
								});
								// The subscription stays active and the stage is unchanged unless
								// the user confirms, in which case resetStage reloads stage 0.
								return;
							}

							// Only stage 1 gets here, because stage 0 and stages 2 and above
							// return above, so Back from stage 1 goes to stage 0.
							_messenger.Unsubscribe<ChoreographyMessage>(_choreographyToken);
							_choreographyToken = null;
							decrementStage();

							break;

						case NavigationState.Reset:
							_messenger.Unsubscribe<ChoreographyMessage>(_choreographyToken);
							_choreographyToken = null;
							resetStage();
							break;
					}
				}
			},
			SOLTENORReference.Weak,
			null);
			}
		
			UIStageDictionary[stageToLoad].ShowUIStage(choreographyMessageID, ResultModel);
		}

		/// <summary>
		/// resultHandler is null until SetUpTest assigns it, so it must run first; only the two
		/// questionnaire fields of ResultModel are copied into the new model.
		/// </summary>
		void finishChoreography()
		{
			SetUpTest();

			ApplicationResultModel model = new ApplicationResultModel();
			model.QuestionnaireData = ResultModel.QuestionnaireData;
			model.QuestionnaireDataJson = ResultModel.QuestionnaireDataJson;

			resultHandler.GetNewResult(model);
		}

		#region Results Handling

		void SetUpTest()
		{
			// The handler is created from its full type name through the factory, not by resolving
			// the contract.
			IResultHandler rh = new GenericFactory().Create<IResultHandler>("SOLTENOR.Plugin.LateralFlowResultHandler.LateralFlowResultHandler");

			//Load testConfigurtion file
			_infoLoader = Soltenor.Resolve<IPMFInfoLoaderService>();
			_infoLoader.LoadMultiTestFile();


			string testName = SOLTENOR.PluginFramework.Soltenor.ResolveFirst<SOLTENOR.PluginFramework.BaseContracts.IResourceProxy>().GetResource<string>("NorroLixTestName", "NorroLix");
			var testTypes = _infoLoader.LoadMultiTestFile();
			// First throws InvalidOperationException when no loaded test has the configured name,
			// which is read from "NorroLixTestName" and defaults to "NorroLix".
			SelectedTestType = testTypes.First(x => x.TestName == testName);

			_infoLoader.LoadTestConfiguration(SelectedTestType, rh);

			// Stored only after the test configuration has been loaded into the handler.
			resultHandler = rh;
		}

		#endregion

		#region Choreography Traffic

		void incrementStage()
		{
			stage++;

			LoadStage(stage);
		}

		void decrementStage()
		{
			stage--;

			LoadStage(stage);
		}

		void resetStage()
		{
			stage = 0;

			LoadStage(stage);
		}

		#endregion

		#region IThirdParty Implementation

		/// <summary>
		/// A third-party entry starts at stage 0, the same as Start.
		/// </summary>
		public void OpenAtEntryPoint()
		{
			Start();
		}

		#endregion

		#region IChoreography Strings

		/// <summary>
		/// These alert strings resolve the language provider on each read rather than using the
		/// languageProvider field.
		/// </summary>
		public string ChoreographyReturnAlertTitle
		{
			get { return Soltenor.Resolve<ILanguageProvider>().GetText("CHOREOGRAPHY_RETURN_ALERT_TITLE"); }
		}
		public string ChoreographyReturnAlertMessage
		{
			get { return Soltenor.Resolve<ILanguageProvider>().GetText("CHOREOGRAPHY_RETURN_ALERT_MESSAGE"); }
		}

		public string ChoreographyReturnAlertYesButton
		{
			get { return Soltenor.Resolve<ILanguageProvider>().GetText("CHOREOGRAPHY_RETURN_ALERT_YESBUTTON"); }
		}
		public string ChoreographyReturnAlertNoButton
		{
			get { return Soltenor.Resolve<ILanguageProvider>().GetText("CHOREOGRAPHY_RETURN_ALERT_NOBUTTON"); }
		}

		#endregion
	}
}
