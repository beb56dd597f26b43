/*
 * Runs a countdown for the questions intro stage, using a start time read from the key store plus
 * a configured length. Init starts the countdown only while time remains. Each tick lowers the
 * remaining time and may vibrate or show a single alert, and at zero it ends the countdown. When
 * the app goes to the background, the messenger handlers stop the ticking and schedule local
 * notifications in its place; on return they cancel those notifications and restart from
 * wall-clock time. Leaving through Next, or a tick or handler finding the controller off stage 3,
 * releases the tick action and both subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SOLTENOR.Plugin.Messenger;
using MvvmCross.Core.ViewModels;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.RalvaRix
{
    public class QuestionsIntroViewModel : UIStage, iUIStage
    {
        IResourceProxy resourceProxy;

        ILanguageProvider langProv;
        IKeyStore keystore;
        IDeviceInformation devInfo;
        INDXMessenger _messenger;
        INotificationService notificationManager;
        Action timerAction;
        /// <summary>
        /// Lead time of the early notification scheduled when the app goes to the background: it
        /// fires 10 seconds before the expiry notification.
        /// </summary>
        TimeSpan alerttime = new TimeSpan(0, 0, 10);
        /// <summary>
        /// Full countdown length, built from the NorroLixTimerLengthSeconds resource; a value of
        /// 900 gives 15:00.
        /// </summary>
        TimeSpan defaultTimeSpan;
        DateTime timeStarted;
        SOLTENORSubscriptionToken _enteredForeground;
        SOLTENORSubscriptionToken _enteredBackground;
        /// <summary>
        /// Set and cleared by the lifecycle handlers, so repeated background or foreground messages
        /// act only once; EndTimerFlow also checks it.
        /// </summary>
        bool inBackground;
        string timerTimeStartedKey = "NORROLIX_TIMER_TIME_STARTED_KEY";
        string timerRunningKey = "NORROLIX_TIMER_RUNNING_KEY";
        /// <summary>
        /// Ids of the notifications scheduled while in the background, kept so the foreground
        /// handler can cancel exactly those.
        /// </summary>
        readonly System.Collections.Generic.HashSet<Guid> _notifications = new System.Collections.Generic.HashSet<Guid>();
        ITimer _timer;

        MvxAsyncCommand _nextClickedCommand;

        TimeSpan _timeLeft { get; set; }

        public QuestionsIntroViewModel()
        {
            resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();
            keystore = Soltenor.ResolveFirst<IKeyStore>();
            langProv = Soltenor.ResolveFirst<ILanguageProvider>();
            devInfo = Soltenor.ResolveFirst<IDeviceInformation>();
            _timer = Soltenor.ResolveFirst<ITimer>();
            notificationManager = Soltenor.Resolve<INotificationService>();
            _messenger = Soltenor.Resolve<INDXMessenger>();
            var seconds = resourceProxy.GetResource<int>("NorroLixTimerLengthSeconds");
            defaultTimeSpan = new TimeSpan(0, 0, seconds);
            _enteredForeground = _messenger.Subscribe<SOLTENORApplicationForegroundMessage>(obj =>
            {
                if (StageLeft())
                    return;
                if (inBackground)
                {
                    inBackground = false;
                    if (IsTimerRunning)
                    {
                        notificationManager.CancelNotifications(_notifications);
                        _notifications.Clear();

                        Task.Run(() => RestartTimer());
                    }
                }
            });
            // Ticks stop while the app is in the background, and two notifications timed from the
            // current TimeLeft take their place: with 2:00 left, the warning fires in 1:50 and the
            // expired message in 2:00.
            _enteredBackground = _messenger.Subscribe<SOLTENORApplicationBackgroundMessage>(obj =>
            {
                if (StageLeft())
                    return;
                if (!inBackground)
                {
                    inBackground = true;
                    if (IsTimerRunning)
                    {
                        _timer.Unsubscribe(timerAction);
                        _notifications.Add(notificationManager.ScheduleNotification(NotificationTitle, NotificationMessage, TimeLeft - alerttime));
                        _notifications.Add(notificationManager.ScheduleNotification(NotificationTitle, ExpiredMessage, TimeLeft));
                    }
                }
            });
        }

        /// <summary>
        /// Static, so any instance of this view model publishes with the id last given to
        /// ShowUIStage.
        /// </summary>
        static Guid MessageId { get; set; }
        public override void Next()
        {
            // The model slot is null because this stage forwards no test result.
            Soltenor.Resolve<INDXMessenger>().Publish(new ChoreographyMessage(this, NavigationState.Next, MessageId, null));
        }

        public override void Previous()
        {
            Soltenor.Resolve<INDXMessenger>().Publish(new ChoreographyMessage(this, NavigationState.Previous, MessageId, null));
        }

        /// <summary>
        /// Once the flow has moved off this stage (Next, or "Start again?" answered yes), the
        /// countdown and the foreground and background handlers of this page are released.
        /// </summary>
        bool StageLeft()
        {
            // While the controller's stage is 3 the caller carries on; any other value releases
            // the tick action and both lifecycle subscriptions and tells the caller to return at
            // once.
            if (RalvaRixController.stage == 3)
                return false;
            _timer.Unsubscribe(timerAction);
            _messenger.Unsubscribe<SOLTENORApplicationForegroundMessage>(_enteredForeground);
            _messenger.Unsubscribe<SOLTENORApplicationBackgroundMessage>(_enteredBackground);
            return true;
        }

        public void ShowUIStage(Guid messageID, LateralFlowTestInterpretedResult model)
        {
            MessageId = messageID;
            ShowViewModel<QuestionsIntroViewModel>();
        }

        public string HeadingText
        {
            get
            {
                return langProv.GetText("NORROLIX_QUESTIONS_INTRO_HEADING");
            }
        }

        public string ParagraphText
        {
            get
            {
                return langProv.GetText("NORROLIX_QUESTIONS_INTRO_PARAGRPAH");
            }
        }

        public string ButtonText
        {
            get
            {
                return langProv.GetText("NORROLIX_QUESTIONS_INTRO_BUTTON");
            }
        }

        public IMvxCommand NextClickedCommand
        {
            get
            {
                // Built on first read and then reused, so every binding gets the same command
                // instance.
                _nextClickedCommand = _nextClickedCommand ?? new MvxAsyncCommand(NextClickedAction);
                return _nextClickedCommand;
            }
        }

        private async Task NextClickedAction()
        {
            // Full teardown before navigating: the tick action is removed, ClearTimers is called
            // on the shared timer, and both lifecycle handlers are dropped, so nothing here reacts
            // once the next stage shows.
            _timer.Unsubscribe(timerAction);
            _timer.ClearTimers();
            _messenger.Unsubscribe<SOLTENORApplicationForegroundMessage>(_enteredForeground);
            _messenger.Unsubscribe<SOLTENORApplicationBackgroundMessage>(_enteredBackground);
            Next();
        }

        public void ShowUIStage(Guid messageID)
        {
            MessageId = messageID;
            ShowViewModel<QuestionsIntroViewModel>();
        }

        public void Init()
        {
            // Expects the key to hold a date string that DateTime.Parse accepts; it is compared
            // against the current UTC time.
            timeStarted = DateTime.Parse(keystore.GetKey(timerTimeStartedKey));//time when App started(the start of the functionality RalvaRix flow)

            DateTime now = DateTime.Now.ToUniversalTime();
            // Example: a 600 second length with a start 240 seconds ago gives 600 - 240 = 360
            // seconds, so the countdown starts; a start 700 seconds ago gives -100, and nothing
            // starts.
            TimeSpan timerTimeLeft = defaultTimeSpan + (timeStarted - now);//The timer starts at the left time when the app resumes
            if (timerTimeLeft.TotalSeconds > 0)
            {
                // Set before starting so that the background handler, which checks this flag,
                // hands the countdown over to notifications.
                IsTimerRunning = true;
                StartTimerCommandAction();
            }
        }

        /// <summary>
        /// Builds the tick action and subscribes it to the shared timer; RestartTimer later
        /// re-subscribes this same delegate, so this method must have run first.
        /// </summary>
        public void StartTimerCommandAction()
        {
            timeStarted = DateTime.Parse(keystore.GetKey(timerTimeStartedKey));//time when App started(the start of the functionality RalvaRix flow)

            DateTime now = DateTime.Now.ToUniversalTime();
            TimeLeft = defaultTimeSpan + (timeStarted - now);//The timer starts at the left time when the app resumes

            // Locals captured by the tick closure: each call of this method gets a fresh warned
            // flag, while a restart keeps the old one because it reuses the delegate.
            bool UserWarned = false;
            bool timerRunning = true;
            keystore.SetKey(timerRunningKey, timerRunning.ToString());

            timerAction = new Action(() =>
            {
                if (StageLeft())
                    return;

                // Counts down by the timer's Tick span on each callback; the four resources below
                // are read again on every tick.
                TimeLeft -= _timer.Tick;
                var vibrateSeconds = resourceProxy.GetResource<int>("PreScanFlowTimerVibrateSeconds");
                var vibrateActivated = resourceProxy.GetResource<bool>("PreScanFlowTimerVibrateActivated");
                var flowPlaysSound = resourceProxy.GetResource<bool>("PrescanFlowPlaysSound");
                var warningTimer = resourceProxy.GetResource<int>("NorroLixWarningTimer");

                // Vibrate the phone during the last seconds as stated in the resources.
                if (vibrateActivated)
                {
                    // Vibrates on every tick once TimeLeft is at or under the threshold, not just
                    // once.
                    if (TimeLeft.TotalSeconds <= vibrateSeconds)
                    {
                        Soltenor.ResolveFirst<IDeviceCommunicationAgent>().VibratePhone();
                    }
                }

                //During the last time left user gets warned
                if (TimeLeft.TotalSeconds <= warningTimer && !UserWarned)
                {
                    // UserWarned is set before the alert so that the alert shows only once for
                    // each built tick action.
                    UserWarned = true;
                    // notifyTime queues the dialog onto the main thread, so the tick does not wait
                    // for the user to dismiss it.
                    notifyTime();
                }

                // When timer is expired
                if (TimeLeft.TotalSeconds <= 0)
                {
                    // Stop the timer
                    timerRunning = false;
                    // The running key is written False here; IsTimerRunning's setter writes it
                    // again from EndTimerFlow when the app is in the foreground.
                    keystore.SetKey(timerRunningKey, timerRunning.ToString());
                    //Play alert sound
                    if (flowPlaysSound)
                    {
                        Soltenor.ResolveFirst<IDeviceCommunicationAgent>().AlertNoise();
                    }

                    EndTimerFlow();

                }
            });

            _timer.Subscribe(timerAction);
        }

        /// <summary>
        /// Recomputes TimeLeft from wall-clock time after a return to the foreground, then either
        /// ends the flow or re-subscribes the existing timerAction built by
        /// StartTimerCommandAction.
        /// </summary>
        public async Task RestartTimer()
        {
            timeStarted = DateTime.Parse(keystore.GetKey(timerTimeStartedKey));//time when App started(the start of the functionality RalvaRix flow)

            DateTime now = DateTime.Now.ToUniversalTime();
            TimeLeft = defaultTimeSpan + (timeStarted - now);//The timer starts at the left time when the app resumes

            if (TimeLeft.Seconds < 0)
            {
                TimeLeft = new TimeSpan(0);
                EndTimerFlow();
            }
            else
            {
                _timer.Subscribe(timerAction);
            }
        }

        public async Task notifyTime()
        {
            // Marshals the alert onto the main thread and shows it on the app's current main page,
            // with the alert texts looked up at show time.
            Device.BeginInvokeOnMainThread(async () =>
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AlertTitle, AlertMessage, AlertButton));
        }


        /// <summary>
        /// Zeroes the display and stops the shared timer. If called while in the background,
        /// IsTimerRunning stays true and both handlers stay subscribed, so the next foreground
        /// message still cancels the scheduled notifications.
        /// </summary>
        private void EndTimerFlow()
        {
            TimeLeft = new TimeSpan(0, 0, 0);
            _timer.Unsubscribe(timerAction);
            _timer.ClearTimers();
            if (!inBackground)
            {
                IsTimerRunning = false;
                _messenger.Unsubscribe<SOLTENORApplicationForegroundMessage>(_enteredForeground);
                _messenger.Unsubscribe<SOLTENORApplicationBackgroundMessage>(_enteredBackground);
            }
        }

        bool _isTimerRunning;
        /// <summary>
        /// Every write is stored under the running key as True or False before the field changes.
        /// </summary>
        public bool IsTimerRunning
        {
            get { return _isTimerRunning; }
            set
            {
                keystore.SetKey(timerRunningKey, value.ToString());
                _isTimerRunning = value;
            }
        }
        /// <summary>
        /// Setting raises change notices for TimeLeft and also for TimeLeftText, since the text is
        /// derived and has no setter of its own.
        /// </summary>
        public TimeSpan TimeLeft
        {
            get { return _timeLeft; }
            set
            {
                _timeLeft = value;
                RaisePropertyChanged(() => TimeLeft);
                RaisePropertyChanged(() => TimeLeftText);
            }
        }
        /// <summary>
        /// Shows minutes and seconds only: 75 seconds gives 01:15, and hours are dropped, so
        /// 1:05:03 shows 05:03.
        /// </summary>
        public string TimeLeftText => TimeLeft.ToString("mm\\:ss");

        /// <summary>
        /// The three notification texts are looked up once and cached; the alert texts below are
        /// looked up on every read.
        /// </summary>
        string _notificationTitle;
        public string NotificationTitle
        {
            get
            {
                return _notificationTitle ?? (_notificationTitle = langProv.GetText("NORROLIX_TIMER_NOTIFICATION_TITLE"));
            }
        }
         string _notificationMessage;
        public string NotificationMessage
        {
            get
            {
                return _notificationMessage ?? (_notificationMessage = langProv.GetText("NORROLIX_TIMER_NOTIFICATION_MESSAGE"));
            }
        }
        string _expiredMessage;
        public string ExpiredMessage
        {
            get
            {
                return _expiredMessage ?? (_expiredMessage = langProv.GetText("NORROLIX_TIMER_EXPIRED_NOTIFICATION_MESSAGE"));
            }
        }
        public string AlertTitle
        {
            get => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_TIMER_ALERT_TITLE");
        }
        public string AlertMessage
        {
            get => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_TIMER_ALERT_MESSAGE");
        }
        public string AlertButton
        {
            get => Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_TIMER_ALERT_BUTTON");
        }

    }
}
