/*
 * Runs the later countdown page. It resumes a timer whose start time was saved in the key store,
 * shows the time left as mm:ss, and moves the flow on when the time reaches zero. Whenever the
 * countdown starts or resumes, the time left is rebuilt as the configured length plus (stored
 * start minus current UTC time), so time spent on other pages or in the background still counts.
 * In the foreground, a tick callback on the shared ITimer counts down, vibrates, shows a one-time
 * alert and ends the flow. Going to the background swaps the ticks for two scheduled local
 * notifications; coming back cancels them and restarts the ticks. The message id and result model
 * live in static properties that ShowUIStage sets, and each handler first calls StageLeft so that
 * an instance the flow has left behind tears itself down instead of acting.
 */
using System;
using System.Collections.Generic;
using MvvmCross.Core.ViewModels;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.Plugin.Messenger;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace SOLTENOR.Plugin.RalvaRix
{
    public class TimerExpiringViewModel : UIStage, iUIStage
    {  
        private IResourceProxy resourceProxy;
        private ILanguageProvider langProv;
        private IKeyStore keystore;
        private INDXMessenger _messenger;
        private INotificationService notificationManager;
        /// <summary>
        /// Tick callback built by StartTimerCommandAction. The same delegate instance must be
        /// passed to Unsubscribe, and RestartTimer resubscribes it so its warning state survives a
        /// trip to the background.
        /// </summary>
        private Action timerAction;
        /// <summary>
        /// Full countdown length, taken from NorroLixTimerLengthSeconds with a default of 120 s.
        /// </summary>
        private TimeSpan defaultTimeSpan;
        private DateTime timeStarted;

        private SOLTENORSubscriptionToken _enteredForeground;
        private SOLTENORSubscriptionToken _enteredBackground;
        
        /// <summary>
        /// Set by the lifecycle handlers, which act only on a real change of state, so repeated
        /// background or foreground messages are ignored. EndTimerFlow skips navigation while it is
        /// set.
        /// </summary>
        private bool inBackground;
        /// <summary>
        /// How long before expiry the warning notification fires, from NorroLixWarningTimer with a
        /// default of 30 s.
        /// </summary>
        private TimeSpan alerttime;
        /// <summary>
        /// Key holding the countdown's start time as text. TimerViewModel.Init writes it; this
        /// class only reads it.
        /// </summary>
        string timerTimeStartedKey = "NORROLIX_TIMER_TIME_STARTED_KEY";
        string timerRunningKey = "NORROLIX_TIMER_RUNNING_KEY";
        /// <summary>
        /// Ids returned when scheduling background notifications, kept so the foreground handler
        /// can cancel exactly those.
        /// </summary>
        private readonly HashSet<Guid> _notifications = new HashSet<Guid>();

        private TimeSpan _timeLeft { get; set; }
        private ITimer _timer;
        private MvxAsyncCommand _nextClickedCommand;
        public TimerExpiringViewModel()
        {
            resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();            
            var warningSeconds = resourceProxy.GetResource<Double>("NorroLixWarningTimer", 30);
            keystore = Soltenor.ResolveFirst<IKeyStore>();
            langProv = Soltenor.Resolve<ILanguageProvider>();
            _timer = Soltenor.ResolveFirst<ITimer>();
           
            _messenger = Soltenor.Resolve<INDXMessenger>();
            notificationManager = Soltenor.Resolve<INotificationService>();
            
           
            var seconds = resourceProxy.GetResource<int>("NorroLixTimerLengthSeconds", 120);
            var warning = resourceProxy.GetResource<int>("NorroLixWarningTimer", 30);
            // Example: with the defaults, the countdown is 2:00 and the background warning fires
            // 30 s before it ends.
            defaultTimeSpan = new TimeSpan(0, 0, seconds);
            alerttime = new TimeSpan(0, 0, warning);

            //Subscribe to screen going to the foreground and background to pause when moving between them
            _enteredForeground = _messenger.Subscribe<SOLTENORApplicationForegroundMessage>((obj) =>
            {
                // Checked first so that, once the flow has moved on, this handler only
                // unsubscribes everything and returns.
                if (StageLeft())
                    return;
                if (inBackground)
                {
                    inBackground = false;
                    if (IsTimerRunning)
                    {
                        // The in-app countdown takes over again, so the notifications are
                        // cancelled. RestartTimer runs off the message thread and recomputes from
                        // the stored start, which deducts the time spent in the background.
                        notificationManager.CancelNotifications(_notifications);
                        _notifications.Clear();
                        Task.Run(() => RestartTimer());
                    }
                }
            });

            _enteredBackground = _messenger.Subscribe<SOLTENORApplicationBackgroundMessage>((obj) =>
            {
                if (StageLeft())
                    return;
                if (!inBackground)
                {
                    inBackground = true;

                    if (IsTimerRunning)
                    {
                        // Ticks stop while backgrounded, and the two notifications below take over
                        // the warning and expiry.
                        _timer.Unsubscribe(timerAction);
                        // Example: with 90 s left and a 30 s alert time, the warning is scheduled
                        // in 60 s and the expiry notice in 90 s.
                        _notifications.Add(notificationManager.ScheduleNotification(NotificationTitle, NotificationMessage, TimeLeft-alerttime));
                        _notifications.Add(notificationManager.ScheduleNotification(NotificationTitle, ExpiredMessage, TimeLeft));
                    }
                }
            });
        }

        /// <summary>
        /// Parses the start time written by the earlier timer page and compares it with the current
        /// UTC time. It starts the countdown only if time remains; otherwise the flag and ticks
        /// stay untouched. Example: a 120 s length with the start 100 s ago leaves 20 s.
        /// </summary>
        public void Init()
        {
            timeStarted = DateTime.Parse(keystore.GetKey(timerTimeStartedKey));
            var now = DateTime.Now.ToUniversalTime();
            var remaining = defaultTimeSpan + (timeStarted - now);

            if(remaining.TotalSeconds > 0)
            {
                IsTimerRunning = true;
                StartTimerCommandAction();
            }

        }

        /// <summary>
        /// Localised texts on this page are looked up again on each read.
        /// </summary>
        public string TimerExpiringHeading
        {
            get { return Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_EXPIRINGTIMER_HEADING"); }
        }

        public string TimerExpiringInfo
        {
            get { return Soltenor.Resolve<ILanguageProvider>().GetText("NORROLIX_EXPIRINGTIMER_INFOLABEL"); }
        }

        /// <summary>
        /// Static, so the id set by ShowUIStage is read by whichever instance later publishes
        /// navigation; every instance shares it.
        /// </summary>
        static Guid MessageId
        {
            get;
            set;
        }
        /// <summary>
        /// Publishes forward navigation with the stored id and the result model handed to
        /// ShowUIStage.
        /// </summary>
        public override void Next()
        {
            Soltenor.Resolve<INDXMessenger>().Publish(new ChoreographyMessage(this, NavigationState.Next, TimerExpiringViewModel.MessageId, LateralFlowTestInterpretedResultModel));
        }

        public override void Previous()
        {
            Soltenor.Resolve<INDXMessenger>().Publish(new ChoreographyMessage(this, NavigationState.Previous, TimerExpiringViewModel.MessageId, LateralFlowTestInterpretedResultModel));
        }

        /// <summary>
        /// Once the flow has moved off this stage (Next, or "Start again?" answered yes), the
        /// countdown and the foreground and background handlers of this page are released.
        /// </summary>
        bool StageLeft()
        {
            // Any stage value other than 5 counts as having left this page. Unsubscribing here
            // makes a stale instance stop ticking and stop reacting to lifecycle messages after
            // its first call.
            if (RalvaRixController.stage == 5)
                return false;
            _timer.Unsubscribe(timerAction);
            _messenger.Unsubscribe<SOLTENORApplicationForegroundMessage>(_enteredForeground);
            _messenger.Unsubscribe<SOLTENORApplicationBackgroundMessage>(_enteredBackground);
            return true;
        }

        /// <summary>
        /// Hides the base ShowUIStage. It records only the message id and leaves the static result
        /// model as it was.
        /// </summary>
        new public void ShowUIStage(Guid messageID)
        {
            TimerExpiringViewModel.MessageId = messageID;
            ShowViewModel<TimerExpiringViewModel>();
        }
    
        /// <summary>
        /// Each set writes the flag to the key store as "True" or "False", so the state outlives
        /// this instance.
        /// </summary>
        public bool IsTimerRunning
        {
            get
            {
                return _isTimerRunning;
            }

            set
            {
                keystore.SetKey(this.timerRunningKey, value.ToString());
                _isTimerRunning = value;
            }
        }

        private bool _isTimerRunning;
        private string _notificationTitle;
        private string _notificationMessage;
        private string _expiredMessage;

        /// <summary>
        /// Setting it raises change notifications for both TimeLeft and TimeLeftText, so the bound
        /// label updates on each tick.
        /// </summary>
        public TimeSpan TimeLeft
        {
            get
            {
                return _timeLeft;
            }

            set
            {
                _timeLeft = value;
                RaisePropertyChanged(() => TimeLeft);
                RaisePropertyChanged(() => TimeLeftText);
            }
        }

        public string TimeLeftText
        {
            get
            {
                // Shows only the minutes and seconds components; for example, 95 s gives "01:35".
                return TimeLeft.ToString(@"mm\:ss");
            }
        }

        public string NotificationTitle
        {
            get
            {
                // Looked up once and then cached, because it is needed each time the app goes to
                // the background.
                return _notificationTitle ?? (_notificationTitle = langProv.GetText("NORROLIX_TIMER_NOTIFICATION_TITLE"));
            }
        }

        public string NotificationMessage
        {
            get
            {
                return _notificationMessage ?? (_notificationMessage = (langProv.GetText("NORROLIX_TIMER_NOTIFICATION_MESSAGE")));
            }
        }

        public string ExpiredMessage
        {
            get
            {
                return _expiredMessage ?? (_expiredMessage = langProv.GetText("NORROLIX_TIMER_EXPIRED_NOTIFICATION_MESSAGE"));
            }
        }

        public string AlertTitle
        {
            get
            {
                return Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_TIMER_ALERT_TITLE");
            }
        }
        public string AlertMessage
        {
            get
            {
                return Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_TIMER_ALERT_MESSAGE");
            }
        }
        public string AlertButton
        {
            get
            {
                return Soltenor.Resolve<ILanguageProvider>().GetText("QUESTIONNAIRE_TIMER_ALERT_BUTTON");
            }
        }

        /// <summary>
        /// Result model stored by ShowUIStage and passed on unchanged in the Next and Previous
        /// messages.
        /// </summary>
        private static LateralFlowTestInterpretedResult LateralFlowTestInterpretedResultModel
        {
            get;
            set;
        }


        public IMvxCommand NextClickedCommand
        {
            get
            {
                // Created on first read and reused afterwards.
                _nextClickedCommand = _nextClickedCommand ?? new MvxAsyncCommand(NextClickedAction);
                return _nextClickedCommand;
            }
        }

        private async Task NextClickedAction()
        {
            Next();
        }

        /// <summary>
        /// Reads the start time again and seeds TimeLeft from it, then builds and subscribes the
        /// tick callback. Each call creates a fresh closure with its own userwarned flag, which
        /// limits the alert to one per closure.
        /// </summary>
        public void StartTimerCommandAction()
        {
            var warningSeconds = resourceProxy.GetResource<Double>("NorroLixWarningTimer", 30);
            timeStarted = DateTime.Parse(keystore.GetKey(timerTimeStartedKey));
            var now = DateTime.Now.ToUniversalTime();
            TimeLeft = defaultTimeSpan+ (timeStarted - now);

            var userwarned = false;
            timerAction = () =>
            {
                if (StageLeft())
                    return;
                // Ticks subtract the ITimer's Tick interval instead of reading the clock; the
                // clock is consulted again only when RestartTimer runs.
                TimeLeft -= _timer.Tick;

                // Settings are read on every tick, so a changed setting takes effect
                // mid-countdown.
                var vibrateSeconds = resourceProxy.GetResource<int>("PreScanFlowTimerVibrateSeconds");
                var vibrate = resourceProxy.GetResource<bool>("PreScanFlowTimerVibrateActivated");
                var soundenable = resourceProxy.GetResource<bool>("PrescanFlowPlaysSound");

                if (vibrate)
                {
                    // Vibrates on every tick once the time left is at or under the threshold, not
                    // just once.
                    if (TimeLeft.TotalSeconds <= vibrateSeconds)
                    {
                        //Vibrate Phone if Setting Allows it
                        Soltenor.ResolveFirst<IDeviceCommunicationAgent>().VibratePhone();
                    }
                }

                // Example: with a 30 s warning, the first tick that leaves 30 s or less shows the
                // alert, and userwarned blocks later ticks from showing it.
                if (TimeLeft.TotalSeconds <= warningSeconds && !userwarned)
                {
                    userwarned = true;
                    notifyTime();
                }

                // EndTimerFlow unsubscribes this callback, so it does not run again after reaching
                // zero.
                if (TimeLeft.TotalSeconds <= 0)
                {
                    //Play Noise if Setting Allows it
                    if (soundenable) Soltenor.ResolveFirst<IDeviceCommunicationAgent>().AlertNoise();
                    EndTimerFlow();
                }
            };

            _timer.Subscribe(timerAction);
        }

        /// <summary>
        /// Queues the alert on the UI thread and returns without waiting for it to be dismissed.
        /// </summary>
        public async Task notifyTime()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Application.Current.MainPage.DisplayAlert(AlertTitle, AlertMessage, AlertButton);
            });
        }

        /// <summary>
        /// Call to restart the timer once returned from the background.
        /// </summary>
        public async Task RestartTimer()
        {
            // Recomputes from the stored start so the whole background interval is deducted. If no
            // time is left, the flow ends at once instead of resubscribing the ticks.
            timeStarted = DateTime.Parse(keystore.GetKey(timerTimeStartedKey));
            var now = DateTime.Now.ToUniversalTime();
            TimeLeft = defaultTimeSpan + (timeStarted - now);

            if (TimeLeft.Seconds < 0)
            {
                TimeLeft = new TimeSpan(0);
                EndTimerFlow();
                return;
            }

            // Reuses the existing timerAction, so an alert already shown is not shown again.
            _timer.Subscribe(timerAction);
        }

        private void EndTimerFlow()
        {
            // Stops the ticks, zeroes the display and clears all timers on the shared ITimer. Only
            // in the foreground does it then mark the timer stopped, drop the lifecycle
            // subscriptions and move to the next stage.
            _timer.Unsubscribe(timerAction);
            TimeLeft = new TimeSpan(0, 0, 0);
            _timer.ClearTimers();     //Need to do this so that it stops registering when this timer expires but its page loop has been left

            if (!inBackground)
            {
                IsTimerRunning = false;
                _messenger.Unsubscribe<SOLTENORApplicationForegroundMessage>(_enteredForeground);
                _messenger.Unsubscribe<SOLTENORApplicationBackgroundMessage>(_enteredBackground);

                Next();
            }
        }

        /// <summary>
        /// Overload that also stores the result model that Next and Previous send on.
        /// </summary>
        new public void ShowUIStage(Guid messageID, LateralFlowTestInterpretedResult model)
        {
            TimerExpiringViewModel.LateralFlowTestInterpretedResultModel = model;
            TimerExpiringViewModel.MessageId = messageID;
            ShowViewModel<TimerExpiringViewModel>();
        }
    }
}
