/*
 * Drives the image capture screen. Init creates the result handler named by its argument, takes
 * the flash settings from its test type, and reads the window-of-opportunity resources. When that
 * timer is enabled, a countdown runs toward an end time stored in the key store. A 200 ms tick
 * reads TimeLeft, which updates the mm:ss text, shows the warning and plays each alert sound once;
 * reaching zero runs EndTimer. While the app is backgrounded, ticking stops and local
 * notifications are scheduled, then cancelled on return before the countdown resumes or ends.
 * EndTimer and a confirmed abort both publish messages that re-enable the scan button and report
 * the result as displayed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using SOLTENOR.Plugin.Messenger;
using MvvmCross.Core.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.GartaRen
{
	public class ImageCaptureViewModel : SoltenorViewModel
	{
		private const string ScanWindowOfOpportunityTimerEndKey = "SCAN_WINDOW_OF_OPPORTUNITY_TIMER_END";

		/// <summary>
		/// Each service property resolves from Soltenor on every access rather than keeping an
		/// instance.
		/// </summary>
		private INDXMessenger Messenger
		{
			get
			{
				return Soltenor.Resolve<INDXMessenger>();
			}
		}

		private IClockService Clock
		{
			get
			{
				return Soltenor.Resolve<IClockService>();
			}
		}

        private ILoggerService Logger
        {
            get
            {
                return Soltenor.Resolve<ILoggerService>();
            }
        }


        private INotificationService NotificationManager
        {
            get
            {
                return Soltenor.Resolve<INotificationService>();
            }
        }

        private IPluginFactoryGeneric PluginFactoryGeneric
		{
			get
			{
				return Soltenor.Resolve<IPluginFactoryGeneric>();
			}
		}

		private ITimer TimerManager
		{
			get
			{
				return Soltenor.ResolveFirst<ITimer>();
			}
		}

		private ISettingsHandler SettingsHandler
		{
			get
			{
				return Soltenor.ResolveFirst<ISettingsHandler>();
			}
		}

		private ILanguageProvider LanguageProvider
		{
			get
			{
				return Soltenor.Resolve<ILanguageProvider>();
			}
		}

		private IResourceProxy ResourceProxy
		{
			get
			{
				return Soltenor.ResolveFirst<IResourceProxy>();
			}
		}

		private IKeyStore KeyStore
		{
			get
			{
				return Soltenor.ResolveFirst<IKeyStore>();
			}
		}

		private IDeviceCommunicationAgent DeviceCommunicationAgent
		{
			get
			{
				return Soltenor.ResolveFirst<IDeviceCommunicationAgent>();
			}
		}

		/// <summary>
		/// Each read builds a new command around AbortScanCommandAction.
		/// </summary>
		public MvxAsyncCommand AbortCommand
		{
			get
			{
				return new MvxAsyncCommand(AbortScanCommandAction);
			}
		}

		public void Init(string ResultHandlerType)
		{
			// The handler is created first, since Result and both flash values are read from it
			// and its TestType.
			ResultHandler = PluginFactoryGeneric.Create<IResultHandler>(ResultHandlerType);
			Result = ResultHandler.CurrentResult;
			FlashToggleButtonVisible = ResultHandler.TestType.EnableFlashToggle;
			FlashState = ResultHandler.TestType.FlashRequired;

			// The warning span and sound flags are read before StartTimer, which uses
			// _timerWarningSpan to place the warning time.
			_wooTimerRequired = ResourceProxy.GetResource<bool>("ImageCaptureWooTimerEnabled", false);
			_genericChoreographyEnabled = ResourceProxy.GetResource<bool>("GenericChoreographyEnabled", false);
            _timerWarningSpan = ResourceProxy.GetResource<TimeSpan>("ImageCaptureWooTimerAlertDurationSeconds", TimeSpan.Zero);
            _playWarningAlertSound = ResourceProxy.GetResource<bool>("ImageCaptureWooTimerWarningSoundEnabled", false);
            _playExpiredAlertSound = ResourceProxy.GetResource<bool>("ImageCaptureWooTimerExpiredSoundEnabled", false);

            if (_wooTimerRequired)
            {
                StartTimer();
            }
		}

		#region Window of Opportunity timer

		/// <summary>
		/// Interval between TimerAction calls; TimerText only changes once a second, so about four
		/// of every five ticks leave it unchanged.
		/// </summary>
		private readonly TimeSpan _tick = TimeSpan.FromMilliseconds(200);

        /// <summary>
        /// Subscribes to app background and foreground messages before parsing; when the stored
        /// end time is invalid the countdown never starts and they are released again, since the
        /// foreground handler would end a countdown that never ran (its end time stays the default).
        /// </summary>
        private void StartTimer()
        {
            // Reset "sound already played" flags
            _warningSoundPlayed = false;
            _expirySoundPlayed = false;

            _onBackgrounded = Messenger.Subscribe<SOLTENORApplicationBackgroundMessage>(OnBackgrounded);
            _onForegrounded = Messenger.Subscribe<SOLTENORApplicationForegroundMessage>(OnForegrounded);

            DateTime expiry;

            // RoundtripKind keeps the DateTimeKind carried by the stored text, such as UTC for a
            // trailing Z.
            if (DateTime.TryParse(KeyStore.GetKey(ScanWindowOfOpportunityTimerEndKey), 
                CultureInfo.InvariantCulture,
                DateTimeStyles.RoundtripKind, 
                out expiry))
            {
                _timerEnabled = true;
                // Example: an end of 10:05:00 with a 60 s warning span gives a warning time of
                // 10:04:00.
                _timerEndDateTime = expiry;
                // The warning time is measured back from the end time, while TimeLeft compares remaining
                // time against the span itself.
                _timerWarningDateTime = _timerEndDateTime.Subtract(_timerWarningSpan);
                // An end time already in the past makes the first tick find TimeLeft at zero and
                // run EndTimer.
                TimerManager.StartTimer(_tick, TimerAction);
            }
            else
            {
                Logger.LogAndPrint(LogLevel.Info, "ERROR: Keystore value " + ScanWindowOfOpportunityTimerEndKey + " does not contain a valid DateTime");
                Messenger.Unsubscribe<SOLTENORApplicationBackgroundMessage>(_onBackgrounded);
                Messenger.Unsubscribe<SOLTENORApplicationForegroundMessage>(_onForegrounded);
            }
        }

        private void OnBackgrounded(SOLTENORApplicationBackgroundMessage message)
        {
            var now = Clock.UtcNow;
            // Acts only while the countdown is running and not yet over; otherwise no
            // notifications are scheduled.
            if (_timerEnabled && now < _timerEndDateTime)
            {
                // Cancel the timer
                _timerEnabled = false;

                // Example: with 90 s left and a 60 s span, expiry is scheduled in 90 s and the
                // warning in 30 s. With 45 s left, only the expiry is scheduled.
                var timeTillExpiry = _timerEndDateTime.Subtract(now);
                var timeTillWarning = _timerWarningDateTime.Subtract(now);

                var expiryTitle = LanguageProvider.GetText("IMAGE_CAPTURE_WOO_TIMER_EXPIRED_NOTIFICATION_TITLE");
                var expiryMessage = LanguageProvider.GetText("IMAGE_CAPTURE_WOO_TIMER_EXPIRED_NOTIFICATION_MESSAGE");
                // Scheduled ids are kept in _notifications so OnForegrounded can cancel them.
                _notifications.Add(NotificationManager.ScheduleNotification(expiryTitle, expiryMessage, timeTillExpiry));

                if (timeTillExpiry > _timerWarningSpan && _timerWarningSpan != TimeSpan.Zero)
                {
                    var warningTitle = LanguageProvider.GetText("IMAGE_CAPTURE_WOO_TIMER_LOW_WARNING_NOTIFICATION_TITLE");
                    var warningMessage = LanguageProvider.GetText("IMAGE_CAPTURE_WOO_TIMER_LOW_WARNING_NOTIFICATION_MESSAGE");
                    _notifications.Add(NotificationManager.ScheduleNotification(warningTitle, warningMessage, timeTillWarning));
                }
            }
        }

        private void OnForegrounded(SOLTENORApplicationForegroundMessage message)
        {
            // Notifications scheduled on backgrounding are cancelled first, as the on-screen
            // countdown takes over again.
            NotificationManager.CancelNotifications(_notifications);

            if (Clock.UtcNow >= _timerEndDateTime)
            {
                EndTimer();
            }
            else
            {
                // Resumes ticking; the remaining time is computed from the stored end time, so
                // time spent in the background still counts down.
                _timerEnabled = true;
                TimerManager.StartTimer(_tick, TimerAction);
            }
        }

        private async Task AbortScanCommandAction()
        {
            var alertTitle = LanguageProvider.GetText("IMAGE_CAPTURE_ABANDON_ALERT_TITLE");
            var alertMessage = LanguageProvider.GetText("IMAGE_CAPTURE_ABANDON_ALERT_MESSAGE");
            var alertConfirm = LanguageProvider.GetText("IMAGE_CAPTURE_ABANDON_ALERT_CONFIRM");
            var alertCancel = LanguageProvider.GetText("IMAGE_CAPTURE_ABANDON_ALERT_CANCEL");

            // Waits for the user's answer; cancelling leaves the timer and the page as they were.
            var abandonConfirmed = await Application.Current.MainPage.DisplayAlert(alertTitle, alertMessage, alertConfirm, alertCancel);
            if (!abandonConfirmed)
            {
                return;
            }

            // With the timer in use, EndTimer publishes the same two messages and also clears the
            // stored end time and subscriptions; without it they are published directly.
            if (_wooTimerRequired)
            {
                EndTimer();
            }
            else
            {
                Messenger.Publish(new SOLTENORIsScanButtonEnabledMessage(this, true));
                Messenger.Publish(new SOLTENORResultDisplayedMessage(this));
                if (_genericChoreographyEnabled)
                {
                    Soltenor.ResolveFirst<IBasicDashboardStart>().Start();
                }
            }
        }

        /// <summary>
        /// Ids of the notifications scheduled by OnBackgrounded.
        /// </summary>
        private readonly HashSet<Guid> _notifications = new HashSet<Guid>();

		/// <summary>
		/// The end and warning times are set in StartTimer; _timerEnabled is what TimerAction
		/// returns on each tick.
		/// </summary>
		private DateTime _timerEndDateTime;
        private DateTime _timerWarningDateTime;
        private TimeSpan _timerWarningSpan;
		private bool _timerEnabled;
        private bool _wooTimerRequired;
		private bool _genericChoreographyEnabled;
        /// <summary>
        /// Each sound plays only if its resource flag is set, and its played flag limits it to once
        /// per StartTimer.
        /// </summary>
        private bool _playWarningAlertSound;
        private bool _warningSoundPlayed;
        private bool _playExpiredAlertSound;
        private bool _expirySoundPlayed;
        private SOLTENORSubscriptionToken _onBackgrounded;
        private SOLTENORSubscriptionToken _onForegrounded;

		private Func<bool> TimerAction
		{
			get
			{
				return delegate
				{
					// Reading TimeLeft also updates TimerText and the warning state, so these
					// getter side effects are what drive the display on each tick.
					if (TimeLeft == TimeSpan.Zero)
					{
                        if(_playExpiredAlertSound && !_expirySoundPlayed)
                        {
                            DeviceCommunicationAgent.AlertNoise();
                            _expirySoundPlayed = true;
                        }

						EndTimer();
					}

					// Returns _timerEnabled, which EndTimer, OnBackgrounded and a completed scan
					// set to false.
					return _timerEnabled;
				};
			}
		}

		private void EndTimer()
		{
			// Overwrites the stored end with DateTime.MinValue in RFC1123 form, so a later
			// StartTimer reads a time already in the past rather than the old deadline.
			KeyStore.SetKey(ScanWindowOfOpportunityTimerEndKey, DateTime.MinValue.ToString("R", CultureInfo.InvariantCulture));
			Messenger.Unsubscribe<SOLTENORApplicationBackgroundMessage>(_onBackgrounded);
			Messenger.Unsubscribe<SOLTENORApplicationForegroundMessage>(_onForegrounded);
			_timerEnabled = false;

            Messenger.Publish(new SOLTENORIsScanButtonEnabledMessage(this, true));
            Messenger.Publish(new SOLTENORResultDisplayedMessage(this));
			if (_genericChoreographyEnabled)
            {
                Soltenor.ResolveFirst<IBasicDashboardStart>().Start();
			}
        }

		private TimeSpan TimeLeft
		{
			get
			{
                // Compares the stored end with the clock's UTC time. The warning applies once the
                // remaining time is within _timerWarningSpan, and a zero span turns it off.
                var timeLeft = _timerEndDateTime.Subtract(Clock.UtcNow);

                if ((timeLeft <= _timerWarningSpan && _timerWarningSpan != TimeSpan.Zero))
                {
                    if(_playWarningAlertSound && !_warningSoundPlayed)
                    {
                        DeviceCommunicationAgent.AlertNoise();
                        _warningSoundPlayed = true;
                    }

                    TimerWarningVisible = true;
                }

				// Negative remainders are clamped to zero so TimerAction can test for exactly
				// zero. Example: 75 s left shows 01:15, while an hour or more shows only its
				// minutes and seconds parts.
				var displayTimeSpan = timeLeft <= TimeSpan.Zero ? TimeSpan.Zero : timeLeft;
				TimerText = displayTimeSpan.ToString(@"mm\:ss");
				return displayTimeSpan;
			}	
		}

		private string _timerText;
		public string TimerText
		{
			get { return _timerText; }

			set
			{
				// Skips the change notification when the text is unchanged.
				if (_timerText == value)
					return;

				_timerText = value;
				RaisePropertyChanged(() => TimerText);
			}
		}

		private bool _timerWarningVisible;
		public bool TimerWarningVisible
		{
			get { return _timerWarningVisible; }
			// Raises a change even for the same value; only TimeLeft sets it, and only to true.
			set
			{
				_timerWarningVisible = value;
				RaisePropertyChanged(() => TimerWarningVisible);
			}
		}
		#endregion

		public void Close()
		{
			ChangePresentation(new CloseWithoutTransitionHint(this));
		}

		public bool TouchToFocusSetting
		{
			get
			{
				// Read from the settings handler on each access, not cached.
				return SettingsHandler.TouchToFocusShown;
			}
		}

		private ApplicationResultModel _currentResult;

		public ApplicationResultModel CurrentResult
		{
			get
			{
				return _currentResult;
			}

			set
			{
				_currentResult = value;
				RaisePropertyChanged(() => CurrentResult);
			}
		}

		public bool IsInformationOverlayVisible
		{
			get
			{
				return SettingsHandler.ReaderInformationOverlayShown;
			}
		}

		private ApplicationResultModel _result;

		public ApplicationResultModel Result
		{
			get
			{
				return _result;
			}

			set
			{
				_result = value;
				RaisePropertyChanged(() => Result);
			}
		}

		private bool _isLoading;
		public bool IsLoading
		{
			get { return _isLoading; }
			set
			{
				// Raises a change only when the value actually differs.
				if (_isLoading != value)
				{
					_isLoading = value;
					RaisePropertyChanged(() => IsLoading);
				}
			}
		}

		private IResultHandler _resultHandler;

		public IResultHandler ResultHandler
		{
			get
			{
				return _resultHandler;
			}

			set
			{
				_resultHandler = value;
				RaisePropertyChanged(() => ResultHandler);
			}
		}

		public bool ScanProgressBarSetting
		{
			get
			{
				return SettingsHandler.ProgressBarShown;
			}
		}

		private double _analyserProgress;
		public double AnalyserProgress
		{
			get
			{
				return _analyserProgress;
			}

			set
			{
				if (_analyserProgress != value)
				{
					// A value of 1.0 or more counts as a finished scan. The countdown is only
					// flagged off here, so the next tick returns false without EndTimer running.
					// The flash state is added as a result field when the matching resource is
					// enabled.
					if (value >= 1.0)
					{
						if(_wooTimerRequired)
						{
							_timerEnabled = false;
						}

						if (ResourceProxy.GetResource<bool>("ImageCapturePageReportFlashEnabled", false))
						{
							ResultHandler.AddResultDataField("ImageCaptureFlashEnabledState", FlashState.ToString());
						}
					}

					// Progress is logged times ten as an image count; for example, 0.3 logs 3
					// images.
					Logger.Log(LogLevel.Info, "LateralFlowResultHandler: Scan Progress Updated: " + (value * 10) + " Image(s) Captured");
					_analyserProgress = value;
					RaisePropertyChanged(() => AnalyserProgress);
				}
			}
		}

		private bool _flashToggleButtonVisible;
		public bool FlashToggleButtonVisible
		{
			get
			{
				return _flashToggleButtonVisible;
			}

			set
			{
				_flashToggleButtonVisible = value;
				RaisePropertyChanged(() => FlashToggleButtonVisible);
			}
		}

		private bool _flashState;
		public bool FlashState
		{
			get
			{
				return _flashState;
			}

			set
			{
				_flashState = value;
				RaisePropertyChanged(() => FlashState);
				// FlashButtonText and FlashButtonStyle are derived from FlashState, so their
				// changes are raised with it.
				RaisePropertyChanged(() => FlashButtonText);
				RaisePropertyChanged(() => FlashButtonStyle);
			}
		}

		public Style FlashButtonStyle
		{
			get
			{
				return FlashState ? ResourceProxy.GetResource<Style>("ImageCaptureButtonFlashOnStyle") : ResourceProxy.GetResource<Style>("ImageCaptureButtonFlashOffStyle");
			}
		}

		public string FlashButtonText
		{
			get
			{
				return FlashState ? LanguageProvider.GetText("IMAGE_CAPTURE_PAGE_FLASH_BUTTON_TEXT_ON") : LanguageProvider.GetText("IMAGE_CAPTURE_PAGE_FLASH_BUTTON_TEXT_OFF");
			}
		}

		private string _loadingOverlayText;

		public string LoadingOverlayText
		{
			get
			{
				// Falls back to the localized default whenever the stored text is null or
				// whitespace, so setting whitespace restores the default on the next read.
				if (string.IsNullOrWhiteSpace(_loadingOverlayText))
				{
					_loadingOverlayText = LanguageProvider.GetText("LOADING_OVERLAY_TEXT");
				}

				return _loadingOverlayText;
			}

			set
			{
				_loadingOverlayText = value;
				RaisePropertyChanged(() => LoadingOverlayText);
			}
		}
		/// <summary>
		/// New text property to allow the warning text to be configurable
		/// </summary>
		public string WooTimerWarningText
		{
			get
			{
				return LanguageProvider.GetText("IMAGE_CAPTURE_WOO_TIMER_LOW_WARNING");
			}
		}

		/// <summary>
		/// New text property to allow for the get text to get the tap to focus language
		/// </summary>
		public string TapToFocusText
		{
			get
			{
				return LanguageProvider.GetText("IMAGE_CAPTURE_TAP_TO_FOCUS");
			}
		}

	}
}
