/*
 * Buffers log lines in memory and periodically appends them to a log file in the app's personal
 * folder, keeping a separate file for unhandled exceptions. All file work depends on the
 * LoggerServiceEnableFileLogging resource; when it is false the constructor sets up nothing and
 * the file methods return early. When it is true, a timer callback counts down LogDelay and
 * flushes the buffer at zero. Background and foreground messages pause and resume that countdown,
 * and RestartTimer credits the time already elapsed. ExportSecureLogs copies the personal-folder
 * files to external storage, and DeleteLogs removes both sets.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using SOLTENOR.Plugin.Messenger;
using SOLTENOR.PluginFramework.BaseContracts;

namespace SOLTENOR.PluginFramework.Base.Droid
{
    public class LoggerService : ILoggerService
    {
        /// <summary>
        /// Timer, Clock and Messenger are resolved on first use and cached in their backing fields.
        /// </summary>
        ITimer Timer => _timer ?? (_timer = Soltenor.ResolveFirst<ITimer>());
        IClockService Clock => _clock ?? (_clock = Soltenor.Resolve<IClockService>());
        INDXMessenger Messenger => _messenger ?? (_messenger = Soltenor.Resolve<INDXMessenger>());

        readonly string _eventLogFileName;
        readonly string _unhandledExceptionFileName;
        /// <summary>
        /// Static, so the buffer is shared by every instance. Log and LogAndPrint append to it, and
        /// the timer callback, RestartTimer and LogUnhandledException empty it after writing.
        /// </summary>
        static string _logBuffer;
        /// <summary>
        /// Tracks the application state so repeated background or foreground messages are ignored.
        /// </summary>
        bool _inBackground;
        readonly bool _fileLoggingEnabled;
        readonly Action _timerAction;
        SOLTENORSubscriptionToken _enteredForeground;
        SOLTENORSubscriptionToken _enteredBackground;
        /// <summary>
        /// Remaining countdown before the next flush.
        /// </summary>
        TimeSpan _timeLeft;
        /// <summary>
        /// Set when a countdown completes. RestartTimer uses it to work out how much time has
        /// already passed.
        /// </summary>
        DateTime _timeStarted;
        ITimer _timer;
        IClockService _clock;
        INDXMessenger _messenger;
        string _logFilePath;
        string _unhandledExceptionFilePath;
        string _secureLogFilePath;
        string _secureUnhandledExceptionFilePath;
        TimeSpan _logDelay;

        /// <summary>
        /// The four paths are computed on first access and cached. The plain ones point to external
        /// storage and the secure ones to the personal folder, each with .txt appended.
        /// </summary>
        public string LogFilePath => _logFilePath ??
                                     (_logFilePath = GetFilePath(_eventLogFileName));

        public string UnhandledExceptionFilePath => _unhandledExceptionFilePath ??
                                                    (_unhandledExceptionFilePath =
                                                        GetFilePath(_unhandledExceptionFileName));

        public string SecureLogFilePath => _secureLogFilePath ??
                                           (_secureLogFilePath = GetSecureFilePath(_eventLogFileName));

        public string SecureUnhandledExceptionFilePath => _secureUnhandledExceptionFilePath ??
                                                          (_secureUnhandledExceptionFilePath =
                                                              GetSecureFilePath(_unhandledExceptionFileName));

        /// <summary>
        /// Read once from the LoggerServiceLogToFileDelay resource (30 seconds by default) and
        /// cached. A value of zero cannot be told apart from unset, so it would be reread on every
        /// access.
        /// </summary>
        TimeSpan LogDelay
        {
            get
            {
                if (_logDelay != default(TimeSpan))
                    return _logDelay;

                var seconds = GetResource("LoggerServiceLogToFileDelay", 30);
                _logDelay = new TimeSpan(0, 0, seconds);
                return _logDelay;
            }
        }

        public LoggerService()
        {
            // Read first because every other setup step depends on it.
            _fileLoggingEnabled = GetResource("LoggerServiceEnableFileLogging", false);
            
            // Only setup logger service if it is being used.
            if (_fileLoggingEnabled)
            {
                _eventLogFileName = GetResource("LoggerServiceEventLogFileName", "EventLog");
                _unhandledExceptionFileName = GetResource("LoggerServiceUnhandledExceptionFileName", "UnhandledExceptionLog");

                // The _inBackground check makes both handlers act only on a real change of state,
                // so a repeated message does nothing.
                _enteredForeground = Messenger.Subscribe<SOLTENORApplicationForegroundMessage>(obj =>
                {
                    if (_inBackground)
                    {
                        _inBackground = false;
                        RestartTimer();
                    }
                });
                _enteredBackground = Messenger.Subscribe<SOLTENORApplicationBackgroundMessage>(obj =>
                {
                    if (!_inBackground)
                    {
                        _inBackground = true;
                        // Unsubscribing pauses the countdown. _timeLeft keeps its value, but
                        // RestartTimer recomputes it from _timeStarted.
                        Timer.Unsubscribe(_timerAction);
                    }
                });

                // The countdown starts at the full delay. _timerAction is assigned before
                // Timer.Subscribe, so the subscribed delegate is the same one the background
                // handler later removes.
                _timeLeft = LogDelay;
                _timerAction = () =>
                {
                    // Each tick subtracts the timer's tick length. With a 1-second tick and a
                    // 30-second delay, the buffer is flushed on the 30th tick.
                    _timeLeft -= Timer.Tick;
                    if (_timeLeft.TotalSeconds <= 0)
                    {
                        // A buffer that is empty or only whitespace is not written, but the
                        // countdown still restarts.
                        if (!string.IsNullOrWhiteSpace(_logBuffer))
                        {
                            WriteLogBufferToFile(_logBuffer);
                            _logBuffer = string.Empty;
                        }

                        _timeStarted = Clock.UtcNow;
                        _timeLeft = LogDelay;
                    }
                };
                Timer.Subscribe(_timerAction);
            }
        }

        public void Print(string message)
            => InternalPrint(message);

        public void Print(string format, params object[] args)
            => InternalPrint(string.Format(format, args));

        void InternalPrint(string message)
        {
        }

        /// <summary>
        /// Copies the personal-folder files byte for byte to external storage, replacing any
        /// earlier exported copies and keeping the originals.
        /// </summary>
        public void ExportSecureLogs()
        {
            if (!_fileLoggingEnabled) return;

            if (File.Exists(SecureUnhandledExceptionFilePath))
            {
                var bytes = File.ReadAllBytes(SecureUnhandledExceptionFilePath);
                File.WriteAllBytes(UnhandledExceptionFilePath, bytes);
            }

            if (File.Exists(SecureLogFilePath))
            {
                var bytes = File.ReadAllBytes(SecureLogFilePath);
                File.WriteAllBytes(LogFilePath, bytes);
            }
        }

        public void DeleteLogs()
        {
            if (!_fileLoggingEnabled) return;

            if (File.Exists(UnhandledExceptionFilePath)) File.Delete(UnhandledExceptionFilePath);
            if (File.Exists(LogFilePath)) File.Delete(LogFilePath);
            if (File.Exists(SecureUnhandledExceptionFilePath)) File.Delete(SecureUnhandledExceptionFilePath);
            if (File.Exists(SecureLogFilePath)) File.Delete(SecureLogFilePath);
        }

        public void Log(LogLevel level, string message)
        {
            // Each entry gets a UTC timestamp and its level, giving "<time>:[ERROR] text" followed
            // by a newline. When file logging is off, the message is formatted and then dropped.
            var formattedMessage = $"{Clock.UtcNow}:[{level.ToString()}] {message}{Environment.NewLine}";

            if (_fileLoggingEnabled)
                _logBuffer += formattedMessage;
        }

        public void LogAndPrint(LogLevel level, string message)
        {
            var formattedMessage = $"{Clock.UtcNow}:[{level.ToString()}] {message}{Environment.NewLine}";
            Print(formattedMessage);

            if (_fileLoggingEnabled)
                _logBuffer += formattedMessage;
        }

        /// <summary>
        /// The exception is written straight to its file. The pending buffer, which now includes
        /// the ERROR marker line, is then flushed at once instead of waiting for the timer.
        /// </summary>
        public void LogUnhandledException(Exception ex)
        {
            if (!_fileLoggingEnabled) return;
            Log(LogLevel.ERROR, "UNHANDLED EXCEPTION THROWN");
            var formattedMessage = $"{Clock.UtcNow}: {ex}";

            // Write directly into unhandled exceptions file.
            if (!File.Exists(SecureUnhandledExceptionFilePath))
            {
                using (var sw = File.CreateText(SecureUnhandledExceptionFilePath))
                    sw.WriteLine(formattedMessage);
            }
            else
            {
                using (var sw = File.AppendText(SecureUnhandledExceptionFilePath))
                    sw.WriteLine(formattedMessage);
            }

            if (!string.IsNullOrWhiteSpace(_logBuffer))
            {
                WriteLogBufferToFile(_logBuffer);
                _logBuffer = string.Empty;
            }
        }

        void RestartTimer()
        {
            // Runs on a thread-pool thread so the foreground handler returns at once.
            Task.Run(() =>
            {
                var currentTime = Clock.UtcNow;
                // Remaining time is the delay minus the time elapsed since _timeStarted; a
                // 30-second delay with 12 seconds elapsed leaves 18. At zero or below, the buffer
                // is flushed now and a fresh countdown begins.
                _timeLeft = LogDelay + (_timeStarted - currentTime);
                if (_timeLeft.TotalSeconds <= 0)
                {
                    if (!string.IsNullOrWhiteSpace(_logBuffer))
                    {
                        WriteLogBufferToFile(_logBuffer);
                        _logBuffer = string.Empty;
                    }

                    _timeStarted = Clock.UtcNow;
                    _timeLeft = LogDelay;
                }
                // Resubscribes the same delegate that the background handler removed.
                Timer.Subscribe(_timerAction);
            });
        }

        /// <summary>
        /// Writes the buffer as it is, without adding a newline, because each Log entry already
        /// ends with one.
        /// </summary>
        void WriteLogBufferToFile(string buffer)
        {
            if (!File.Exists(SecureLogFilePath))
            {
                using (var sw = File.CreateText(SecureLogFilePath))
                    sw.Write(buffer);
            }
            else
            {
                using (var sw = File.AppendText(SecureLogFilePath))
                    sw.Write(buffer);
            }
        }

        string GetFilePath(string filename)
        {
#pragma warning disable 618
            filename = filename + ".txt";
            // ExternalStorageDirectory is marked obsolete in the Android bindings, so warning 618
            // is suppressed around it.
            return Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, filename);
#pragma warning restore 618
        }

        string GetSecureFilePath(string filename)
        {
            filename = filename + ".txt";
            // On Android, the Personal special folder is the app-private files directory.
            return Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal), filename);
        }

        /// <summary>
        /// Looks up key in the Forms application resources and converts it with Convert.ChangeType,
        /// so the string "45" becomes 45 for an int default. A value that cannot be converted
        /// throws. A missing key prints a warning block and returns defaultValue.
        /// </summary>
        T GetResource<T>(string key, T defaultValue)
        {
            object value;
            if (Xamarin.Forms.Application.Current.Resources.TryGetValue(key, out value))
            {
                return (T)Convert.ChangeType(value, typeof(T));
            }

            Print("==============WARNING============");
            Print("VALUE MISSING FROM FORMSAPP XAML");
            Print("Missing Value Key : " + key);
            Print("Missing Value Type: " + typeof(T));
            Print("Default Value Used: " + defaultValue);
            Print("==============WARNING============");

            return defaultValue;
        }
    }
}
