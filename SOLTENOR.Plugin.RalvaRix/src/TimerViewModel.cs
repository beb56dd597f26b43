/*
 * Runs the first countdown page. Init stores the current UTC time in the key store as the start
 * time and counts down from the configured length; the button command then hands the running
 * countdown over to the next stage. Whenever the countdown starts or resumes, the time left is
 * rebuilt from the stored start. In between, a tick callback on the shared ITimer decrements it,
 * vibrates, shows a one-time alert and ends the countdown at zero. Background and foreground
 * messages swap the ticks for two scheduled local notifications and back again. Previous ends the
 * countdown before navigating back, while the button and Next leave the stored start time in place
 * so a later stage can resume from it.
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
using System.Windows.Input;

namespace SOLTENOR.Plugin.RalvaRix
{
    public class TimerViewModel : UIStage, iUIStage
    {
        private IResourceProxy resourceProxy;
        private ILanguageProvider langProv;
        private IKeyStore keystore;
        private INDXMessenger _messenger;
        private INotificationService notificationManager;
        private Action timerAction;
        private TimeSpan defaultTimeSpan;
        private DateTime timeStarted;

        private SOLTENORSubscriptionToken _enteredForeground;
        private SOLTENORSubscriptionToken _enteredBackground;

        /// <summary>
        /// Set and cleared by the lifecycle handlers. EndTimerFlow leaves the running flag and the
        /// subscriptions alone while it is set.
        /// </summary>
        private bool inBackground;

        /// <summary>
        /// Shared with TimerExpiringViewModel, which reads the start time written here to continue
        /// the countdown.
        /// </summary>
        private string timerTimeStartedKey = "NORROLIX_TIMER_TIME_STARTED_KEY";
        private string timerRunningKey = "NORROLIX_TIMER_RUNNING_KEY";
        /// <summary>
        /// Ids of the background notifications, kept so the foreground handler can cancel exactly
        /// those.
        /// </summary>
        private readonly HashSet<Guid> _notifications = new HashSet<Guid>();

        private TimeSpan _timeLeft { get; set; }
        private ITimer _timer;
        public TimerViewModel()
        {
            StartTimerAndNextPageCommand = new Command(StartTimerAndNextPageCommandAction);
            resourceProxy = Soltenor.ResolveFirst<IResourceProxy>();
            keystore = Soltenor.ResolveFirst<IKeyStore>();
            langProv = Soltenor.Resolve<ILanguageProvider>();
            _timer = Soltenor.ResolveFirst<ITimer>();
            
            _messenger = Soltenor.Resolve<INDXMessenger>();
            notificationManager = Soltenor.Resolve<INotificationService>();

            var seconds = resourceProxy.GetResource<int>("NorroLixTimerLengthSeconds");
            defaultTimeSpan = new TimeSpan(0, 0, seconds);
            // TimeLeft shows the full length until StartTimer recomputes it from the stored start.
            TimeLeft = defaultTimeSpan;

            //Subscribe to screen going to the foreground and background to pause when moving between them
            _enteredForeground = _messenger.Subscribe<SOLTENORApplicationForegroundMessage>((obj) =>
            {
                if (inBackground)
                {
                    inBackground = false;
                    if (IsTimerRunning)
                    {
                        notificationManager.CancelNotifications(_notifications);
                        _notifications.Clear();

                        // Restarts off the message thread. RestartTimer recomputes from the stored
                        // start, so the background interval is deducted.
                        Task.Run(() => RestartTimer());

                    }
                }
            });

            _enteredBackground = _messenger.Subscribe<SOLTENORApplicationBackgroundMessage>((obj) =>
            {
                if (!inBackground)
                {
                    inBackground = true;

                    if (IsTimerRunning)
                    {
                        _timer.Unsubscribe(timerAction);
                        // Each notification is scheduled only for a non-negative delay. Example:
                        // 90 s left with a 30 s warning gives a warning notice in 60 s and an
                        // expiry notice in 90 s; with 20 s left, the warning delay is clamped to
                        // zero.
                        if (TimeLeftUntilWarning >= TimeSpan.Zero)
                        {
                            _notifications.Add(notificationManager.ScheduleNotification(NotificationTitle, NotificationMessage, TimeLeftUntilWarning));
                        }
                        if (TimeLeft >= TimeSpan.Zero)
                        {
                            _notifications.Add(notificationManager.ScheduleNotification(NotificationTitle, ExpiredMessage, TimeLeft));
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Overwrites any earlier start time, so each initialisation of this page starts the
        /// countdown from the full length.
        /// </summary>
        public void Init()
        {
            var now = DateTime.Now.ToUniversalTime();
            // Written with DateTime.ToString and read back with DateTime.Parse, so both use the
            // current culture's format.
            keystore.SetKey(timerTimeStartedKey, now.ToString());
            StartTimer();           
        }

        /// <summary>
        /// Marks the timer running, which persists the flag, and seeds TimeLeft from the stored
        /// start. It then subscribes a fresh tick closure whose userwarned flag limits the alert to
        /// one per closure.
        /// </summary>
        public void StartTimer()
        {
            var warningSeconds = resourceProxy.GetResource<Double>("NorroLixWarningTimer", 30);
            timeStarted = DateTime.Parse(keystore.GetKey(timerTimeStartedKey));
            IsTimerRunning = true;
            var now = DateTime.Now.ToUniversalTime();
            TimeLeft = defaultTimeSpan + (timeStarted - now);

            var userwarned = false;
            timerAction = () =>
            {
                // Ticks subtract the ITimer's Tick interval; the clock is read again only in
                // RestartTimer.
                TimeLeft -= _timer.Tick;

                // Settings are read on every tick, so a changed setting takes effect
                // mid-countdown.
                var vibrateSeconds = resourceProxy.GetResource<int>("PreScanFlowTimerVibrateSeconds");
                var vibrate = resourceProxy.GetResource<bool>("PreScanFlowTimerVibrateActivated");
                var soundenable = resourceProxy.GetResource<bool>("PrescanFlowPlaysSound");

                if (vibrate)
                {
                    // Vibrates on every tick once the time left is at or under the threshold.
                    if (TimeLeft.TotalSeconds <= vibrateSeconds)
                    {
                        //Vibrate Phone if Setting Allows it
                        Soltenor.ResolveFirst<IDeviceCommunicationAgent>().VibratePhone();
                    }
                }

                // Example: with a 30 s warning, the first tick that leaves 30 s or less shows the
                // alert once.
                if (TimeLeft.TotalSeconds <= warningSeconds && !userwarned)
                {
                    userwarned = true;
                    notifyTime();
                }

                // Reaching zero stops the countdown but does not navigate; the page stays until
                // the user acts.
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

        public ICommand StartTimerAndNextPageCommand { get; set; }
        /// <summary>
        /// Stops the ticks and lifecycle handlers before moving on. It leaves IsTimerRunning and
        /// the stored start time as they are, and TimerExpiringViewModel.Init reads these to resume
        /// the countdown.
        /// </summary>
        public async void StartTimerAndNextPageCommandAction()
        {
            _timer.Unsubscribe(timerAction);
            _timer.ClearTimers();     //Need to do this so that it stops registering when this timer expires but its page loop has been left
            _messenger.Unsubscribe<SOLTENORApplicationForegroundMessage>(_enteredForeground);
            _messenger.Unsubscribe<SOLTENORApplicationBackgroundMessage>(_enteredBackground);
            Next();
        }

        /// <summary>
        /// Call to restart the timer once returned from the background.
        /// </summary>
        public async Task RestartTimer()
        {
            // Recomputes from the stored start so the background interval is deducted. If nothing
            // is left, it ends at once instead of resubscribing.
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

        /// <summary>
        /// Stops the ticks, zeroes the display and clears all timers on the shared ITimer. Only in
        /// the foreground does it mark the timer stopped and drop the lifecycle subscriptions.
        /// </summary>
        private void EndTimerFlow()
        {
            _timer.Unsubscribe(timerAction);
            TimeLeft = new TimeSpan(0, 0, 0);
            _timer.ClearTimers();     //Need to do this so that it stops registering when this timer expires but its page loop has been left

            if (!inBackground)
            {
                IsTimerRunning = false;
                _messenger.Unsubscribe<SOLTENORApplicationForegroundMessage>(_enteredForeground);
                _messenger.Unsubscribe<SOLTENORApplicationBackgroundMessage>(_enteredBackground);
            }
        }

        /// <summary>
        /// Static, so the id set by ShowUIStage is shared by every instance and used when
        /// navigating.
        /// </summary>
        static Guid MessageId
        {
            get;
            set;
        }

        /// <summary>
        /// Stops this page's ticks before publishing; no result model is sent.
        /// </summary>
        public override void Next()
        {
            _timer.Unsubscribe(timerAction);
            _messenger.Publish(new ChoreographyMessage(this, NavigationState.Next, TimerViewModel.MessageId, null));
        }

        /// <summary>
        /// Ends the countdown first, which in the foreground also marks it stopped, so going back
        /// leaves no running timer.
        /// </summary>
        public override void Previous()
        {
            EndTimerFlow();
            _messenger.Publish(new ChoreographyMessage(this, NavigationState.Previous, TimerViewModel.MessageId, null));
        }

        /// <summary>
        /// The model argument is not stored; only the message id is kept.
        /// </summary>
        new public void ShowUIStage(Guid messageID, LateralFlowTestInterpretedResult model)
        {
            TimerViewModel.MessageId = messageID;
            ShowViewModel<TimerViewModel>();
        }



        public void ShowUIStage(Guid messageID)
        {
            TimerViewModel.MessageId = messageID;
            ShowViewModel<TimerViewModel>();
        }

    

        /// <summary>
        /// Each set writes the flag to the key store as "True" or "False".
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
        private string _expiredMessage;
        private string _notificationMessage;

        /// <summary>
        /// Setting it raises change notifications for both TimeLeft and TimeLeftText, so the label
        /// updates on each tick.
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

        /// <summary>
        /// Delay until the warning, clamped at zero. Example: 90 s left with a 30 s warning gives
        /// 60 s; 20 s left gives zero.
        /// </summary>
        public TimeSpan TimeLeftUntilWarning
        {
            get
            {
                double warningSeconds = resourceProxy.GetResource<Double>("NorroLixWarningTimer", 30);
                var timeLeft = TimeLeft - TimeSpan.FromSeconds(warningSeconds);
                if (timeLeft <= TimeSpan.Zero)
                {
                    return TimeSpan.Zero;
                }
                return timeLeft;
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
                // Looked up once and cached, because it is needed each time the app goes to the
                // background.
                return _notificationTitle ?? (_notificationTitle = langProv.GetText("NORROLIX_TIMER_NOTIFICATION_TITLE"));
            }
        }

        public string ExpiredMessage
        {
            get
            {
                return _expiredMessage ?? (_expiredMessage = langProv.GetText("NORROLIX_TIMER_EXPIRED_NOTIFICATION_MESSAGE"));
            }
        }

        public string NotificationMessage
        {
            get
            {
                return _notificationMessage ?? (_notificationMessage = (langProv.GetText("NORROLIX_TIMER_NOTIFICATION_MESSAGE")));
            }
        }

        /// <summary>
        /// The alert texts are looked up again on each read.
        /// </summary>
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

        public string TitleText
        {
            get { return langProv.GetText("NORROLIX_TIMERPAGE_HEADING"); }
        }
        public string Paragraph1Text
        {
            get { return langProv.GetText("NORROLIX_TIMERPAGE_PARAGRAPH1"); }
        }
        public string Paragraph2Text
        {
            get { return langProv.GetText("NORROLIX_TIMERPAGE_PARAGRAPH2"); }
        }
        public string MinutesLabelText
        {
            get { return langProv.GetText("NORROLIX_TIMERPAGE_MINUTESLABEL"); }
        }
        public string SecondsLabelText
        {
            get { return langProv.GetText("NORROLIX_TIMERPAGE_SECONDSLABEL"); }
        }
        public string ButtonText
        {
            get { return langProv.GetText("NORROLIX_TIMERPAGE_BUTTON"); }
        }

       
    }
}
