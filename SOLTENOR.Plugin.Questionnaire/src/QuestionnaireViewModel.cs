/*
 * Runs the four-section skin questionnaire screen and its countdown. Bound commands route each
 * tap, slider release or age entry to an action that sets the option flags, marks the question in
 * Answered, writes the tagged text into the static shared result through AddingToDictionary, and
 * calls AutoSectionOpening to open the next section and recompute AllAnswered. Init reads the
 * countdown's start time from the key store, the injected timer service ticks it down while in the
 * foreground, two scheduled local notifications take over on backgrounding, and the time left is
 * recomputed from the stored start on return. Saving asks for confirmation, then stops the timer
 * and the lifecycle subscriptions before Next publishes the shared result, while Previous ends the
 * timer and publishes with no result. Init, StartTimerCommandAction and RestartTimer all parse the
 * stored start time, so that key has to hold a date before Init runs.
 */
#region

using MvvmCross.Core.ViewModels;

using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using static SOLTENOR.PluginFramework.LateralFlowContracts.ChoreographyMessage;
using static SOLTENOR.PluginFramework.Soltenor;
using SOLTENOR.Plugin.Messenger;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using System.Text.RegularExpressions;
using ITimer = SOLTENOR.PluginFramework.BaseContracts.ITimer;

#endregion

namespace SOLTENOR.Plugin.Questionnaire
{
    /// <summary>
    /// This is the questionnaire stage of the test flow. It tracks which of the 17 questions are
    /// answered, opens sections in order, keeps the shared answer set, and runs the countdown that
    /// carries on across backgrounding.
    /// </summary>
    public class QuestionnaireViewModel : MvxViewModel, iUIStage
    {


        #region Variables


        /// <summary>
        /// Resolved once in the constructor and used for the countdown length and, on every tick,
        /// for the vibrate, sound and warning settings. The lazily resolved Resources property
        /// further down is a second handle of the same interface type, and only
        /// QuestionnaireRequest uses it.
        /// </summary>
        private IResourceProxy resourceProxy;
        /// <summary>
        /// Supplies the locale written into the shared result's metadata, the unanswered-warning
        /// text and the cached notification strings. The many label properties resolve their own
        /// provider on each read instead of using this field.
        /// </summary>
        private ILanguageProvider langProv;
        /// <summary>
        /// Holds the two timer keys below as text. Init, StartTimerCommandAction and RestartTimer
        /// all parse the start key. The running key is written as "True" or "False", both through
        /// IsTimerRunning and directly by the tick handler.
        /// </summary>
        private IKeyStore keystore;
        /// <summary>
        /// Read only when the shared result's questionnaire data is first created, to fill in the
        /// device id.
        /// </summary>
        private IDeviceInformation devInfo;

        /// <summary>
        /// Backing store for TimeLeft. Every assignment in this class goes through the TimeLeft
        /// setter, so the countdown label is notified together with the value.
        /// </summary>
        private TimeSpan _timeLeft { get; set; }

        /// <summary>
        /// This instance holds the lifecycle subscriptions and publishes the Previous message.
        /// Unsubscribe has to be called on the messenger that issued the tokens, and keeping it in
        /// a field makes sure the two match.
        /// </summary>
        private INDXMessenger _messenger;
        /// <summary>
        /// Schedules the two local notifications when the app goes to the background and cancels
        /// them on return, using the ids kept in _notifications.
        /// </summary>
        private INotificationService notificationManager;

        /// <summary>
        /// Tick delegate built by StartTimerCommandAction. It is kept so the identical reference
        /// can be passed to Subscribe and Unsubscribe. It stays null until StartTimerCommandAction
        /// has run.
        /// </summary>
        private Action timerAction;

        /// <summary>
        /// This is how long before expiry the background warning notification fires.
        /// </summary>
        private TimeSpan alerttime = new TimeSpan(0, 0, 10);

        /// <summary>
        /// Ids returned by ScheduleNotification while in the background. Both ids of one trip are
        /// held together and cancelled in one call. The set is emptied after each cancel, so ids
        /// from an earlier trip are not cancelled again.
        /// </summary>
        private readonly HashSet<Guid> _notifications = new HashSet<Guid>();

        /// <summary>
        /// Full countdown length, fixed at construction. Each remaining-time calculation adds it to
        /// the elapsed time, which is negative when the stored start lies in the past: length +
        /// (start - now).
        /// </summary>
        private TimeSpan defaultTimeSpan;
        /// <summary>
        /// Most recently parsed start time. It is overwritten on every read from the key store and
        /// never written back, because no method here stores a new start time.
        /// </summary>
        private DateTime timeStarted;
        /// <summary>
        /// Tokens returned by Subscribe. They let the two lifecycle handlers be removed on save and
        /// when the countdown ends in the foreground.
        /// </summary>
        private SOLTENORSubscriptionToken _enteredForeground;
        private SOLTENORSubscriptionToken _enteredBackground;

        /// <summary>
        /// Key under which the countdown's start time is read. Its value has to parse with
        /// DateTime.Parse, or Init, StartTimerCommandAction and RestartTimer throw.
        /// </summary>
        private string timerTimeStartedKey = "NORROLIX_TIMER_TIME_STARTED_KEY";
        /// <summary>
        /// Key for the persisted running flag, stored as the text that bool.ToString produces.
        /// </summary>
        private string timerRunningKey = "NORROLIX_TIMER_RUNNING_KEY";

        /// <summary>
        /// True between a background message and the next foreground message. The two handlers use
        /// it to ignore repeats, and EndTimerFlow uses it to choose between full teardown and
        /// leaving that to the foreground handler.
        /// </summary>
        private bool inBackground;

        /// <summary>
        /// Timer service the countdown runs on. Subscribe and Unsubscribe add and remove the tick
        /// delegate, Tick is the amount subtracted per tick, and ClearTimers is called whenever the
        /// countdown is torn down.
        /// </summary>
        private ITimer _timer;


        /// <summary>
        /// Keys are question ids, "1.1" through "4.2". 2.1 and 2.2 are split into A and B parts.
        /// The value is whether the question has an answer.
        /// </summary>
        public Dictionary<string, bool> Answered = new Dictionary<string, bool>();

        /// <summary>
        /// These hold the current picks for each multi-choice question in selection order. That
        /// order is the order of the joined answer string.
        /// </summary>
        private List<string> Answer3_1List = new List<string>();
        private List<string> Answer3_2List = new List<string>();
        private List<string> Answer3_3List = new List<string>();
        private List<string> Answer3_4List = new List<string>();
        private List<string> Answer3_5List = new List<string>();


        /// <summary>
        /// Tag keys under which answers are stored in the shared result's question map. For 1.2,
        /// 2.3 and 2.5 the B key holds the raw slider number next to the banded text. The A and B
        /// keys of 2.1 and 2.2 are separate temperature and humidity answers.
        /// </summary>
        public const string QUESTION_TAG_KEY_1_1 = "age";
        public const string QUESTION_TAG_KEY_1_2 = "skintype";
        public const string QUESTION_TAG_KEY_1_2B = "skintypenumerical";
        public const string QUESTION_TAG_KEY_2_1A = "indoortemperature";
        public const string QUESTION_TAG_KEY_2_1B = "indoorhumidity";
        public const string QUESTION_TAG_KEY_2_2A = "outdoortemperature";
        public const string QUESTION_TAG_KEY_2_2B = "outdoorhumidity";
        public const string QUESTION_TAG_KEY_2_3 = "sunexposure";
        public const string QUESTION_TAG_KEY_2_3B = "sunexposurenumerical";
        public const string QUESTION_TAG_KEY_2_4 = "experiencedoverexposure";
        public const string QUESTION_TAG_KEY_2_5 = "airpollution";
        public const string QUESTION_TAG_KEY_2_5B = "airpollutionnumerical";
        public const string QUESTION_TAG_KEY_3_1 = "cleansing";
        public const string QUESTION_TAG_KEY_3_2 = "moisturizer";
        public const string QUESTION_TAG_KEY_3_3 = "enhancement";
        public const string QUESTION_TAG_KEY_3_4 = "sunblockandpollution";
        public const string QUESTION_TAG_KEY_3_5 = "exfoliant";
        public const string QUESTION_TAG_KEY_3_6 = "recentexfoliation";
        public const string QUESTION_TAG_KEY_4_1 = "inflammation";
        public const string QUESTION_TAG_KEY_4_2 = "skinconcern";


        /// <summary>
        /// Snapshot of the Answered flags, filled by GetAnswers. AutoSectionOpening refreshes it
        /// before every read, so outside that method these fields can lag behind Answered.
        /// </summary>
        private bool Value1_1;
        private bool Value1_2;
        private bool Value2_1A;
        private bool Value2_2A;
        private bool Value2_1B;
        private bool Value2_2B;
        private bool Value2_3;
        private bool Value2_4;
        private bool Value2_5;
        private bool Value3_1;
        private bool Value3_2;
        private bool Value3_3;
        private bool Value3_4;
        private bool Value3_5;
        private bool Value3_6;
        private bool Value4_1;
        private bool Value4_2;


        /// <summary>
        /// Backing fields for the four section count properties.
        /// </summary>
        private int _section1Questions;
        private int _section2Questions;
        private int _section3Questions;
        private int _section4Questions;


        /// <summary>
        /// In-memory running flag that the lifecycle handlers read. It is written only through
        /// IsTimerRunning, which also mirrors it to the key store.
        /// </summary>
        private bool _isTimerRunning;

        /// <summary>
        /// Backing fields for the lazily resolved service properties. Each stays null until its
        /// property is first read.
        /// </summary>
        private IResourceProxy _resourceProxy;
        private IRemoteStorage _remoteStorage;
        private ILoggerService _logger;
        private IAPITools _apiTools;
        private IKeyStore _keystore;


        /// <summary>
        /// Slider positions for 2.3, 2.5 and 1.2. The value 0.5 also marks "untouched", so a slider
        /// left at or dragged back to exactly 0.5 stores nothing.
        /// </summary>
        private double _sunexposurevalue;
        private double _airpollutionvalue;
        private double _skintypevalue;


        /// <summary>
        /// Age text as entered. The UserAge setter validates it and may reset it to null.
        /// </summary>
        private string _userage;
        /// <summary>
        /// Backing fields for the yes/no and option flags. The question actions set them through
        /// their properties, which raise the change notifications the view listens to.
        /// </summary>
        private bool _question4_1RadioYes;
        private bool _question4_1RadioNo;
        private bool _question2_4RadioYes;
        private bool _question2_4RadioNo;
        private bool _question3_6RadioYes;
        private bool _question3_6RadioNo;
        private bool _makeupRemoverRadio;
        private bool _cleanserRadio;
        private bool _soapRadio;
        private bool _pollutionremoverRadio;
        private bool _lotionRadio;
        private bool _exfoliantRadio;
        private bool _homePeelingRadio;
        private bool _peelingprocedureRadio;
        private bool _laserRadio;
        private bool _scrubRadio;
        private bool _maskRadio;
        private bool _skinEnhancingRadio;
        private bool _makeupbasedRadio;
        private bool _none3_1Radio;
        private bool _serumRadio;
        private bool _dayCremeRadio;
        private bool _nightCremeRadio;
        private bool _moistmaskRadio;
        private bool _moistmakeupRadio;
        private bool _moistfoundationRadio;
        private bool _none3_2Radio;
        private bool _uvProtectRadio;
        private bool _pollutionProtectRadio;
        private bool _clothesRadio;
        private bool _none3_4Radio;
        private bool _none3_5Radio;
        private bool _vitaminRadio;
        private bool _antiageingRadio;
        private bool _nourishingmaskRadio;
        private bool _none3_3Radio;
        private bool _shadeRadio;
        private bool _ageingRadio;
        private bool _dehydrationRadio;
        private bool _dullSkinRadio;
        private bool _sensitivityRadio;
        private bool _breakoutsRadio;
        /// <summary>
        /// Backing fields for the 2.1 and 2.2 option flags, three per part. The matching actions
        /// keep at most one flag of each three true.
        /// </summary>
        private bool _selectedindoorhot;
        private bool _selectedindoormoderate;
        private bool _selectedindoorcold;
        private bool _selectedindoorhumid;
        private bool _selectedindoornormal;
        private bool _selectedindoordry;
        private bool _selectedoutdoorhot;
        private bool _selectedoutdoormoderate;
        private bool _selectedoutdoorcold;
        private bool _selectedoutdoorhumid;
        private bool _selectedoutdoornormal;
        private bool _selectedoutdoordry;


        /// <summary>
        /// Notification texts, cached on the first read of their properties.
        /// </summary>
        private string _notificationTitle;
        private string _notificationMessage;
        private string _expiredMessage;
        /// <summary>
        /// Backing fields for AllAnswered and the four section visibility flags.
        /// </summary>
        private bool _allAnswered;
        private bool _section1Visibility;
        private bool _section2Visibility;
        private bool _section3Visibility;
        private bool _section4Visibility;




        #endregion


        #region Commands

        /// <summary>
        /// Command properties the view binds to. Each Command&lt;string&gt; passes its option text
        /// as the parameter, and the action switches on that exact text.
        /// </summary>
        public Command<string> Question1_3Command { get; set; }
        public Command<string> Question2_1aCommand { get; set; }
        public Command<string> Question2_1bCommand { get; set; }
        public Command<string> Question2_2aCommand { get; set; }
        public Command<string> Question2_2bCommand { get; set; }
        public Command<string> Question2_4Command { get; set; }
        public Command<string> Question3_1Command { get; set; }
        public Command<string> Question3_2Command { get; set; }
        public Command<string> Question3_3Command { get; set; }
        public Command<string> Question3_4Command { get; set; }
        public Command<string> Question3_5Command { get; set; }
        public Command<string> Question3_6Command { get; set; }
        public Command<string> Question4_1Command { get; set; }
        public Command<string> Question4_2Command { get; set; }
        /// <summary>
        /// The lambda calls an async void method, so executing the command returns once the review
        /// dialog has been requested. SaveQuestionResponsesAction handles the outcome itself.
        /// </summary>
        public Command SaveQuestionResponsesCommand { get; set; }
        /// <summary>
        /// Heading taps open or close a section by hand.
        /// </summary>
        public Command Question1HeadingCommand { get; set; }
        public Command Question2HeadingCommand { get; set; }
        public Command Question3HeadingCommand { get; set; }
        public Command Question4HeadingCommand { get; set; }
        /// <summary>
        /// Fires when the age entry loses focus, which is the point where 1.1 is marked answered.
        /// </summary>
        public Command UserAgeUnfocusedCommand { get; set; }
        /// <summary>
        /// Fires when a slider drag ends. The property setter has already stored the value during
        /// the drag.
        /// </summary>
        public Command Slider1_2StopTrackingCommand { get; set; }
        public Command Slider2_3StopTrackingCommand { get; set; }
        public Command Slider2_5StopTrackingCommand { get; set; }

        #endregion

        /// <summary>
        /// Resolves services, builds the commands, subscribes to the app lifecycle messages and
        /// sets the starting slider, section and answered state. The countdown is not started here;
        /// Init starts it.
        /// </summary>
        public QuestionnaireViewModel()
        {
            // resourceProxy must be resolved before the timer length is read a few lines below.
            resourceProxy = ResolveFirst<IResourceProxy>();

            keystore = ResolveFirst<IKeyStore>();

            langProv = ResolveFirst<ILanguageProvider>();

            devInfo = ResolveFirst<IDeviceInformation>();

            // Resolved here, but nothing is subscribed to it until StartTimerCommandAction runs.
            _timer = ResolveFirst<ITimer>();

            // The notification service and messenger come from Resolve, while the services above
            // come from ResolveFirst. The messenger kept here is the one later used to
            // unsubscribe, so tokens and messenger belong together.
            notificationManager = Soltenor.Resolve<INotificationService>();
            _messenger = Soltenor.Resolve<INDXMessenger>();

            // The timer length in seconds comes from resources. For example, 600 gives a 10-minute
            // countdown.
            var timeSpan = resourceProxy.GetResource<int>("NorroLixTimerLengthSeconds");
            // The seconds argument may exceed 59, and TimeSpan carries the overflow into minutes
            // and hours, so 90 gives 00:01:30. A resource value of 0 gives a zero length, and Init
            // then does not start the timer for a start time in the past.
            defaultTimeSpan = new TimeSpan(0, 0, timeSpan);

            // Each single-choice and multi-choice command hands the view's parameter string
            // unchanged to its action.
            Question2_1aCommand = new Command<string>(Question2_1aAction);
            Question2_1bCommand = new Command<string>(Question2_1bAction);
            Question2_2aCommand = new Command<string>(Question2_2aAction);
            Question2_2bCommand = new Command<string>(Question2_2bAction);
            Question2_4Command = new Command<string>(Question2_4Action);
            Question3_1Command = new Command<string>(Question3_1Action);
            Question3_2Command = new Command<string>(Question3_2Action);
            Question3_3Command = new Command<string>(Question3_3Action);
            Question3_4Command = new Command<string>(Question3_4Action);
            Question3_5Command = new Command<string>(Question3_5Action);
            Question3_6Command = new Command<string>(Question3_6Action);
            Question4_1Command = new Command<string>(Question4_1Action);
            Question4_2Command = new Command<string>(Question4_2Action);
            SaveQuestionResponsesCommand = new Command(() => { SaveQuestionResponsesAction(); });
            Question1HeadingCommand = new Command(Question1HeadingAction);
            Question2HeadingCommand = new Command(Question2HeadingAction);
            Question3HeadingCommand = new Command(Question3HeadingAction);
            Question4HeadingCommand = new Command(Question4HeadingAction);
            Slider1_2StopTrackingCommand = new Command(Slider1_2StopTrackingAction);
            Slider2_3StopTrackingCommand = new Command(Slider2_3StopTrackingAction);
            Slider2_5StopTrackingCommand = new Command(Slider2_5StopTrackingAction);
            // The age command confirms 1.1 only after editing ends. The slider setters, by
            // contrast, store values on every change.
            UserAgeUnfocusedCommand = new Command(UserAgeUnfocusedAction);

            // Resumes the countdown on return. IsTimerRunning is read at the moment of return, so
            // a countdown that Previous or a foreground EndTimerFlow already stopped is not
            // restarted.
            _enteredForeground = _messenger.Subscribe<SOLTENORApplicationForegroundMessage>(obj =>
            {
                // The flag makes a repeated foreground message a no-op. Only the first one after a
                // background message restarts the timer.
                if (inBackground)
                {
                    // Cleared before the restart is queued. If RestartTimer finds the time already
                    // used up, EndTimerFlow then runs with inBackground false and removes these
                    // subscriptions.
                    inBackground = false;
                    if (IsTimerRunning)
                    {
                        // Pending notifications are cancelled on return so they cannot fire while
                        // the app is in front. The set is cleared so the next trip to the
                        // background holds only fresh ids.
                        notificationManager.CancelNotifications(_notifications);
                        _notifications.Clear();
                        // The restart runs off the messenger callback, and the task is discarded,
                        // so nothing waits for it here.
                        _ = Task.Run(() => RestartTimer());
                    }
                }
            });

            // Pauses ticking and hands the two alerts over to local notifications. It acts only
            // while the running flag is set, so a finished countdown schedules nothing.
            _enteredBackground = _messenger.Subscribe<SOLTENORApplicationBackgroundMessage>(obj =>
            {
                // A repeated background message is ignored, so notifications are not scheduled
                // twice for one stay in the background.
                if (!inBackground)
                {
                    // Set even when the timer is not running, so the next foreground message is
                    // still paired with this background one.
                    inBackground = true;

                    if (IsTimerRunning)
                    {
                        // Ticks stop while in the background. On return, RestartTimer recomputes
                        // the time left from the stored start, so time spent away is still
                        // counted.
                        _timer.Unsubscribe(timerAction);
                        // Two local notifications stand in for the in-app alerts while ticks are
                        // stopped. One fires alerttime before expiry and one at expiry. For
                        // example, with 2:00 left they fire in 1:50 and in 2:00.
                        _notifications.Add(notificationManager.ScheduleNotification(NotificationTitle, NotificationMessage, TimeLeft - alerttime));
                        // TimeLeft is the value from the last tick, so both delays leave out any
                        // time since that tick, at most one tick length.
                        _notifications.Add(notificationManager.ScheduleNotification(NotificationTitle, ExpiredMessage, TimeLeft));
                    }
                }

            });

            // The sliders start at the middle, and the setters skip 0.5, so these assignments
            // record no answers.
            SunExposureValue = 0.5;
            // Each assignment also raises its change notification, so the bound sliders are drawn
            // at the middle from the start.
            SkinTypeValue = 0.5;
            AirPollutionValue = 0.5;

            // Only the first section starts open. The rest open through AutoSectionOpening or a
            // tap on a heading.
            Section1Visibility = true;
            Section2Visibility = false;
            Section3Visibility = false;
            Section4Visibility = false;

            // Every id starts out false, so the unanswered warning lists each missing question.
            // Sections 2 to 4 open only as these turn true.
            Answered.Add("1.1", false);
            Answered.Add("1.2", false);
            Answered.Add("2.1A", false);
            Answered.Add("2.1B", false);
            Answered.Add("2.2A", false);
            Answered.Add("2.2B", false);
            Answered.Add("2.3", false);
            Answered.Add("2.4", false);
            Answered.Add("2.5", false);
            Answered.Add("3.1", false);
            Answered.Add("3.2", false);
            Answered.Add("3.3", false);
            Answered.Add("3.4", false);
            Answered.Add("3.5", false);
            Answered.Add("3.6", false);
            // Ids here must match the strings passed to EditingAnswersDictionary and read by
            // GetAnswers exactly. A different spelling would add a separate entry that no section
            // check reads.
            Answered.Add("4.1", false);
            Answered.Add("4.2", false);
        }



        #region Metodos

        /// <summary>
        /// Dragging records the value through the property setter on every change. The question
        /// counts as answered only when the drag stops.
        /// </summary>
        public void Slider1_2StopTrackingAction()
        {
            // Marks 1.2 answered even when the slider is released at exactly 0.5. The setter
            // stores no skin-type text at that value, so in that case the flag is set without a
            // stored answer.
            EditingAnswersDictionary("1.2", true);
            // Runs after the flag is set, so section 2 opens as soon as 1.1 and 1.2 are both
            // answered.
            AutoSectionOpening();
        }

        public void Slider2_3StopTrackingAction()
        {
            // Same pattern for the sun exposure slider. These handlers only ever pass true, so
            // releasing the slider never clears 2.3 once it is set.
            EditingAnswersDictionary("2.3", true);
            AutoSectionOpening();
        }

        public void Slider2_5StopTrackingAction()
        {
            // Completing 2.5 can be the last step that opens section 3, which needs both parts of
            // 2.1 and 2.2 plus 2.3 to 2.5.
            EditingAnswersDictionary("2.5", true);
            AutoSectionOpening();
        }

        /// <summary>
        /// Nothing is saved until the user confirms the review dialog. On confirmation the timer
        /// and the foreground and background handlers are stopped before moving on, so a running
        /// timer cannot fire EndTimerFlow after the screen is left.
        /// </summary>
        public async void SaveQuestionResponsesAction()
        {

            // The third argument is the accept button, for which DisplayAlert returns true. The
            // fourth returns false and leaves the screen, timer and subscriptions as they were, so
            // the user can keep editing.
            var action = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(QuestionnaireAnswerReviewTitle,QuestionnaireAnswerReviewMessage, QuestionnaireAnswerReviewSaveButton, QuestionnaireAnswerReviewKeepEditingButton);
            if (action){
                _timer.Unsubscribe(timerAction);
                // ClearTimers follows Unsubscribe, the same order EndTimerFlow uses.
                _timer.ClearTimers();

                _messenger.Unsubscribe<SOLTENORApplicationForegroundMessage>(_enteredForeground);
                _messenger.Unsubscribe<SOLTENORApplicationBackgroundMessage>(_enteredBackground);

                // This hands the shared result, sharedResult, to the next stage together with the stored
                // message id.
                Next();
            }
        }

        /// <summary>
        /// This sets the answered flag for a question id. Removing and then adding behaves as an
        /// overwrite, and an unknown id is added.
        /// </summary>
        public void EditingAnswersDictionary(string key, bool value)
        {
            if (Answered.ContainsKey(key))
            {
                Answered.Remove(key);
                // Add after Remove cannot hit a duplicate key, because the key is gone when Add
                // runs.
                Answered.Add(key, value);
            }
            else
            {
                // An id not created in the constructor lands here and is added. While false, it
                // then also appears in the unanswered warning.
                Answered.Add(key, value);
            }
        }

        /// <summary>
        /// This writes one answer into the shared result under its tag key. The result object and
        /// its question map are created on first use. The test name, version, language and device
        /// id are filled in only at that creation.
        /// </summary>
        public void AddingToDictionary(string key, string value)
        {
            if (sharedResult.QuestionnaireData == null)
            {
                sharedResult.QuestionnaireData = new QuestionnaireData();
                // The test name and version are fixed strings in every result created here.
                sharedResult.QuestionnaireData.test = "HautoSkinTest";
                sharedResult.QuestionnaireData.version = "1";
                // The locale is taken when the first answer is recorded, not at save time.
                sharedResult.QuestionnaireData.lang = langProv.TwoLetterLocale;
                sharedResult.QuestionnaireData.device_id = devInfo.DeviceID;
            }

            // Checked on its own, so a data object that exists without a question map still gets
            // one before the first insert.
            if (sharedResult.QuestionnaireData.questions == null)
            {
                sharedResult.QuestionnaireData.questions = new Dictionary<string, string>();
            }

            // A null, empty or blank value removes an existing answer. Deselecting an option
            // therefore takes the answer out of what goes to the next stage.
            if (sharedResult.QuestionnaireData.questions.ContainsKey(key) && String.IsNullOrWhiteSpace(value))
            {
                sharedResult.QuestionnaireData.questions.Remove(key);
            }
            else if (sharedResult.QuestionnaireData.questions.ContainsKey(key))
            {
                // A non-blank value for an existing key replaces it, so each tag holds one entry,
                // the latest.
                sharedResult.QuestionnaireData.questions.Remove(key);
                sharedResult.QuestionnaireData.questions.Add(key, value);
            }
            else
            {
                // A blank value for a key not yet present is not filtered out here. It reaches
                // this branch and is added as is, so the map can hold a null or empty entry.
                sharedResult.QuestionnaireData.questions.Add(key, value);
            }
        }

        public void GetAnswers()
        {
            // TryGetValue writes false into the out field when a key is missing, so a missing id
            // reads as unanswered instead of keeping its earlier snapshot value.
            Answered.TryGetValue("1.1", out Value1_1);
            Answered.TryGetValue("1.2", out Value1_2);
            Answered.TryGetValue("2.1A", out Value2_1A);
            Answered.TryGetValue("2.1B", out Value2_1B);
            Answered.TryGetValue("2.2A", out Value2_2A);
            Answered.TryGetValue("2.2B", out Value2_2B);
            Answered.TryGetValue("2.3", out Value2_3);
            Answered.TryGetValue("2.4", out Value2_4);
            Answered.TryGetValue("2.5", out Value2_5);
            Answered.TryGetValue("3.1", out Value3_1);
            Answered.TryGetValue("3.2", out Value3_2);
            Answered.TryGetValue("3.3", out Value3_3);
            Answered.TryGetValue("3.4", out Value3_4);
            Answered.TryGetValue("3.5", out Value3_5);
            Answered.TryGetValue("3.6", out Value3_6);
            Answered.TryGetValue("4.1", out Value4_1);
            Answered.TryGetValue("4.2", out Value4_2);
        }

        /// <summary>
        /// This lists every question still unanswered in a single alert. The A and B parts of 2.1
        /// and 2.2 are reported together as "2.1" or "2.2". The list ends with a trailing ", ".
        /// </summary>
        public void UnansweredWarning()
        {
            // The localized lead-in starts the message, and the ids are appended right after it
            // with no separator. Any space after the lead-in has to be part of the text itself.
            var sb = new StringBuilder(langProv.GetText("QUESTIONNAIRE_UNANSWERED_WARNING_MESSAGE"));

            

            // The ids appear in the dictionary's enumeration order.
            foreach (var dict in Answered)
            {
                // 2.1 is reported once, when either of its parts is missing. The check runs on the
                // B entry so the number appears only once.
                if (dict.Key == "2.1B")
                {
                    // This local Value2_1A hides the field of the same name, so the check leaves
                    // the snapshot that AutoSectionOpening uses untouched.
                    Answered.TryGetValue("2.1A", out var Value2_1A);

                    // For example, 2.1A answered and 2.1B not gives one "2.1, ", and so does the
                    // reverse.
                    if (Value2_1A == false || dict.Value == false)
                    {
                        sb.Append("2.1, ");
                    }

                }
                else if (dict.Key == "2.2B")
                {
                    // The same pairing for 2.2, checked on the B entry.
                    Answered.TryGetValue("2.2A", out var Value2_2A);

                    if (Value2_2A == false || dict.Value == false)
                    {
                        sb.Append("2.2, ");
                    }
                }
                else if (dict.Key == "2.1A" || dict.Key == "2.2A")
                {
                    //Nothing to do here
                }
                else
                {
                    if (dict.Value == false)
                    {
                        // For example, with only 3.4 and 4.2 open the message ends in "3.4, 4.2,
                        // ".
                        sb.Append(dict.Key + ", ");
                    }
                }
            }

            // The alert Task is not awaited, so the method returns while the alert is still shown.
            Xamarin.Forms.Application.Current.MainPage.DisplayAlert(langProv.GetText("QUESTIONNAIRE_UNANSWERED_WARNING_TITLE"), sb.ToString(), langProv.GetText("QUESTIONNAIRE_UNANSWERED_WARNING_BUTTON"));
        }

        /// <summary>
        /// This recomputes the answered flags and opens a section once the one before it is
        /// complete. It never closes a section, so sections the user collapsed by hand stay as they
        /// are unless they were closed. AllAnswered, by contrast, is set both ways on every call.
        /// </summary>
        public void AutoSectionOpening()
        {
            // This copies the dictionary into the Value fields, so the checks below see the latest
            // answers.
            GetAnswers();

            // Section 2 opens when both section 1 answers are in. The Section2Visibility check
            // only skips setting a section that is already open.
            if (Value1_1 == true && Value1_2 == true && Section2Visibility == false)
            {
                Section2Visibility = true;
            }

            // Section 3 opens only when both parts A and B of 2.1 and 2.2 are answered, along with
            // 2.3 to 2.5.
            if (Value2_1A == true && Value2_2A == true && Value2_1B == true && Value2_2B == true && Value2_3 == true && Value2_4 == true && Value2_5 == true && Section3Visibility == false)
            {
                Section3Visibility = true;
            }

            // Section 4 opens only when all six section 3 questions, 3.1 to 3.6, are answered.
            if (Value3_1 == true && Value3_2 == true && Value3_3 == true && Value3_4 == true && Value3_5 == true && Value3_6 == true && Section4Visibility == false)
            {
                Section4Visibility = true;
            }

            // All 17 flags must be true. One question still open keeps AllAnswered false.
            if (Value1_1 == true && Value1_2 == true && Value2_1A == true && Value2_1B == true && Value2_2A == true && Value2_2B == true && Value2_3 == true && Value2_4 == true && Value2_5 == true && Value3_1 == true && Value3_2 == true && Value3_3 == true && Value3_4 == true && Value3_5 == true && Value3_6 == true && Value4_1 == true && Value4_2 == true)
            {
                AllAnswered = true;
            }
            else
            {
                // This branch runs on any gap, including one left by a withdrawn answer, so
                // AllAnswered drops back to false as soon as this method runs after the
                // withdrawal.
                AllAnswered = false;
            }
        }

        /// <summary>
        /// This stores a multi-choice answer as one comma-separated string. For example, ["soap",
        /// "cleanser"] becomes "soap, cleanser". The list must not be empty, because answers[0]
        /// throws on an empty list; every caller checks Count &gt; 0 first.
        /// </summary>
        private void ConcatList(string key, List<string> answers)
        {
            // With two or more items they are joined in list order, which is the order they were
            // picked. With one item the item itself is stored, which is the same text Join would
            // give.
            if (answers.Count > 1)
            {
                var joinedString = string.Join(", ", answers);
                AddingToDictionary(key, joinedString);
            }
            else
            {
                AddingToDictionary(key, answers[0]);
            }
        }

        /// <summary>
        /// This posts the answers to the configured API. It returns false when no endpoint is
        /// configured or the device is offline. It returns true once the request call finishes, and
        /// its response is not inspected.
        /// </summary>
        private async Task<bool> QuestionnaireRequest(Dictionary<string,string> answers)
        {
            // The URL is the plain concatenation of base and endpoint, so any slash between them
            // has to be part of one of the two resources.
            string baseUrl = Resources.GetResource<string>("API-Base", string.Empty);
            string endpoint = Resources.GetResource<string>("Questionnaire-Endpoint", string.Empty);

            // Only the endpoint is checked. An empty base still proceeds, and the endpoint alone
            // becomes the URL unless the override below replaces it.
            if (endpoint.Equals(string.Empty))
            {
                Logger.Print(GetType() + " - Task Skipped. No endpoint defined.");
                return false;
            }

            var url = baseUrl + endpoint;

            // Has QA configured a different URL?
            var urlOverride = Resources.GetResource<string>("QuestionnaireAPIOverride", string.Empty);

            // A non-blank override replaces the whole URL, base included.
            if (!String.IsNullOrWhiteSpace(urlOverride))
            {
                url = urlOverride;
                Logger.Print(GetType() + " - API OVERRIDE DETECTED");
            }
            
            // When offline, nothing is queued. The caller only gets false back.
            if (ApiTools.IsConnected)
            {
                // The response object is discarded. An exception from the call propagates through
                // the await to the caller instead of returning false.
                await RemoteStorage.CreateWithResponse<Dictionary<string, string>>(answers, url);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Values are sorted into three bands. Below lowerBin gives the low text, above highBin
        /// gives the high text, and the bounds themselves fall in the middle band. For example,
        /// with bounds 0.25 and 0.75: 0.2 gives "low", 0.75 gives "medium" and 0.8 gives "high".
        /// </summary>
        public string ConvertSliderValue(double Value, double lowerBin, double highBin, string lowInterpretation, string midInterpretation, string highInterpretation)
        {
            if (Value < lowerBin)
            {
                return lowInterpretation;
            }
            else if (Value > highBin)
            {
                return highInterpretation;
            }
            else
            {
                return midInterpretation;
            }
        }

        /// <summary>
        /// Age is confirmed when the field loses focus, not on every keystroke. A blank field marks
        /// 1.1 unanswered, and storing the blank value removes the age from the results.
        /// </summary>
        public void UserAgeUnfocusedAction()
        {
            // The blank branch does not call AutoSectionOpening, so AllAnswered keeps its last
            // value until another answer triggers a recompute.
            if (string.IsNullOrWhiteSpace(UserAge) == false)
            {
                EditingAnswersDictionary("1.1", true);
                AutoSectionOpening();
            }
            else
            {
                EditingAnswersDictionary("1.1", false);
            }

            // This runs in both cases, so the stored age always follows the field, including its
            // removal when blank.
            AddingToDictionary(QUESTION_TAG_KEY_1_1, UserAge);
        }

        /// <summary>
        /// Single-choice toggle for indoor temperature, question part 2.1A. The stored answer is
        /// the parameter text itself, for example "Moderate", not a localized label.
        /// </summary>
        public void Question2_1aAction(string selectedindoorTemp)
        {
            switch (selectedindoorTemp)
            {
                // Tapping the option that is already selected clears the answer. Tapping another
                // one moves the selection to it. Only one of the three flags is ever true.
                case "Hot":
                    // The branch depends only on the tapped option's own flag: set means
                    // tap-to-clear, unset means select.
                    if (SelectedindoorHot)
                    {
                        SelectedindoorHot = false;
                        SelectedindoorCold = false;
                        SelectedindoorModerate = false;
                        EditingAnswersDictionary("2.1A", false);
                        // A null value removes the stored indoor temperature.
                        AddingToDictionary(QUESTION_TAG_KEY_2_1A, null);
                    }

                    else
                    {
                        SelectedindoorHot = true;
                        SelectedindoorCold = false;
                        SelectedindoorModerate = false;
                        EditingAnswersDictionary("2.1A", true);
                        // AutoSectionOpening runs before the text is stored. It reads only the
                        // answered flags, so this order does not change which sections open.
                        AutoSectionOpening();
                        AddingToDictionary(QUESTION_TAG_KEY_2_1A, selectedindoorTemp);
                    }
                    break;

                case "Moderate":
                    if (SelectedindoorModerate)
                    {
                        SelectedindoorHot = false;
                        SelectedindoorCold = false;
                        SelectedindoorModerate = false;
                        EditingAnswersDictionary("2.1A", false);
                        AddingToDictionary(QUESTION_TAG_KEY_2_1A, null);
                    }
                    else
                    {
                        SelectedindoorHot = false;
                        SelectedindoorCold = false;
                        SelectedindoorModerate = true;
                        EditingAnswersDictionary("2.1A", true);
                        AutoSectionOpening();
                        AddingToDictionary(QUESTION_TAG_KEY_2_1A, selectedindoorTemp);
                    }
                    break;

                // The indoor command parameter for the cold option is "Cool", while the outdoor
                // one is "Cold". The view must send exactly these strings, or no case matches and
                // nothing changes.
                case "Cool":
                    if (SelectedindoorCold)
                    {
                        SelectedindoorHot = false;
                        SelectedindoorCold = false;
                        SelectedindoorModerate = false;
                        EditingAnswersDictionary("2.1A", false);
                        AddingToDictionary(QUESTION_TAG_KEY_2_1A, null);
                    }
                    else
                    {
                        SelectedindoorHot = false;
                        SelectedindoorCold = true;
                        SelectedindoorModerate = false;
                        EditingAnswersDictionary("2.1A", true);
                        AutoSectionOpening();
                        AddingToDictionary(QUESTION_TAG_KEY_2_1A, selectedindoorTemp);

                    }
                    break;
            }
        }

        /// <summary>
        /// Single-choice toggle for indoor humidity, part 2.1B. Both 2.1A and 2.1B must be answered
        /// before section 3 can open and before 2.1 leaves the unanswered list.
        /// </summary>
        public void Question2_1bAction(string selectedindoorClimate)
        {
            switch (selectedindoorClimate)
            {
                // The parameter strings "Humid", "Normal" and "Dry" must match what the view
                // sends. An unmatched value falls through with no change.
                case "Humid":
                    if (SelectedindoorHumid)
                    {
                        SelectedindoorHumid = false;
                        SelectedindoorDry = false;
                        SelectedindoorNormal = false;
                        EditingAnswersDictionary("2.1B", false);
                        AddingToDictionary(QUESTION_TAG_KEY_2_1B, null);
                    }
                    else
                    {
                        SelectedindoorHumid = true;
                        SelectedindoorDry = false;
                        SelectedindoorNormal = false;
                        EditingAnswersDictionary("2.1B", true);
                        AutoSectionOpening();
                        AddingToDictionary(QUESTION_TAG_KEY_2_1B, selectedindoorClimate);
                    }
                    break;

                case "Normal":
                    if (SelectedindoorNormal)
                    {
                        SelectedindoorHumid = false;
                        SelectedindoorDry = false;
                        SelectedindoorNormal = false;
                        EditingAnswersDictionary("2.1B", false);
                        AddingToDictionary(QUESTION_TAG_KEY_2_1B, null);
                    }
                    else
                    {
                        SelectedindoorHumid = false;
                        SelectedindoorDry = false;
                        SelectedindoorNormal = true;
                        EditingAnswersDictionary("2.1B", true);
                        AutoSectionOpening();
                        AddingToDictionary(QUESTION_TAG_KEY_2_1B, selectedindoorClimate);
                    }
                    break;

                case "Dry":
                    if (SelectedindoorDry)
                    {
                        SelectedindoorHumid = false;
                        SelectedindoorDry = false;
                        SelectedindoorNormal = false;
                        EditingAnswersDictionary("2.1B", false);
                        AddingToDictionary(QUESTION_TAG_KEY_2_1B, null);
                    }
                    else
                    {
                        SelectedindoorHumid = false;
                        SelectedindoorDry = true;
                        SelectedindoorNormal = false;
                        EditingAnswersDictionary("2.1B", true);
                        AutoSectionOpening();
                        AddingToDictionary(QUESTION_TAG_KEY_2_1B, selectedindoorClimate);
                    }
                    break;
            }
        }

        /// <summary>
        /// Mirror of the indoor temperature toggle for part 2.2A. It writes the 2.2A flag and the
        /// outdoor temperature tag.
        /// </summary>
        public void Question2_2aAction(string selectedoutdoorTemp)
        {
            switch (selectedoutdoorTemp)
            {
                case "Hot":
                    if (SelectedoutdoorHot)
                    {
                        SelectedoutdoorHot = false;
                        SelectedoutdoorCold = false;
                        SelectedoutdoorModerate = false;
                        EditingAnswersDictionary("2.2A", false);
                        AddingToDictionary(QUESTION_TAG_KEY_2_2A, null);
                    }
                    else
                    {
                        SelectedoutdoorHot = true;
                        SelectedoutdoorCold = false;
                        SelectedoutdoorModerate = false;
                        EditingAnswersDictionary("2.2A", true);
                        AutoSectionOpening();
                        AddingToDictionary(QUESTION_TAG_KEY_2_2A, selectedoutdoorTemp);
                    }
                    break;

                case "Moderate":
                    if (SelectedoutdoorModerate)
                    {
                        SelectedoutdoorHot = false;
                        SelectedoutdoorCold = false;
                        SelectedoutdoorModerate = false;
                        EditingAnswersDictionary("2.2A", false);
                        AddingToDictionary(QUESTION_TAG_KEY_2_2A, null);
                    }
                    else
                    {
                        SelectedoutdoorHot = false;
                        SelectedoutdoorCold = false;
                        SelectedoutdoorModerate = true;
                        EditingAnswersDictionary("2.2A", true);
                        AutoSectionOpening();
                        AddingToDictionary(QUESTION_TAG_KEY_2_2A, selectedoutdoorTemp);
                    }
                    break;

                // This case matches "Cold". A "Cool" parameter, which the indoor question uses,
                // falls through here with no change.
                case "Cold":
                    if (SelectedoutdoorCold)
                    {
                        SelectedoutdoorHot = false;
                        SelectedoutdoorCold = false;
                        SelectedoutdoorModerate = false;
                        EditingAnswersDictionary("2.2A", false);
                        AddingToDictionary(QUESTION_TAG_KEY_2_2A, null);
                    }
                    else
                    {
                        SelectedoutdoorHot = false;
                        SelectedoutdoorCold = true;
                        SelectedoutdoorModerate = false;
                        EditingAnswersDictionary("2.2A", true);
                        AutoSectionOpening();
                        AddingToDictionary(QUESTION_TAG_KEY_2_2A, selectedoutdoorTemp);
                    }
                    break;
            }
        }

        /// <summary>
        /// Mirror of the indoor humidity toggle for part 2.2B. It writes the 2.2B flag and the
        /// outdoor humidity tag.
        /// </summary>
        public void Question2_2bAction(string selectedoutdoorClimate)
        {
            switch (selectedoutdoorClimate)
            {
                case "Humid":
                    if (SelectedoutdoorHumid)
                    {
                        SelectedoutdoorHumid = false;
                        SelectedoutdoorDry = false;
                        SelectedoutdoorNormal = false;
                        EditingAnswersDictionary("2.2B", false);
                        AddingToDictionary(QUESTION_TAG_KEY_2_2B, null);
                    }
                    else
                    {
                        SelectedoutdoorHumid = true;
                        SelectedoutdoorDry = false;
                        SelectedoutdoorNormal = false;
                        EditingAnswersDictionary("2.2B", true);
                        AutoSectionOpening();
                        AddingToDictionary(QUESTION_TAG_KEY_2_2B, selectedoutdoorClimate);
                    }
                    break;

                case "Normal":
                    if (SelectedoutdoorNormal)
                    {
                        SelectedoutdoorHumid = false;
                        SelectedoutdoorDry = false;
                        SelectedoutdoorNormal = false;
                        EditingAnswersDictionary("2.2B", false);
                        AddingToDictionary(QUESTION_TAG_KEY_2_2B, null);
                    }
                    else
                    {
                        SelectedoutdoorHumid = false;
                        SelectedoutdoorDry = false;
                        SelectedoutdoorNormal = true;
                        EditingAnswersDictionary("2.2B", true);
                        AutoSectionOpening();
                        AddingToDictionary(QUESTION_TAG_KEY_2_2B, selectedoutdoorClimate);
                    }
                    break;

                case "Dry":
                    if (SelectedoutdoorDry)
                    {
                        SelectedoutdoorHumid = false;
                        SelectedoutdoorDry = false;
                        SelectedoutdoorNormal = false;
                        EditingAnswersDictionary("2.2B", false);
                        AddingToDictionary(QUESTION_TAG_KEY_2_2B, null);
                    }
                    else
                    {
                        SelectedoutdoorHumid = false;
                        SelectedoutdoorDry = true;
                        SelectedoutdoorNormal = false;
                        EditingAnswersDictionary("2.2B", true);
                        AutoSectionOpening();
                        AddingToDictionary(QUESTION_TAG_KEY_2_2B, selectedoutdoorClimate);
                    }
                    break;
            }
        }

        /// <summary>
        /// The stored answer is the parameter itself, "Yes" or "No".
        /// </summary>
        public void Question2_4Action(string selection)
        {
            switch (selection)
            {
                // This is a yes/no toggle with the same rules as the single-choice questions: tap
                // again to clear.
                case "Yes":
                    if (Question2_4RadioYES)
                    {
                        Question2_4RadioYES = false;
                        Question2_4RadioNO = false;
                        EditingAnswersDictionary("2.4", false);
                        AddingToDictionary(QUESTION_TAG_KEY_2_4, null);
                    }

                    else
                    {
                        Question2_4RadioYES = true;
                        Question2_4RadioNO = false;
                        EditingAnswersDictionary("2.4", true);
                        AutoSectionOpening();
                        AddingToDictionary(QUESTION_TAG_KEY_2_4, selection);
                    }
                    break;
                case "No":
                    if (Question2_4RadioNO)
                    {
                        Question2_4RadioYES = false;
                        Question2_4RadioNO = false;
                        EditingAnswersDictionary("2.4", false);
                        AddingToDictionary(QUESTION_TAG_KEY_2_4, null);
                    }
                    else
                    {
                        Question2_4RadioYES = false;
                        Question2_4RadioNO = true;
                        EditingAnswersDictionary("2.4", true);
                        AutoSectionOpening();
                        AddingToDictionary(QUESTION_TAG_KEY_2_4, selection);
                    }
                    break;
            }
        }

        /// <summary>
        /// Multi-choice question 3.1 with an exclusive "none". A null or unmatched parameter skips
        /// the switch but still reaches the block at the end, which stores the current list again.
        /// </summary>
        public void Question3_1Action(string Routineselection)
        {
            if (Routineselection != null)
            {
                switch (Routineselection)
                {
                    case "makeup remover":
                        // Deselecting drops this option from the list. When others remain, the
                        // block after the switch rewrites the stored text from them.
                        if (MakeupRemoverRadio)
                        {
                            MakeupRemoverRadio = false;
                            // Clearing None3_1Radio here has no visible effect, because "none" is
                            // never selected at the same time as a real option.
                            None3_1Radio = false;

                            if (Answer3_1List.Contains(Routineselection))
                            {
                                Answer3_1List.Remove(Routineselection);
                            }

                            // The question counts as unanswered only when no option, including
                            // "none", is left selected.
                            if (!MakeupRemoverRadio && !CleanserRadio && !SoapRadio && !PollutionRemoverRadio && !None3_1Radio)
                            {
                                EditingAnswersDictionary("3.1", false);
                            }
                        }
                        else
                        {
                            // Picking a real option after "none" drops "none", so the two are
                            // never sent together.
                            if (Answer3_1List.Contains("none"))
                            {
                                Answer3_1List.Clear();
                            }

                            MakeupRemoverRadio = true;
                            None3_1Radio = false;
                            // Appended at the end, so the answer keeps pick order. For example,
                            // picking cleanser, then soap, then removing cleanser leaves "soap".
                            Answer3_1List.Add(Routineselection);
                        }
                        break;

                    case "cleanser":
                        if (CleanserRadio)
                        {
                            CleanserRadio = false;
                            None3_1Radio = false;
                            if (Answer3_1List.Contains(Routineselection))
                            {
                                Answer3_1List.Remove(Routineselection);
                            }

                            if (!MakeupRemoverRadio && !CleanserRadio && !SoapRadio && !PollutionRemoverRadio && !None3_1Radio)
                            {
                                EditingAnswersDictionary("3.1", false);
                            }
                        }
                        else
                        {
                            if (Answer3_1List.Contains("none"))
                            {
                                Answer3_1List.Clear();
                            }

                            CleanserRadio = true;
                            None3_1Radio = false;
                            Answer3_1List.Add(Routineselection);
                        }
                        break;

                    case "soap":
                        if (SoapRadio)
                        {
                            SoapRadio = false;
                            None3_1Radio = false;
                            if (Answer3_1List.Contains(Routineselection))
                            {
                                Answer3_1List.Remove(Routineselection);
                            }

                            if (!MakeupRemoverRadio && !CleanserRadio && !SoapRadio && !PollutionRemoverRadio && !None3_1Radio)
                            {
                                EditingAnswersDictionary("3.1", false);
                            }
                        }
                        else
                        {
                            if (Answer3_1List.Contains("none"))
                            {
                                Answer3_1List.Clear();
                            }

                            SoapRadio = true;
                            None3_1Radio = false;
                            Answer3_1List.Add(Routineselection);
                        }
                        break;

                    case "pollution remover":
                        if (PollutionRemoverRadio)
                        {
                            PollutionRemoverRadio = false;
                            None3_1Radio = false;
                            if (Answer3_1List.Contains(Routineselection))
                            {
                                Answer3_1List.Remove(Routineselection);
                            }

                            if (!MakeupRemoverRadio && !CleanserRadio && !SoapRadio && !PollutionRemoverRadio && !None3_1Radio)
                            {
                                EditingAnswersDictionary("3.1", false);
                            }
                        }
                        else
                        {
                            if (Answer3_1List.Contains("none"))
                            {
                                Answer3_1List.Clear();
                            }

                            PollutionRemoverRadio = true;
                            None3_1Radio = false;
                            Answer3_1List.Add(Routineselection);
                        }
                        break;

                    // "none" excludes every other option. Selecting it clears the list and all
                    // flags, and tapping it again clears the whole answer.
                    case "none":
                        // Tapping "none" while it is selected is the only path in this method that
                        // removes the stored 3.1 text directly.
                        if (None3_1Radio)
                        {
                            MakeupRemoverRadio = false;
                            CleanserRadio = false;
                            SoapRadio = false;
                            PollutionRemoverRadio = false;
                            None3_1Radio = false;
                            EditingAnswersDictionary("3.1", false);
                            Answer3_1List.Clear();
                            AddingToDictionary(QUESTION_TAG_KEY_3_1, null);
                        }
                        else
                        {
                            MakeupRemoverRadio = false;
                            CleanserRadio = false;
                            SoapRadio = false;
                            PollutionRemoverRadio = false;
                            None3_1Radio = true;
                            Answer3_1List.Clear();
                            // The list then holds only "none", so the block below stores "none" as
                            // the answer and marks 3.1 answered.
                            Answer3_1List.Add(Routineselection);
                        }
                        break;
                }
            }

            // The list holds the current selection in the order it was picked. On the first item
            // the question is marked answered and sections may open. After that, only the stored
            // string is refreshed.
            if (Answer3_1List.Count > 0)
            {
                // With two or more items the question was already marked answered when the first
                // one was picked, so only the text changes.
                if (Answer3_1List.Count == 1)
                {
                    // Count == 1 is also reached when options are removed down to one. Marking the
                    // flag again and recomputing the sections then gives the same result as
                    // before.
                    EditingAnswersDictionary("3.1", true);
                    AutoSectionOpening();
                }
                ConcatList(QUESTION_TAG_KEY_3_1, Answer3_1List);
            }
        }

        /// <summary>
        /// Multi-choice question 3.2, following the same pattern as 3.1, with six options plus an
        /// exclusive "none".
        /// </summary>
        public void Question3_2Action(string Moisturizerselection)
        {
            if (Moisturizerselection != null)
            {
                switch (Moisturizerselection)
                {
                    case "lotion or tonic":
                        if (LotionRadio)
                        {
                            // Here None3_2Radio is cleared before the option flag, the reverse of
                            // 3.1. The setters are independent, so the order has no effect.
                            None3_2Radio = false;
                            LotionRadio = false;
                            if (Answer3_2List.Contains(Moisturizerselection))
                            {
                                Answer3_2List.Remove(Moisturizerselection);
                            }

                            // Every option of 3.2, including "none", is checked before the
                            // question is marked unanswered.
                            if (!LotionRadio && !DayCremeRadio && !NightCremeRadio && !MoistMaskRadio && !MoistMakeUpRadio && !MoistFoundationRadio && !None3_2Radio)
                            {
                                EditingAnswersDictionary("3.2", false);
                            }
                        }
                        else
                        {
                            if (Answer3_2List.Contains("none"))
                            {
                                Answer3_2List.Clear();
                            }

                            None3_2Radio = false;
                            LotionRadio = true;
                            // The option text is the parameter, so a joined answer reads, for
                            // example, "lotion or tonic, day cream".
                            Answer3_2List.Add(Moisturizerselection);
                        }
                        break;

                    case "day cream":
                        if (DayCremeRadio)
                        {
                            None3_2Radio = false;
                            DayCremeRadio = false;
                            if (Answer3_2List.Contains(Moisturizerselection))
                            {
                                Answer3_2List.Remove(Moisturizerselection);
                            }

                            if (!LotionRadio && !DayCremeRadio && !NightCremeRadio && !MoistMaskRadio && !MoistMakeUpRadio && !MoistFoundationRadio && !None3_2Radio)
                            {
                                EditingAnswersDictionary("3.2", false);
                            }
                        }
                        else
                        {
                            if (Answer3_2List.Contains("none"))
                            {
                                Answer3_2List.Clear();
                            }

                            None3_2Radio = false;
                            DayCremeRadio = true;
                            Answer3_2List.Add(Moisturizerselection);
                        }
                        break;

                    case "night cream":
                        if (NightCremeRadio)
                        {
                            None3_2Radio = false;
                            NightCremeRadio = false;
                            if (Answer3_2List.Contains(Moisturizerselection))
                            {
                                Answer3_2List.Remove(Moisturizerselection);
                            }

                            if (!LotionRadio && !DayCremeRadio && !NightCremeRadio && !MoistMaskRadio && !MoistMakeUpRadio && !MoistFoundationRadio && !None3_2Radio)
                            {
                                EditingAnswersDictionary("3.2", false);
                            }
                        }
                        else
                        {
                            if (Answer3_2List.Contains("none"))
                            {
                                Answer3_2List.Clear();
                            }

                            None3_2Radio = false;
                            NightCremeRadio = true;
                            Answer3_2List.Add(Moisturizerselection);
                        }
                        break;

                    case "moisturizing mask":
                        if (MoistMaskRadio)
                        {
                            None3_2Radio = false;
                            MoistMaskRadio = false;
                            if (Answer3_2List.Contains(Moisturizerselection))
                            {
                                Answer3_2List.Remove(Moisturizerselection);
                            }

                            if (!LotionRadio && !DayCremeRadio && !NightCremeRadio && !MoistMaskRadio && !MoistMakeUpRadio && !MoistFoundationRadio && !None3_2Radio)
                            {
                                EditingAnswersDictionary("3.2", false);
                            }
                        }
                        else
                        {
                            if (Answer3_2List.Contains("none"))
                            {
                                Answer3_2List.Clear();
                            }

                            None3_2Radio = false;
                            MoistMaskRadio = true;
                            Answer3_2List.Add(Moisturizerselection);
                        }
                        break;

                    case "moisturizing makeup primer":
                        if (MoistMakeUpRadio)
                        {
                            None3_2Radio = false;
                            MoistMakeUpRadio = false;
                            if (Answer3_2List.Contains(Moisturizerselection))
                            {
                                Answer3_2List.Remove(Moisturizerselection);
                            }

                            if (!LotionRadio && !DayCremeRadio && !NightCremeRadio && !MoistMaskRadio && !MoistMakeUpRadio && !MoistFoundationRadio && !None3_2Radio)
                            {
                                EditingAnswersDictionary("3.2", false);
                            }
                        }
                        else
                        {
                            if (Answer3_2List.Contains("none"))
                            {
                                Answer3_2List.Clear();
                            }

                            None3_2Radio = false;
                            MoistMakeUpRadio = true;
                            Answer3_2List.Add(Moisturizerselection);
                        }
                        break;

                    case "moisturizing foundation":
                        if (MoistFoundationRadio)
                        {
                            None3_2Radio = false;
                            MoistFoundationRadio = false;
                            if (Answer3_2List.Contains(Moisturizerselection))
                            {
                                Answer3_2List.Remove(Moisturizerselection);
                            }

                            if (!LotionRadio && !DayCremeRadio && !NightCremeRadio && !MoistMaskRadio && !MoistMakeUpRadio && !MoistFoundationRadio && !None3_2Radio)
                            {
                                EditingAnswersDictionary("3.2", false);
                            }
                        }
                        else
                        {
                            if (Answer3_2List.Contains("none"))
                            {
                                Answer3_2List.Clear();
                            }

                            None3_2Radio = false;
                            MoistFoundationRadio = true;
                            Answer3_2List.Add(Moisturizerselection);
                        }
                        break;

                    case "none":
                        if (None3_2Radio)
                        {
                            // Deselecting "none" clears every 3.2 flag, the list, the answered
                            // flag and the stored text together.
                            None3_2Radio = false;
                            LotionRadio = false;
                            DayCremeRadio = false;
                            NightCremeRadio = false;
                            MoistMaskRadio = false;
                            MoistMakeUpRadio = false;
                            MoistFoundationRadio = false;
                            EditingAnswersDictionary("3.2", false);
                            Answer3_2List.Clear();
                            AddingToDictionary(QUESTION_TAG_KEY_3_2, null);
                        }
                        else
                        {
                            // Selecting "none" replaces any picked moisturizers with the single
                            // entry "none".
                            None3_2Radio = true;
                            LotionRadio = false;
                            DayCremeRadio = false;
                            NightCremeRadio = false;
                            MoistMaskRadio = false;
                            MoistMakeUpRadio = false;
                            MoistFoundationRadio = false;
                            Answer3_2List.Clear();
                            Answer3_2List.Add(Moisturizerselection);
                        }
                        break;
                }
            }

            // As in 3.1, the answered flag and section check run when exactly one entry remains,
            // and the stored text is rebuilt on every pass that leaves the list non-empty.
            if (Answer3_2List.Count > 0)
            {
                if (Answer3_2List.Count == 1)
                {
                    EditingAnswersDictionary("3.2", true);
                    AutoSectionOpening();
                }
                ConcatList(QUESTION_TAG_KEY_3_2, Answer3_2List);
            }
        }

        /// <summary>
        /// Multi-choice question 3.3 with five options and an exclusive "none".
        /// </summary>
        public void Question3_3Action(string enhanceSelection)
        {
            if (enhanceSelection != null)
            {
                switch (enhanceSelection)
                {
                    case "serum":
                        if (SerumRadio)
                        {
                            SerumRadio = false;
                            None3_3Radio = false;
                            if (Answer3_3List.Contains(enhanceSelection))
                            {
                                Answer3_3List.Remove(enhanceSelection);
                            }

                            // Removing one enhancement leaves the question answered while any
                            // other option stays picked.
                            if (!SerumRadio && !VitaminRadio && !AntiAgeingRadio && !NourishingMaskRadio && !SkinEnhancingRadio && !None3_3Radio)
                            {
                                EditingAnswersDictionary("3.3", false);
                            }
                        }
                        else
                        {
                            if (Answer3_3List.Contains("none"))
                            {
                                Answer3_3List.Clear();
                            }

                            SerumRadio = true;
                            None3_3Radio = false;
                            Answer3_3List.Add(enhanceSelection);
                        }
                        break;

                    case "vitamin booster":
                        if (VitaminRadio)
                        {
                            VitaminRadio = false;
                            None3_3Radio = false;
                            if (Answer3_3List.Contains(enhanceSelection))
                            {
                                Answer3_3List.Remove(enhanceSelection);
                            }

                            if (!SerumRadio && !VitaminRadio && !AntiAgeingRadio && !NourishingMaskRadio && !SkinEnhancingRadio && !None3_3Radio)
                            {
                                EditingAnswersDictionary("3.3", false);
                            }
                        }
                        else
                        {
                            if (Answer3_3List.Contains("none"))
                            {
                                Answer3_3List.Clear();
                            }

                            VitaminRadio = true;
                            None3_3Radio = false;
                            Answer3_3List.Add(enhanceSelection);
                        }
                        break;

                    case "anti-ageing cream":
                        if (AntiAgeingRadio)
                        {
                            AntiAgeingRadio = false;
                            None3_3Radio = false;
                            if (Answer3_3List.Contains(enhanceSelection))
                            {
                                Answer3_3List.Remove(enhanceSelection);
                            }

                            if (!SerumRadio && !VitaminRadio && !AntiAgeingRadio && !NourishingMaskRadio && !SkinEnhancingRadio && !None3_3Radio)
                            {
                                EditingAnswersDictionary("3.3", false);
                            }
                        }
                        else
                        {
                            if (Answer3_3List.Contains("none"))
                            {
                                Answer3_3List.Clear();
                            }

                            AntiAgeingRadio = true;
                            None3_3Radio = false;
                            Answer3_3List.Add(enhanceSelection);
                        }

                        break;

                    case "nourishing mask":
                        if (NourishingMaskRadio)
                        {
                            NourishingMaskRadio = false;
                            None3_3Radio = false;
                            if (Answer3_3List.Contains(enhanceSelection))
                            {
                                Answer3_3List.Remove(enhanceSelection);
                            }

                            if (!SerumRadio && !VitaminRadio && !AntiAgeingRadio && !NourishingMaskRadio && !SkinEnhancingRadio && !None3_3Radio)
                            {
                                EditingAnswersDictionary("3.3", false);
                            }
                        }
                        else
                        {
                            if (Answer3_3List.Contains("none"))
                            {
                                Answer3_3List.Clear();
                            }

                            NourishingMaskRadio = true;
                            None3_3Radio = false;
                            Answer3_3List.Add(enhanceSelection);
                        }

                        break;

                    case "skin-enhancing care":
                        if (SkinEnhancingRadio)
                        {
                            SkinEnhancingRadio = false;
                            None3_3Radio = false;
                            if (Answer3_3List.Contains(enhanceSelection))
                            {
                                Answer3_3List.Remove(enhanceSelection);
                            }

                            if (!SerumRadio && !VitaminRadio && !AntiAgeingRadio && !NourishingMaskRadio && !SkinEnhancingRadio && !None3_3Radio)
                            {
                                EditingAnswersDictionary("3.3", false);
                            }
                        }
                        else
                        {
                            if (Answer3_3List.Contains("none"))
                            {
                                Answer3_3List.Clear();
                            }

                            SkinEnhancingRadio = true;
                            None3_3Radio = false;
                            Answer3_3List.Add(enhanceSelection);
                        }

                        break;

                    case "none":
                        if (None3_3Radio)
                        {
                            None3_3Radio = false;
                            SerumRadio = false;
                            VitaminRadio = false;
                            AntiAgeingRadio = false;
                            NourishingMaskRadio = false;
                            SkinEnhancingRadio = false;
                            EditingAnswersDictionary("3.3", false);
                            Answer3_3List.Clear();
                            AddingToDictionary(QUESTION_TAG_KEY_3_3, null);
                        }
                        else
                        {
                            // Selecting "none" drops every picked enhancement. Its text is stored
                            // by the block after the switch.
                            None3_3Radio = true;
                            SerumRadio = false;
                            VitaminRadio = false;
                            AntiAgeingRadio = false;
                            NourishingMaskRadio = false;
                            SkinEnhancingRadio = false;
                            Answer3_3List.Clear();
                            Answer3_3List.Add(enhanceSelection);
                        }
                        break;
                }
            }

            // Completing 3.3 can be one of the steps that opens section 4.
            if (Answer3_3List.Count > 0)
            {
                if (Answer3_3List.Count == 1)
                {
                    EditingAnswersDictionary("3.3", true);
                    AutoSectionOpening();
                }
                ConcatList(QUESTION_TAG_KEY_3_3, Answer3_3List);
            }
        }

        /// <summary>
        /// Multi-choice question 3.4 with four protection options and an exclusive "none".
        /// </summary>
        public void Question3_4Action(string selection)
        {
            if (selection != null)
            {
                switch (selection)
                {
                    case "UV protection":
                        if (UV_ProtectRadio)
                        {
                            UV_ProtectRadio = false;
                            None3_4Radio = false;
                            if (Answer3_4List.Contains(selection))
                            {
                                Answer3_4List.Remove(selection);
                            }

                            // 3.4 stays answered while any one of its protection options is still
                            // picked.
                            if (!UV_ProtectRadio && !PollutionProtectRadio && !ClothesRadio && !ShadeRadio && !None3_4Radio)
                            {
                                EditingAnswersDictionary("3.4", false);
                            }
                        }
                        else
                        {
                            if (Answer3_4List.Contains("none"))
                            {
                                Answer3_4List.Clear();
                            }

                            UV_ProtectRadio = true;
                            None3_4Radio = false;
                            // The stored text uses the parameter strings as given, including the
                            // capital "UV".
                            Answer3_4List.Add(selection);
                        }
                        break;

                    case "pollution protection":
                        if (PollutionProtectRadio)
                        {
                            PollutionProtectRadio = false;
                            None3_4Radio = false;
                            if (Answer3_4List.Contains(selection))
                            {
                                Answer3_4List.Remove(selection);
                            }

                            if (!UV_ProtectRadio && !PollutionProtectRadio && !ClothesRadio && !ShadeRadio && !None3_4Radio)
                            {
                                EditingAnswersDictionary("3.4", false);
                            }
                        }
                        else
                        {
                            if (Answer3_4List.Contains("none"))
                            {
                                Answer3_4List.Clear();
                            }

                            PollutionProtectRadio = true;
                            None3_4Radio = false;
                            Answer3_4List.Add(selection);
                        }

                        break;

                    case "clothing":
                        if (ClothesRadio)
                        {
                            ClothesRadio = false;
                            None3_4Radio = false;
                            if (Answer3_4List.Contains(selection))
                            {
                                Answer3_4List.Remove(selection);
                            }

                            if (!UV_ProtectRadio && !PollutionProtectRadio && !ClothesRadio && !ShadeRadio && !None3_4Radio)
                            {
                                EditingAnswersDictionary("3.4", false);
                            }
                        }
                        else
                        {
                            if (Answer3_4List.Contains("none"))
                            {
                                Answer3_4List.Clear();
                            }

                            ClothesRadio = true;
                            None3_4Radio = false;
                            Answer3_4List.Add(selection);
                        }

                        break;

                    case "shade":
                        if (ShadeRadio)
                        {
                            ShadeRadio = false;
                            None3_4Radio = false;
                            if (Answer3_4List.Contains(selection))
                            {
                                Answer3_4List.Remove(selection);
                            }

                            if (!UV_ProtectRadio && !PollutionProtectRadio && !ClothesRadio && !ShadeRadio && !None3_4Radio)
                            {
                                EditingAnswersDictionary("3.4", false);
                            }
                        }
                        else
                        {
                            if (Answer3_4List.Contains("none"))
                            {
                                Answer3_4List.Clear();
                            }

                            ShadeRadio = true;
                            None3_4Radio = false;
                            Answer3_4List.Add(selection);
                        }

                        break;

                    case "none":
                        if (None3_4Radio)
                        {
                            // All four option flags are cleared together with "none".
                            UV_ProtectRadio = false;
                            PollutionProtectRadio = false;
                            ClothesRadio = false;
                            ShadeRadio = false;
                            None3_4Radio = false;
                            EditingAnswersDictionary("3.4", false);
                            Answer3_4List.Clear();
                            AddingToDictionary(QUESTION_TAG_KEY_3_4, null);
                        }
                        else
                        {
                            UV_ProtectRadio = false;
                            PollutionProtectRadio = false;
                            ClothesRadio = false;
                            ShadeRadio = false;
                            None3_4Radio = true;
                            Answer3_4List.Clear();
                            Answer3_4List.Add(selection);
                        }
                        break;
                }
            }

            if (Answer3_4List.Count > 0)
            {
                if (Answer3_4List.Count == 1)
                {
                    EditingAnswersDictionary("3.4", true);
                    AutoSectionOpening();
                }
                ConcatList(QUESTION_TAG_KEY_3_4, Answer3_4List);
            }
        }

        /// <summary>
        /// Multi-choice question 3.5 with five exfoliation options and an exclusive "none".
        /// </summary>
        public void Question3_5Action(string selection)
        {
            if (selection != null)
            {
                switch (selection)
                {
                    case "scrub":
                        if (ScrubRadio)
                        {
                            ScrubRadio = false;
                            None3_5Radio = false;
                            if (Answer3_5List.Contains(selection))
                            {
                                Answer3_5List.Remove(selection);
                            }

                            // 3.5 stays answered while any exfoliation option is still picked.
                            if (!ScrubRadio && !ExfoliantRadio && !LaserRadio && !HomePeelingRadio && !PeelingProcedureRadio && !None3_5Radio)
                            {
                                EditingAnswersDictionary("3.5", false);
                            }
                        }
                        else
                        {
                            if (Answer3_5List.Contains("none"))
                            {
                                Answer3_5List.Clear();
                            }

                            ScrubRadio = true;
                            None3_5Radio = false;
                            Answer3_5List.Add(selection);
                        }
                        break;

                    case "exfoliant":
                        if (ExfoliantRadio)
                        {
                            ExfoliantRadio = false;
                            None3_5Radio = false;
                            if (Answer3_5List.Contains(selection))
                            {
                                Answer3_5List.Remove(selection);
                            }

                            if (!ScrubRadio && !ExfoliantRadio && !LaserRadio && !HomePeelingRadio && !PeelingProcedureRadio && !None3_5Radio)
                            {
                                EditingAnswersDictionary("3.5", false);
                            }
                        }

                        else
                        {
                            if (Answer3_5List.Contains("none"))
                            {
                                Answer3_5List.Clear();
                            }

                            ExfoliantRadio = true;
                            None3_5Radio = false;
                            Answer3_5List.Add(selection);
                        }

                        break;

                    case "laser":
                        if (LaserRadio)
                        {
                            LaserRadio = false;
                            None3_5Radio = false;
                            if (Answer3_5List.Contains(selection))
                            {
                                Answer3_5List.Remove(selection);
                            }

                            if (!ScrubRadio && !ExfoliantRadio && !LaserRadio && !HomePeelingRadio && !PeelingProcedureRadio && !None3_5Radio)
                            {
                                EditingAnswersDictionary("3.5", false);
                            }
                        }
                        else
                        {
                            if (Answer3_5List.Contains("none"))
                            {
                                Answer3_5List.Clear();
                            }

                            LaserRadio = true;
                            None3_5Radio = false;
                            Answer3_5List.Add(selection);
                        }

                        break;

                    case "home peeling":
                        if (HomePeelingRadio)
                        {
                            HomePeelingRadio = false;
                            None3_5Radio = false;
                            if (Answer3_5List.Contains(selection))
                            {
                                Answer3_5List.Remove(selection);
                            }

                            if (!ScrubRadio && !ExfoliantRadio && !LaserRadio && !HomePeelingRadio && !PeelingProcedureRadio && !None3_5Radio)
                            {
                                EditingAnswersDictionary("3.5", false);
                            }
                        }
                        else
                        {
                            if (Answer3_5List.Contains("none"))
                            {
                                Answer3_5List.Clear();
                            }

                            HomePeelingRadio = true;
                            None3_5Radio = false;
                            Answer3_5List.Add(selection);
                        }

                        break;

                    case "peeling procedure":
                        if (PeelingProcedureRadio)
                        {
                            PeelingProcedureRadio = false;
                            None3_5Radio = false;
                            if (Answer3_5List.Contains(selection))
                            {
                                Answer3_5List.Remove(selection);
                            }

                            if (!ScrubRadio && !ExfoliantRadio && !LaserRadio && !HomePeelingRadio && !PeelingProcedureRadio && !None3_5Radio)
                            {
                                EditingAnswersDictionary("3.5", false);
                            }
                        }
                        else
                        {
                            if (Answer3_5List.Contains("none"))
                            {
                                Answer3_5List.Clear();
                            }

                            PeelingProcedureRadio = true;
                            None3_5Radio = false;
                            Answer3_5List.Add(selection);
                        }

                        break;

                    case "none":
                        if (None3_5Radio)
                        {
                            ScrubRadio = false;
                            ExfoliantRadio = false;
                            LaserRadio = false;
                            HomePeelingRadio = false;
                            PeelingProcedureRadio = false;
                            None3_5Radio = false;
                            EditingAnswersDictionary("3.5", false);
                            Answer3_5List.Clear();
                            AddingToDictionary(QUESTION_TAG_KEY_3_5, null);
                        }
                        else
                        {
                            ScrubRadio = false;
                            ExfoliantRadio = false;
                            LaserRadio = false;
                            HomePeelingRadio = false;
                            PeelingProcedureRadio = false;
                            None3_5Radio = true;
                            Answer3_5List.Clear();
                            // The list holds only "none", and the block below stores it as the
                            // whole answer.
                            Answer3_5List.Add(selection);
                        }
                        break;
                }
            }

            // Once 3.5 is answered, section 4 opens only if 3.1 to 3.4 and 3.6 are answered too.
            if (Answer3_5List.Count > 0)
            {
                if (Answer3_5List.Count == 1)
                {
                    EditingAnswersDictionary("3.5", true);
                    AutoSectionOpening();
                }
                ConcatList(QUESTION_TAG_KEY_3_5, Answer3_5List);
            }
        }

        /// <summary>
        /// No null guard is used here, since a null parameter matches no case and nothing changes.
        /// </summary>
        public void Question3_6Action(string selection)
        {

            switch (selection)
            {
                // Yes and No exclude each other, and tapping the selected one again leaves 3.6
                // unanswered.
                case "Yes":
                    if (Question3_6RadioYES)
                    {
                        Question3_6RadioYES = false;
                        Question3_6RadioNO = false;
                        EditingAnswersDictionary("3.6", false);
                        AddingToDictionary(QUESTION_TAG_KEY_3_6, null);
                    }

                    else
                    {
                        Question3_6RadioYES = true;
                        Question3_6RadioNO = false;
                        EditingAnswersDictionary("3.6", true);
                        AutoSectionOpening();
                        AddingToDictionary(QUESTION_TAG_KEY_3_6, selection);
                    }
                    break;
                case "No":
                    if (Question3_6RadioNO)
                    {
                        Question3_6RadioYES = false;
                        Question3_6RadioNO = false;
                        EditingAnswersDictionary("3.6", false);
                        AddingToDictionary(QUESTION_TAG_KEY_3_6, null);
                    }
                    else
                    {
                        Question3_6RadioYES = false;
                        Question3_6RadioNO = true;
                        EditingAnswersDictionary("3.6", true);
                        AutoSectionOpening();
                        AddingToDictionary(QUESTION_TAG_KEY_3_6, selection);
                    }
                    break;
            }
        }

        /// <summary>
        /// The stored text is the literal "Yes" or "No", the same as the parameter in these cases.
        /// </summary>
        public void Question4_1Action(string selection)
        {

            switch (selection)
            {
                case "Yes":
                    if (Question4_1RadioYES)
                    {
                        Question4_1RadioYES = false;
                        Question4_1RadioNO = false;
                        EditingAnswersDictionary("4.1", false);
                        AddingToDictionary(QUESTION_TAG_KEY_4_1, null);
                    }

                    else
                    {
                        // Nothing is opened after section 4, so this does not call
                        // AutoSectionOpening. AllAnswered is next recomputed by the 4.2 action or
                        // another answer.
                        Question4_1RadioYES = true;
                        Question4_1RadioNO = false;
                        EditingAnswersDictionary("4.1", true);
                        AddingToDictionary(QUESTION_TAG_KEY_4_1, "Yes");
                    }
                    break;
                case "No":
                    if (Question4_1RadioNO)
                    {
                        Question4_1RadioYES = false;
                        Question4_1RadioNO = false;
                        EditingAnswersDictionary("4.1", false);
                        AddingToDictionary(QUESTION_TAG_KEY_4_1, null);
                    }
                    else
                    {
                        Question4_1RadioYES = false;
                        Question4_1RadioNO = true;
                        EditingAnswersDictionary("4.1", true);
                        AddingToDictionary(QUESTION_TAG_KEY_4_1, "No");
                    }
                    break;
            }
        }


        public void Question4_2Action(string ConcernSelection)
        {
            // The options for 4.2 work as a single choice: picking one clears the others, and
            // tapping the picked one again clears the answer.
            if (ConcernSelection != null)
            {
                switch (ConcernSelection)
                {
                    case "ageing":
                        if (AgeingRadio)
                        {
                            AgeingRadio = false;
                            DehydrationRadio = false;
                            DullSkinRadio = false;
                            SensitivityRadio = false;
                            BreakoutsRadio = false;
                            EditingAnswersDictionary("4.2", false);
                            AddingToDictionary(QUESTION_TAG_KEY_4_2, null);
                        }
                        else
                        {
                            AgeingRadio = true;
                            DehydrationRadio = false;
                            DullSkinRadio = false;
                            SensitivityRadio = false;
                            BreakoutsRadio = false;
                            EditingAnswersDictionary("4.2", true);
                            // No AutoSectionOpening here. It runs once at the end of the method
                            // for every path, deselection included.
                            AddingToDictionary(QUESTION_TAG_KEY_4_2, ConcernSelection);
                        }

                        break;

                    case "dehydration":
                        if (DehydrationRadio)
                        {
                            AgeingRadio = false;
                            DehydrationRadio = false;
                            DullSkinRadio = false;
                            SensitivityRadio = false;
                            BreakoutsRadio = false;
                            EditingAnswersDictionary("4.2", false);
                            AddingToDictionary(QUESTION_TAG_KEY_4_2, null);
                        }
                        else
                        {
                            AgeingRadio = false;
                            DehydrationRadio = true;
                            DullSkinRadio = false;
                            SensitivityRadio = false;
                            BreakoutsRadio = false;
                            EditingAnswersDictionary("4.2", true);
                            AddingToDictionary(QUESTION_TAG_KEY_4_2, ConcernSelection);
                        }
                        break;

                    case "dull skin":
                        if (DullSkinRadio)
                        {
                            AgeingRadio = false;
                            DehydrationRadio = false;
                            DullSkinRadio = false;
                            SensitivityRadio = false;
                            BreakoutsRadio = false;
                            EditingAnswersDictionary("4.2", false);
                            AddingToDictionary(QUESTION_TAG_KEY_4_2, null);
                        }
                        else
                        {
                            AgeingRadio = false;
                            DehydrationRadio = false;
                            DullSkinRadio = true;
                            SensitivityRadio = false;
                            BreakoutsRadio = false;
                            EditingAnswersDictionary("4.2", true);
                            AddingToDictionary(QUESTION_TAG_KEY_4_2, ConcernSelection);
                        }
                        break;

                    case "sensitivity":
                        if (SensitivityRadio)
                        {
                            AgeingRadio = false;
                            DehydrationRadio = false;
                            DullSkinRadio = false;
                            SensitivityRadio = false;
                            BreakoutsRadio = false;
                            EditingAnswersDictionary("4.2", false);
                            AddingToDictionary(QUESTION_TAG_KEY_4_2, null);
                        }
                        else
                        {
                            AgeingRadio = false;
                            DehydrationRadio = false;
                            DullSkinRadio = false;
                            SensitivityRadio = true;
                            BreakoutsRadio = false;
                            EditingAnswersDictionary("4.2", true);
                            AddingToDictionary(QUESTION_TAG_KEY_4_2, ConcernSelection);
                        }
                        break;

                    case "breakouts":
                        if (BreakoutsRadio)
                        {
                            AgeingRadio = false;
                            DehydrationRadio = false;
                            DullSkinRadio = false;
                            SensitivityRadio = false;
                            BreakoutsRadio = false;
                            EditingAnswersDictionary("4.2", false);
                            AddingToDictionary(QUESTION_TAG_KEY_4_2, null);
                        }
                        else
                        {
                            AgeingRadio = false;
                            DehydrationRadio = false;
                            DullSkinRadio = false;
                            SensitivityRadio = false;
                            BreakoutsRadio = true;
                            EditingAnswersDictionary("4.2", true);
                            AddingToDictionary(QUESTION_TAG_KEY_4_2, ConcernSelection);
                        }
                        break;
                }
            }


            // 4.2 is the last question, so answering it is when the user is told about anything
            // still open. The break shows the alert once, not once per gap.
            foreach (var dict in Answered)
            {
                // This runs on every 4.2 tap, including one that deselects, in which case 4.2
                // itself is in the list.
                if (dict.Value == false)
                {
                    UnansweredWarning();
                    break;
                }
            }

            // AllAnswered is refreshed here because the section 4 answers do not themselves call
            // AutoSectionOpening.
            AutoSectionOpening();
        }

        /// <summary>
        /// A heading tap toggles its section by hand, whether or not its questions are answered.
        /// </summary>
        public void Question1HeadingAction()
        {
            // Section 1 is never opened automatically, so once closed here it stays closed until
            // its heading is tapped again.
            if (Section1Visibility)
            {
                Section1Visibility = false;
            }
            else
            {
                Section1Visibility = true;
            }
        }

        /// <summary>
        /// A section closed here is opened again by the next AutoSectionOpening call whenever the
        /// section before it is complete.
        /// </summary>
        public void Question2HeadingAction()
        {
            if (Section2Visibility)
            {
                Section2Visibility = false;
            }
            else
            {
                Section2Visibility = true;
            }
        }

        /// <summary>
        /// Same toggle for section 3. AutoSectionOpening reopens it on its next call while all of
        /// section 2 is answered.
        /// </summary>
        public void Question3HeadingAction()
        {
            if (Section3Visibility)
            {
                Section3Visibility = false;
            }
            else
            {
                Section3Visibility = true;
            }
        }

        /// <summary>
        /// Same toggle for section 4, which AutoSectionOpening reopens on its next call while all
        /// of section 3 is answered.
        /// </summary>
        public void Question4HeadingAction()
        {
            if (Section4Visibility)
            {
                Section4Visibility = false;
            }
            else
            {
                Section4Visibility = true;
            }
        }
        #endregion

        #region Propriedades
        //Alert status

        public string QuestionnaireAnswerReviewTitle => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_REVIEW_ALERT_TITLE");
        /// <summary>
        /// Each read resolves the language provider again and fetches the text afresh, so these
        /// labels follow whatever the provider returns at the time of reading.
        /// </summary>
        public string QuestionnaireAnswerReviewMessage => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_REVIEW_ALERT_MESSAGE");
        public string QuestionnaireAnswerReviewSaveButton => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_REVIEW_ALERT_NO_BUTTON");
        public string QuestionnaireAnswerReviewKeepEditingButton => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_REVIEW_ALERT_YES_BUTTON");

        //preScanFlowTimerPrompt
        public string AlertTitle => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_TIMER_ALERT_TITLE");
        /// <summary>
        /// Texts for the in-app warning that notifyTime shows.
        /// </summary>
        public string AlertMessage => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_TIMER_ALERT_MESSAGE");
        public string AlertButton => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_TIMER_ALERT_BUTTON");


        //Headings

        public string Questionnaireheading1 => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_HEADING1_LABEL");
        /// <summary>
        /// Heading labels for the four collapsible sections.
        /// </summary>
        public string Questionnaireheading2 => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_HEADING2_LABEL");
        public string Questionnaireheading3 => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_HEADING3_LABEL");
        public string Questionnaireheading4 => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_HEADING4_LABEL");

        //Questions

        public string QuestionnaireQuestion1_1 => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_1_1_LABEL");
        /// <summary>
        /// Question labels. 2.1 and 2.2 each have one label covering both of their parts.
        /// </summary>
        public string QuestionnaireQuestion1_2 => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_1_2_LABEL");
        public string QuestionnaireQuestion2_1 => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_2_1_LABEL");
        public string QuestionnaireQuestion2_2 => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_2_2_LABEL");
        public string QuestionnaireQuestion2_3 => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_2_3_LABEL");
        public string QuestionnaireQuestion2_4 => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_2_4_LABEL");
        public string QuestionnaireQuestion2_5 => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_2_5_LABEL");
        public string QuestionnaireQuestion3_1 => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_3_1_LABEL");
        public string QuestionnaireQuestion3_2 => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_3_2_LABEL");
        public string QuestionnaireQuestion3_3 => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_3_3_LABEL");
        public string QuestionnaireQuestion3_4 => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_3_4_LABEL");
        public string QuestionnaireQuestion3_5 => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_3_5_LABEL");
        public string QuestionnaireQuestion3_6 => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_3_6_LABEL");
        public string QuestionnaireQuestion4_1 => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_4_1_LABEL");
        public string QuestionnaireQuestion4_2 => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_4_2_LABEL");

        //Answers

        public string QuestionnaireDryAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_DRY_ANSWER");
        /// <summary>
        /// Option labels for display only. The actions store the fixed parameter strings, not these
        /// texts.
        /// </summary>
        public string QuestionnaireNormalAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_NORMAL_ANSWER");
        public string QuestionnaireOilyAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_OILY_ANSWER");
        public string QuestionnaireYesAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_YES_ANSWER");
        public string QuestionnaireNoAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_NO_ANSWER");
        public string QuestionnaireHotAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_HOT_ANSWER");
        public string QuestionnaireModerateAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_MODERATE_ANSWER");
        public string QuestionnaireColdAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_COLD_ANSWER");
        public string QuestionnaireCoolAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_COOL_ANSWER");
        public string QuestionnaireHumidAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_HUMID_ANSWER");
        public string QuestionnaireLowAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_LOW_ANSWER");
        public string QuestionnaireHighAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_HIGH_ANSWER");
        public string QuestionnaireMediumAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_MEDIUM_ANSWER");
        public string QuestionnaireRemoverAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_MAKEUP_REMOVER_ANSWER");
        public string QuestionnaireCleanserAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_CLEANSER_ANSWER");
        public string QuestionnaireSoapAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_SOAP_ANSWER");
        public string QuestionnairePollutionAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_POLLUTION_ANSWER");
        public string QuestionnaireLotionAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_LOTION_ANSWER");
        public string QuestionnaireExfoliantAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_EXFOLIANT_ANSWER");
        public string QuestionnaireScrubAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_SCRUB_ANSWER");
        public string QuestionnaireLaserAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_LASER_ANSWER");
        public string QuestionnaireHomePeelingAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_HOME_PEELING_ANSWER");
        public string QuestionnairePeelingAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_PEELING_ANSWER");
        public string QuestionnaireEnhancingAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_SKIN_ENHANCING_ANSWER");
        public string QuestionnaireNoneAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_NONE_ANSWER");
        public string QuestionnaireSerumAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_SERUM_ANSWER");
        public string QuestionnaireVitaminAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_VITAMIN_ANSWER");
        public string QuestionnaireNourishingAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_NOURISHING_ANSWER");
        public string QuestionnaireAntiAgeingAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_ANTI_AGEING_ANSWER");
        public string QuestionnaireMoistureMaskAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_MOISTURE_MASK_ANSWER");
        public string QuestionnaireMoistureMakeupAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_MOISTURE_MAKEUP_ANSWER");
        public string QuestionnaireMoistureFoundationAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_MOISTURE_FOUND_ANSWER");
        public string QuestionnaireDayCreamAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_DAY_CREAM_ANSWER");
        public string QuestionnaireNightCreamAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_NIGHT_CREAM_ANSWER");
        public string QuestionnaireUVPollAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_UV_POLLUTION_ANSWER");
        public string QuestionnairePollProtectAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_POLLUTION_PROTECTION_ANSWER");
        public string QuestionnaireClothingAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_CLOTHING_ANSWER");
        public string QuestionnaireShadeAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_SHADE_ANSWER");
        public string QuestionnaireAgeingAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_AGEING_ANSWER");
        public string QuestionnaireDehydrationAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_DEHYDRATION_ANSWER");
        public string QuestionnaireDullSkinAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_DULLSKIN_ANSWER");
        public string QuestionnaireSensitvityAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_SENSITIVITY_ANSWER");
        public string QuestionnaireBreakoutsAnswer => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_BREAKOUTS_ANSWER");


        //Alerts

        public string QuestionnaireAgeDialogTitle => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_DIALOG_AGE_TITLE");
        /// <summary>
        /// Shown by the UserAge setter when the digits parse to 0 or to 100 or more.
        /// </summary>
        public string QuestionnaireAgeDialogMessage => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_DIALOG_AGE_MESSAGE");
        public string QuestionnaireAgeDialogButton => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_DIALOG_AGE_BUTTON");

        /// <summary>
        /// Shown by the UserAge setter when the text contains anything other than ASCII digits.
        /// </summary>
        public string QuestionnaireInvalidAgeDialogTitle => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_DIALOG_AGE_INVALID_TITLE");
        public string QuestionnaireInvalidAgeDialogMessage => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_DIALOG_AGE_INVALID_MESSAGE");
        public string QuestionnaireInvalidAgeDialogButton => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_DIALOG_AGE_INVALID_BUTTON");

        public string QuestionnaireAnswersDialogTitle => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_ANSWERS_ALERT_TITLE");
        public string QuestionnaireAnswersDialogMessage => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_ANSWERS_ALERT_MESSAGE");
        public string QuestionnaireAnswersDialogButton => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_ANSWERS_ALERT_BUTTON");

        //Buttom's texts

        public string QuestionnaireSaveButton => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_SAVE_BUTTON");

        /// <summary>
        /// Only raises the change. Nothing shown here sets these counts.
        /// </summary>
        public int Section1Questions
        {
            get => _section1Questions;
            set
            {
                _section1Questions = value;
                RaisePropertyChanged(() => Section1Questions);
            }
        }

        public int Section2Questions
        {
            get => _section2Questions;
            set
            {
                _section2Questions = value;
                RaisePropertyChanged(() => Section2Questions);
            }
        }

        public int Section3Questions
        {
            get => _section3Questions;
            set
            {
                _section3Questions = value;
                RaisePropertyChanged(() => Section3Questions);
            }
        }

        public int Section4Questions
        {
            get => _section4Questions;
            set
            {
                _section4Questions = value;
                RaisePropertyChanged(() => Section4Questions);
            }
        }

        /// <summary>
        /// The setter writes "True" or "False" to the key store before updating the field. No
        /// property change is raised, so nothing binds to this value.
        /// </summary>
        public bool IsTimerRunning
        {
            // Reads the in-memory field only. The key store copy is not consulted here.
            get => _isTimerRunning;
            set
            {
                // Because the key store is written first, the persisted flag is updated on every
                // assignment, even when the value does not change.
                keystore.SetKey(timerRunningKey, value.ToString());
                _isTimerRunning = value;
            }
        }

        public TimeSpan TimeLeft
        {
            get => _timeLeft;
            set
            {
                _timeLeft = value;
                // TimeLeftText is computed from TimeLeft, so it must be raised together with it or
                // the label would go stale.
                RaisePropertyChanged(() => TimeLeft);
                RaisePropertyChanged(() => TimeLeftText);
            }
        }

        /// <summary>
        /// The "mm\:ss" format shows only minutes and seconds. For example, 00:05:07 shows as
        /// "05:07", and any hours part is not shown.
        /// </summary>
        public string TimeLeftText => TimeLeft.ToString("mm\\:ss");

        /// <summary>
        /// These services are resolved on first use and then kept.
        /// </summary>
        private IResourceProxy Resources => _resourceProxy ?? (_resourceProxy = ResolveFirst<IResourceProxy>());
        /// <summary>
        /// Like Resources, these are read only by QuestionnaireRequest.
        /// </summary>
        private IRemoteStorage RemoteStorage => _remoteStorage ?? (_remoteStorage = ResolveFirst<IRemoteStorage>());
        private ILoggerService Logger => _logger ?? (_logger = Soltenor.Resolve<ILoggerService>());
        private IAPITools ApiTools => _apiTools ?? (_apiTools = ResolveFirst<IAPITools>());
        private IKeyStore Keystore => _keystore ?? (_keystore = ResolveFirst<IKeyStore>());

        public double SunExposureValue
        {
            get => _sunexposurevalue;
            set
            {
                // The field is set and notified before the check, so the slider moves even at 0.5,
                // where nothing is stored.
                _sunexposurevalue = value;
                RaisePropertyChanged(() => SunExposureValue);
                
                // 0.5 is the starting position set in the constructor. A value of exactly 0.5
                // records nothing, so the untouched slider sends no answer. The answered flag is
                // set separately, when dragging stops.
                if(SunExposureValue != 0.5)
                {
                    // The sun bands are split at 0.25 and 0.75. For example, 0.3 gives "medium".
                    var translatedstring = ConvertSliderValue(SunExposureValue, 0.25, 0.75, "low", "medium", "high");
                    AddingToDictionary(QUESTION_TAG_KEY_2_3, translatedstring);
                    // The raw value is stored too, as text. double.ToString uses the current
                    // culture, so the decimal separator follows the device locale.
                    AddingToDictionary(QUESTION_TAG_KEY_2_3B, SunExposureValue.ToString());
                }
            }
        }
        public double AirPollutionValue
        {
            get => _airpollutionvalue;
            set
            {
                _airpollutionvalue = value;
                RaisePropertyChanged(() => AirPollutionValue);

                // Exactly 0.5 stores nothing, so the previous band and raw value stay in the
                // result if the slider is dragged back to the middle.
                if (AirPollutionValue != 0.5)
                {
                    // The pollution bands are split at 0.33 and 0.66. For example, 0.33 gives
                    // "medium" and 0.67 gives "high".
                    var translatedstring = ConvertSliderValue(AirPollutionValue, 0.33, 0.66, "low", "medium", "high");
                    AddingToDictionary(QUESTION_TAG_KEY_2_5, translatedstring);
                    // The raw value goes in as text next to its band, for example the text of 0.8
                    // next to "high".
                    AddingToDictionary(QUESTION_TAG_KEY_2_5B, AirPollutionValue.ToString());
                }
            }
        }
        public double SkinTypeValue
        {
            get => _skintypevalue;
            set
            {
                _skintypevalue = value;
                RaisePropertyChanged(() => SkinTypeValue);

                if (SkinTypeValue != 0.5)
                {
                    // The skin type bands are also split at 0.33 and 0.66, giving "dry", "normal"
                    // or "oily".
                    var translatedstring = ConvertSliderValue(SkinTypeValue, 0.33, 0.66, "dry", "normal", "oily");
                    // The band goes under the skin-type tag, which is the 1.2 answer, and the raw
                    // number under its numerical tag. For example, 0.2 stores "dry" and the text
                    // of 0.2.
                    AddingToDictionary(QUESTION_TAG_KEY_1_2, translatedstring);
                    AddingToDictionary(QUESTION_TAG_KEY_1_2B, SkinTypeValue.ToString());
                }
            }
        }

        /// <summary>
        /// Only whole numbers from 1 to 99 are kept. Anything else is reset to null with a dialog.
        /// Blank input is stored as it is and not validated.
        /// </summary>
        public string UserAge
        {
            get => _userage;
            set
            {
                // The text is stored before validation, so the getter briefly returns a rejected
                // value until it is reset below.
                _userage = value;

                if (string.IsNullOrWhiteSpace(UserAge) == false)
                {
                    // The pattern allows only ASCII digits, so signs, spaces and decimals go to
                    // the invalid-input branch.
                    Regex reg = new Regex("^[0-9]+$");

                    if (reg.IsMatch(UserAge) == true)
                    {
                        // A digit string beyond the Int32 range is treated as 0, so the range
                        // check below rejects it.
                        var intage = int.TryParse(UserAge, out var parsedAge) ? parsedAge : 0;
                        // Both 0 and ages from 100 upward are rejected.
                        if (intage < 100 && intage != 0)
                        {
                            // Only accepted ages raise the change here, for example "42". "0" and
                            // "150" take the other branch.
                            RaisePropertyChanged(() => UserAge);
                        }
                        else
                        {
                            // Assigning null runs this setter again. The blank check stops it
                            // there, so it does not loop.
                            UserAge = null;
                            // The nested assignment raises nothing, because null takes the blank
                            // branch. The change for the cleared value is therefore raised here,
                            // after it returns.
                            RaisePropertyChanged(() => UserAge);
                            // The alert Task is not awaited, so the setter finishes while the
                            // dialog is shown.
                            Xamarin.Forms.Application.Current.MainPage.DisplayAlert(QuestionnaireAgeDialogTitle, QuestionnaireAgeDialogMessage, QuestionnaireAgeDialogButton);
                        }
                    }
                    else
                    {
                        // Non-digit text such as "4a" or "-5" shows the invalid-input dialog.
                        Xamarin.Forms.Application.Current.MainPage.DisplayAlert(QuestionnaireInvalidAgeDialogTitle, QuestionnaireInvalidAgeDialogMessage, QuestionnaireInvalidAgeDialogButton);
                        RaisePropertyChanged(() => UserAge);
                        UserAge = null;
                    }
                }
            }
        }

        /// <summary>
        /// The yes/no flags are plain notifying properties. The question actions keep Yes and No
        /// exclusive.
        /// </summary>
        public bool Question4_1RadioYES
        {
            get => _question4_1RadioYes;
            set
            {
                _question4_1RadioYes = value;
                RaisePropertyChanged(() => Question4_1RadioYES);
            }
        }
        public bool Question4_1RadioNO
        {
            get => _question4_1RadioNo;
            set
            {
                _question4_1RadioNo = value;
                RaisePropertyChanged(() => Question4_1RadioNO);
            }
        }
        public bool Question2_4RadioYES
        {
            get => _question2_4RadioYes;
            set
            {
                _question2_4RadioYes = value;
                RaisePropertyChanged(() => Question2_4RadioYES);
            }
        }
        public bool Question2_4RadioNO
        {
            get => _question2_4RadioNo;
            set
            {
                _question2_4RadioNo = value;
                RaisePropertyChanged(() => Question2_4RadioNO);
            }
        }
        public bool Question3_6RadioYES
        {
            get => _question3_6RadioYes;
            set
            {
                _question3_6RadioYes = value;
                RaisePropertyChanged(() => Question3_6RadioYES);
            }
        }
        public bool Question3_6RadioNO
        {
            get => _question3_6RadioNo;
            set
            {
                _question3_6RadioNo = value;
                RaisePropertyChanged(() => Question3_6RadioNO);
            }
        }


        /// <summary>
        /// Option flags for 3.1. Each setter raises only its own change, and the actions keep
        /// "none" and the real options exclusive.
        /// </summary>
        public bool MakeupRemoverRadio
        {
            get => _makeupRemoverRadio;
            set
            {
                _makeupRemoverRadio = value;
                RaisePropertyChanged(() => MakeupRemoverRadio);
            }
        }
        public bool CleanserRadio
        {
            get => _cleanserRadio;
            set
            {
                _cleanserRadio = value;
                RaisePropertyChanged(() => CleanserRadio);
            }
        }
        public bool SoapRadio
        {
            get => _soapRadio;
            set
            {
                _soapRadio = value;
                RaisePropertyChanged(() => SoapRadio);
            }
        }
        public bool PollutionRemoverRadio
        {
            get => _pollutionremoverRadio;
            set
            {
                _pollutionremoverRadio = value;
                RaisePropertyChanged(() => PollutionRemoverRadio);
            }
        }
        /// <summary>
        /// The actions, not these properties, group the flags by question. LotionRadio belongs to
        /// 3.2, while ExfoliantRadio, HomePeelingRadio, PeelingProcedureRadio, LaserRadio and
        /// ScrubRadio belong to 3.5.
        /// </summary>
        public bool LotionRadio
        {
            get => _lotionRadio;
            set
            {
                _lotionRadio = value;
                RaisePropertyChanged(() => LotionRadio);
            }
        }
        public bool ExfoliantRadio
        {
            get => _exfoliantRadio;
            set
            {
                _exfoliantRadio = value;
                RaisePropertyChanged(() => ExfoliantRadio);
            }
        }
        public bool HomePeelingRadio
        {
            get => _homePeelingRadio;
            set
            {
                _homePeelingRadio = value;
                RaisePropertyChanged(() => HomePeelingRadio);
            }
        }
        public bool PeelingProcedureRadio
        {
            get => _peelingprocedureRadio;
            set
            {
                _peelingprocedureRadio = value;
                RaisePropertyChanged(() => PeelingProcedureRadio);
            }
        }
        public bool LaserRadio
        {
            get => _laserRadio;
            set
            {
                _laserRadio = value;
                RaisePropertyChanged(() => LaserRadio);
            }
        }
        public bool ScrubRadio
        {
            get => _scrubRadio;
            set
            {
                _scrubRadio = value;
                RaisePropertyChanged(() => ScrubRadio);
            }
        }
        public bool MaskRadio
        {
            get => _maskRadio;
            set
            {
                _maskRadio = value;
                RaisePropertyChanged(() => MaskRadio);
            }
        }
        /// <summary>
        /// SkinEnhancingRadio is one of the 3.3 options, with SerumRadio, VitaminRadio,
        /// AntiAgeingRadio and NourishingMaskRadio.
        /// </summary>
        public bool SkinEnhancingRadio
        {
            get => _skinEnhancingRadio;
            set
            {
                _skinEnhancingRadio = value;
                RaisePropertyChanged(() => SkinEnhancingRadio);
            }
        }
        public bool MakeUpBasedRadio
        {
            get => _makeupbasedRadio;
            set
            {
                _makeupbasedRadio = value;
                RaisePropertyChanged(() => MakeUpBasedRadio);
            }
        }
        /// <summary>
        /// Flag for the "none" option of 3.1.
        /// </summary>
        public bool None3_1Radio
        {
            get => _none3_1Radio;
            set
            {
                _none3_1Radio = value;
                RaisePropertyChanged(() => None3_1Radio);
            }
        }
        public bool SerumRadio
        {
            get => _serumRadio;
            set
            {
                _serumRadio = value;
                RaisePropertyChanged(() => SerumRadio);
            }
        }
        /// <summary>
        /// The day and night cream flags belong to 3.2.
        /// </summary>
        public bool DayCremeRadio
        {
            get => _dayCremeRadio;
            set
            {
                _dayCremeRadio = value;
                RaisePropertyChanged(() => DayCremeRadio);
            }
        }
        public bool NightCremeRadio
        {
            get => _nightCremeRadio;
            set
            {
                _nightCremeRadio = value;
                RaisePropertyChanged(() => NightCremeRadio);
            }
        }
        public bool MoistMaskRadio
        {
            get => _moistmaskRadio;
            set
            {
                _moistmaskRadio = value;
                RaisePropertyChanged(() => MoistMaskRadio);
            }
        }
        public bool MoistMakeUpRadio
        {
            get => _moistmakeupRadio;
            set
            {
                _moistmakeupRadio = value;
                RaisePropertyChanged(() => MoistMakeUpRadio);
            }
        }
        public bool MoistFoundationRadio
        {
            get => _moistfoundationRadio;
            set
            {
                _moistfoundationRadio = value;
                RaisePropertyChanged(() => MoistFoundationRadio);
            }
        }
        public bool None3_2Radio
        {
            get => _none3_2Radio;
            set
            {
                _none3_2Radio = value;
                RaisePropertyChanged(() => None3_2Radio);
            }
        }
        /// <summary>
        /// The 3.4 options are UV_ProtectRadio, PollutionProtectRadio, ClothesRadio and ShadeRadio.
        /// </summary>
        public bool UV_ProtectRadio
        {
            get => _uvProtectRadio;
            set
            {
                _uvProtectRadio = value;
                RaisePropertyChanged(() => UV_ProtectRadio);
            }
        }
        public bool PollutionProtectRadio
        {
            get => _pollutionProtectRadio;
            set
            {
                _pollutionProtectRadio = value;
                RaisePropertyChanged(() => PollutionProtectRadio);
            }
        }
        public bool ClothesRadio
        {
            get => _clothesRadio;
            set
            {
                _clothesRadio = value;
                RaisePropertyChanged(() => ClothesRadio);
            }
        }
        public bool None3_4Radio
        {
            get => _none3_4Radio;
            set
            {
                _none3_4Radio = value;
                RaisePropertyChanged(() => None3_4Radio);
            }
        }
        public bool None3_5Radio
        {
            get => _none3_5Radio;
            set
            {
                _none3_5Radio = value;
                RaisePropertyChanged(() => None3_5Radio);
            }
        }
        public bool VitaminRadio
        {
            get => _vitaminRadio;
            set
            {
                _vitaminRadio = value;
                RaisePropertyChanged(() => VitaminRadio);
            }
        }
        public bool AntiAgeingRadio
        {
            get => _antiageingRadio;
            set
            {
                _antiageingRadio = value;
                RaisePropertyChanged(() => AntiAgeingRadio);
            }
        }
        public bool NourishingMaskRadio
        {
            get => _nourishingmaskRadio;
            set
            {
                _nourishingmaskRadio = value;
                RaisePropertyChanged(() => NourishingMaskRadio);
            }
        }
        public bool None3_3Radio
        {
            get => _none3_3Radio;
            set
            {
                _none3_3Radio = value;
                RaisePropertyChanged(() => None3_3Radio);
            }
        }
        public bool ShadeRadio
        {
            get => _shadeRadio;
            set
            {
                _shadeRadio = value;
                RaisePropertyChanged(() => ShadeRadio);
            }
        }
        /// <summary>
        /// The 4.2 concern flags. The 4.2 action keeps at most one of these five true.
        /// </summary>
        public bool AgeingRadio
        {
            get => _ageingRadio;
            set
            {
                _ageingRadio = value;
                RaisePropertyChanged(() => AgeingRadio);
            }
        }
        public bool DehydrationRadio
        {
            get => _dehydrationRadio;
            set
            {
                _dehydrationRadio = value;
                RaisePropertyChanged(() => DehydrationRadio);
            }
        }
        public bool DullSkinRadio
        {
            get => _dullSkinRadio;
            set
            {
                _dullSkinRadio = value;
                RaisePropertyChanged(() => DullSkinRadio);
            }
        }
        public bool SensitivityRadio
        {
            get => _sensitivityRadio;
            set
            {
                _sensitivityRadio = value;
                RaisePropertyChanged(() => SensitivityRadio);
            }
        }
        public bool BreakoutsRadio
        {
            get => _breakoutsRadio;
            set
            {
                _breakoutsRadio = value;
                RaisePropertyChanged(() => BreakoutsRadio);
            }
        }
        /// <summary>
        /// Indoor temperature flags for 2.1A. SelectedindoorCold is the one set by the "Cool"
        /// parameter.
        /// </summary>
        public bool SelectedindoorHot
        {
            get => _selectedindoorhot;
            set
            {
                _selectedindoorhot = value;
                RaisePropertyChanged(() => SelectedindoorHot);
            }
        }
        public bool SelectedindoorModerate
        {
            get => _selectedindoormoderate;
            set
            {
                _selectedindoormoderate = value;
                RaisePropertyChanged(() => SelectedindoorModerate);
            }
        }
        public bool SelectedindoorCold
        {
            get => _selectedindoorcold;
            set
            {
                _selectedindoorcold = value;
                RaisePropertyChanged(() => SelectedindoorCold);
            }
        }
        /// <summary>
        /// Indoor humidity flags for 2.1B.
        /// </summary>
        public bool SelectedindoorHumid
        {
            get => _selectedindoorhumid;
            set
            {
                _selectedindoorhumid = value;
                RaisePropertyChanged(() => SelectedindoorHumid);
            }
        }
        public bool SelectedindoorNormal
        {
            get => _selectedindoornormal;
            set
            {
                _selectedindoornormal = value;
                RaisePropertyChanged(() => SelectedindoorNormal);
            }
        }
        public bool SelectedindoorDry
        {
            get => _selectedindoordry;
            set
            {
                _selectedindoordry = value;
                RaisePropertyChanged(() => SelectedindoorDry);
            }
        }
        /// <summary>
        /// Outdoor temperature flags for 2.2A.
        /// </summary>
        public bool SelectedoutdoorHot
        {
            get => _selectedoutdoorhot;
            set
            {
                _selectedoutdoorhot = value;
                RaisePropertyChanged(() => SelectedoutdoorHot);
            }
        }
        public bool SelectedoutdoorModerate
        {
            get => _selectedoutdoormoderate;
            set
            {
                _selectedoutdoormoderate = value;
                RaisePropertyChanged(() => SelectedoutdoorModerate);
            }
        }
        public bool SelectedoutdoorCold
        {
            get => _selectedoutdoorcold;
            set
            {
                _selectedoutdoorcold = value;
                RaisePropertyChanged(() => SelectedoutdoorCold);
            }
        }
        /// <summary>
        /// Outdoor humidity flags for 2.2B.
        /// </summary>
        public bool SelectedoutdoorHumid
        {
            get => _selectedoutdoorhumid;
            set
            {
                _selectedoutdoorhumid = value;
                RaisePropertyChanged(() => SelectedoutdoorHumid);
            }
        }
        public bool SelectedoutdoorNormal
        {
            get => _selectedoutdoornormal;
            set
            {
                _selectedoutdoornormal = value;
                RaisePropertyChanged(() => SelectedoutdoorNormal);
            }
        }
        public bool SelectedoutdoorDry
        {
            get => _selectedoutdoordry;
            set
            {
                _selectedoutdoordry = value;
                RaisePropertyChanged(() => SelectedoutdoorDry);
            }
        }
        /// <summary>
        /// This is static so the id set by ShowUIStage on the stage instance is still visible to
        /// the new instance that ShowViewModel creates. Next and Previous read it from there.
        /// </summary>
        private static Guid MessageId { get; set; }

        /// <summary>
        /// The text is fetched once and cached, so the notifications scheduled later use the same
        /// wording.
        /// </summary>
        public string NotificationTitle => _notificationTitle ?? (_notificationTitle = langProv.GetText("NORROLIX_TIMER_NOTIFICATION_TITLE"));

        /// <summary>
        /// Cached like the title. This is the body of the notification that fires alerttime before
        /// expiry.
        /// </summary>
        public string NotificationMessage => _notificationMessage ?? (_notificationMessage = langProv.GetText("NORROLIX_TIMER_NOTIFICATION_MESSAGE"));

        /// <summary>
        /// Body of the notification scheduled for the moment of expiry.
        /// </summary>
        public string ExpiredMessage => _expiredMessage ?? (_expiredMessage = langProv.GetText("NORROLIX_TIMER_EXPIRED_NOTIFICATION_MESSAGE"));

        /// <summary>
        /// Set to true or false by every AutoSectionOpening call, and reset by Init.
        /// </summary>
        public bool AllAnswered
        {
            get => _allAnswered;
            set
            {
                _allAnswered = value;
                RaisePropertyChanged(() => AllAnswered);
            }
        }

        /// <summary>
        /// The visibility flags are written by the constructor, the heading toggles and
        /// AutoSectionOpening, which only ever sets them to true.
        /// </summary>
        public bool Section1Visibility
        {
            get => _section1Visibility;
            set
            {
                _section1Visibility = value;
                RaisePropertyChanged(() => Section1Visibility);
            }
        }

        public bool Section2Visibility
        {
            get => _section2Visibility;
            set
            {
                _section2Visibility = value;
                RaisePropertyChanged(() => Section2Visibility);
            }
        }

        public bool Section3Visibility
        {
            get => _section3Visibility;
            set
            {
                _section3Visibility = value;
                RaisePropertyChanged(() => Section3Visibility);
            }
        }

        public bool Section4Visibility
        {
            get => _section4Visibility;
            set
            {
                _section4Visibility = value;
                RaisePropertyChanged(() => Section4Visibility);
            }
        }

        #endregion

        /// <summary>
        /// Called when the screen starts. The timer starts only if the stored start leaves time
        /// remaining. Otherwise IsTimerRunning keeps its current value.
        /// </summary>
        public void Init()
        {
            // AllAnswered starts false here even though the static shared result may already hold
            // answers, because every answered flag of this instance starts false.
            AllAnswered = false;

            // The start time comes from the key store rather than from this instance, so the
            // countdown carries on from where an earlier screen or session left it. DateTime.Parse
            // throws if the key is missing or the text is not a date.
            timeStarted = DateTime.Parse(keystore.GetKey(timerTimeStartedKey));

            // The current time is taken in UTC and subtracted from the stored start. Both must use
            // the same time basis, or the difference is off by the local offset.
            var now = DateTime.Now.ToUniversalTime();
            // Remaining time is the full length minus the time already elapsed since the stored
            // start. For example, with a 600 s length and a start 240 s ago, this gives 600 +
            // (-240) = 360 s. A start more than 600 s ago gives a negative value, and the timer is
            // not started.
            var diffTime = defaultTimeSpan + (timeStarted - now);

            // When the stored start is already past the full length, the timer is neither started
            // nor marked running.
            if (diffTime.TotalSeconds > 0)
            {
                IsTimerRunning = true;
                // IsTimerRunning is set first so that a background message arriving during
                // start-up schedules notifications.
                StartTimerCommandAction();
            }
        }

        /// <summary>
        /// This rebuilds the tick handler from the stored start time. Any handler left subscribed
        /// from an earlier call is not removed here.
        /// </summary>
        public void StartTimerCommandAction()
        {
            // Read again rather than reused from Init, so the method gives the same result when
            // called on its own.
            timeStarted = DateTime.Parse(keystore.GetKey(timerTimeStartedKey));

            var now = DateTime.Now.ToUniversalTime();

            // Starting value before the first tick. With a 600 s length and a start 30 s ago, the
            // label shows 09:30.
            TimeLeft = defaultTimeSpan + (timeStarted - now);

            // These locals live inside the closure assigned to timerAction. Each call to this
            // method creates a fresh pair, and so a fresh warning state.
            var UserWarned = false;
            var timerRunning = true;
            // The running flag is written directly to the key store here, without going through
            // IsTimerRunning.
            keystore.SetKey(timerRunningKey, timerRunning.ToString());

            // The delegate runs on each timer tick until the background handler, the save action
            // or EndTimerFlow unsubscribes it.
            timerAction = () =>
            {
                // Each tick subtracts the timer's tick length rather than re-reading the clock.
                // While the timer runs, the stored start time is only consulted again by
                // RestartTimer.
                TimeLeft = TimeLeft - _timer.Tick;

                // Settings are read on every tick, so a changed resource value applies from the
                // next tick without restarting the timer.
                var vibrateSeconds = resourceProxy.GetResource<int>("PreScanFlowTimerVibrateSeconds");
                // The vibrate and sound switches and the warning threshold come from resources.
                // warnSeconds is compared in seconds against TimeLeft.
                var needVibrate = resourceProxy.GetResource<bool>("PreScanFlowTimerVibrateActivated");
                var playSound = resourceProxy.GetResource<bool>("PrescanFlowPlaysSound");
                var warnSeconds = resourceProxy.GetResource<int>("NorroLixWarningTimer");

                if (needVibrate)
                {
                    // Once inside the vibrate window, the phone vibrates on every tick until the
                    // time runs out, not just once.
                    if (TimeLeft.TotalSeconds <= vibrateSeconds)
                    {
                        // The device agent is resolved on every tick that vibrates.
                        ResolveFirst<IDeviceCommunicationAgent>().VibratePhone();
                    }
                }
                // UserWarned is captured by the lambda. The in-app warning therefore shows at most
                // once per StartTimerCommandAction, even across RestartTimer, which reuses the
                // same timerAction.
                if (TimeLeft.TotalSeconds <= warnSeconds && UserWarned == false)
                {
                    UserWarned = true;
                    // The returned Task is not awaited, so the tick goes straight on to the expiry
                    // check.
                    notifyTime();
                }
                // At zero or below, the running flag is written to the key store first and the
                // alert noise is played, then the timer is torn down.
                if (TimeLeft.TotalSeconds <= 0)
                {
                    // The captured local is updated and persisted here. The field behind
                    // IsTimerRunning is left alone; EndTimerFlow clears it when in the foreground.
                    timerRunning = false;
                    keystore.SetKey(timerRunningKey, timerRunning.ToString());

                    if (playSound)
                    {
                        // This is played only when the countdown reaches zero while the tick
                        // handler is running, which means only while in the foreground.
                        ResolveFirst<IDeviceCommunicationAgent>().AlertNoise();
                    }

                    // EndTimerFlow unsubscribes this same delegate while it is running, so no
                    // later tick reaches it.
                    EndTimerFlow();
                }
            };

            // The same delegate instance must later be passed to Unsubscribe. Replacing
            // timerAction without unsubscribing first would leave the old delegate subscribed.
            _timer.Subscribe(timerAction);
        }
        /// <summary>
        /// This recomputes the time left from the stored start after returning from the background,
        /// then either ends the flow or resumes ticking.
        /// </summary>
        public async Task RestartTimer()
        {
            timeStarted = DateTime.Parse(keystore.GetKey(timerTimeStartedKey));

            var now = DateTime.Now.ToUniversalTime();

            // Time spent in the background is included, because the value comes from the stored
            // start and not from ticks.
            TimeLeft = defaultTimeSpan + (timeStarted - now);

            if (TimeLeft.Seconds < 0)
            {
                // Clamped to zero before ending, so the label reads 00:00.
                TimeLeft = new TimeSpan(0);
                EndTimerFlow();
            }
            else
            {
                // The existing timerAction is resubscribed, which keeps its captured UserWarned
                // state.
                _timer.Subscribe(timerAction);
            }
        }

        /// <summary>
        /// DisplayAlert has to run on the UI thread, and the tick callback is not guaranteed to be
        /// on it. The method returns as soon as the work is queued, before the alert is closed.
        /// </summary>
        public async Task notifyTime()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AlertTitle, AlertMessage, AlertButton);
            });
        }

        /// <summary>
        /// Called from the tick handler at zero, from RestartTimer when the time has run out, and
        /// from Previous.
        /// </summary>
        private void EndTimerFlow()
        {
            // The displayed value is forced to 00:00 so the label does not stop on a last negative
            // or fractional tick.
            TimeLeft = new TimeSpan(0, 0, 0);
            // Unsubscribing stops this screen's callback, and ClearTimers then drops any other
            // timers held by the timer service.
            _timer.Unsubscribe(timerAction);
            _timer.ClearTimers();

            // When the timer ends while in the background, the foreground and background
            // subscriptions and the running flag are left in place. On return, the foreground
            // handler then runs RestartTimer. By then inBackground is already false, so the flow
            // ends again with full cleanup.
            if (!inBackground)
            {
                // Setting this also writes the running flag to the key store through the property
                // setter.
                IsTimerRunning = false;
                _messenger.Unsubscribe<SOLTENORApplicationForegroundMessage>(_enteredForeground);
                _messenger.Unsubscribe<SOLTENORApplicationBackgroundMessage>(_enteredBackground);
            }
        }

        /// <summary>
        /// Both overloads only record the message id and show a new screen. The result model passed
        /// in is not used.
        /// </summary>
        public void ShowUIStage(Guid messageID, LateralFlowTestInterpretedResult model)
        {
            MessageId = messageID;
            // ShowViewModel builds a separate instance to show. Only static state, MessageId and
            // sharedResult, carries across to it.
            ShowViewModel<QuestionnaireViewModel>();
        }

        /// <summary>
        /// Same as the overload above, for callers that pass no result model.
        /// </summary>
        public void ShowUIStage(Guid messageID)
        {
            MessageId = messageID;
            ShowViewModel<QuestionnaireViewModel>();
        }

        /// <summary>
        /// This is static, so every instance of this view model shares the same result object.
        /// Answers written by AddingToDictionary survive the instance switch made by ShowViewModel,
        /// and Next hands them on.
        /// </summary>
        static LateralFlowTestInterpretedResult sharedResult = new LateralFlowTestInterpretedResult();

        /// <summary>
        /// The messenger is resolved at call time. The payload is the static result, not a copy.
        /// </summary>
        public void Next()
        {
            // The next stage receives the same static result object that AddingToDictionary
            // filled.
            Soltenor.Resolve<INDXMessenger>().Publish(new ChoreographyMessage(this, NavigationState.Next, MessageId, sharedResult));
        }

        /// <summary>
        /// Going back ends the timer, clears the running flag and navigates with no result. The
        /// answers gathered so far stay in the static sharedResult.
        /// </summary>
        public async void Previous()
        {
            // The flag is cleared here as well as in EndTimerFlow. EndTimerFlow leaves it set
            // while in the background.
            IsTimerRunning = false;
            // EndTimerFlow runs before publishing, so the tick handler is already removed when the
            // previous stage is requested.
            EndTimerFlow();
            // The result slot is null, so this message carries no answers to the previous stage.
            _messenger.Publish(new ChoreographyMessage(this, NavigationState.Previous, MessageId, null));
        }

    }
}
