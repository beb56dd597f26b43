/*
 * Provides the result history entry of the app menu. Its title, image style and position come from
 * language and application resources, and selecting it shows ResultHistoryViewModel. The
 * constructor also subscribes to connection-change messages. On a reconnect it runs the first
 * registered IRefreshResultTask on a background task. The _isRefreshing flag keeps a new refresh
 * from starting while one is still marked as running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SOLTENOR.Plugin.Messenger;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xamarin.Forms;

namespace SOLTENOR.Plugin.ResultHistory.Basic
{
    public class ResultHistoryMenuItem : SOLTENORPluginViewModel, IMenuItem, IResultHistoryStart
    {
        /// <summary>
        /// Holds the token returned by Subscribe in a static field, so each new instance overwrites
        /// the stored token.
        /// </summary>
        private static SOLTENORSubscriptionToken _connectivityChangedToken;
        private readonly IBaseUI _baseUI;

        /// <summary>
        /// Flag to check whether result history download is in progress
        /// </summary>
        private bool _isRefreshing = false;
        private TaskCompletionSource<bool> _tcs;

        public ResultHistoryMenuItem()
        {           
            var messenger = Soltenor.Resolve<INDXMessenger>();
            
            // Get title out of language resource
            Title = Soltenor.Resolve<ILanguageProvider>().GetText("RESULT_HISTORY_MENU_TITLE");

            // Use defined style to render image
            if (Xamarin.Forms.Application.Current.Resources.TryGetValue("ResultHistoryPluginMenuImageStyle", out object style))
            {
                ImageStyle = (Style)style;
            }

            // Download data if connection changed
            _connectivityChangedToken = messenger.Subscribe<SOLTENORConnectionChangedMessage>(obj =>
            {
                // Only a connected message starts a refresh, and only while no refresh is in
                // progress. Disconnect messages are ignored.
                if (obj.IsConnected && !_isRefreshing)
                {
                    // Task.Run moves the refresh off the thread that delivers the message, so the
                    // subscriber returns at once.
                    Task.Run(async () =>
                    {
                        _isRefreshing = true;
                        // The flag is cleared even if RunTask throws, so later reconnects still
                        // refresh.
                        try
                        {
                            await Soltenor.ResolveFirst<IRefreshResultTask>().RunTask();
                        }
                        catch (Exception ex)
                        {
                            // Errors are logged at Info level and not rethrown, so a failed
                            // refresh does not fault the background task.
                            Soltenor.Resolve<ILoggerService>().LogAndPrint(LogLevel.Info, $"Result History Menu Item Refresh Task Error: {ex}");
                        }
                        finally
                        {
                            _isRefreshing = false;
                        }
                    });
                }
            });
          
            // A menu tap runs StartViewModel, which IResultHistoryStart callers can also invoke
            // directly.
            SelectAction = () =>
            {
                StartViewModel();
            };

            // The menu position comes from the application resource ResultHistoryMenuPosition and
            // is cast straight to int.
            Xamarin.Forms.Application.Current.Resources.TryGetValue("ResultHistoryMenuPosition", out object order);
            Order = (int)order;
        }

        async Task DownloadData()
        {
            var networkTasks = Soltenor.ResolveAll<INetworkTask>().ToList();
            var tasks = new List<Task>();
            foreach (var task in networkTasks)
            {
                tasks.Add(Task.Run(() => task.RunTask()));
            }
            try
            {
                await Task.WhenAll(tasks);
            }
            catch (Exception ex)
            {
                Soltenor.Resolve<ILoggerService>().LogAndPrint(LogLevel.Info, $"Result History Menu Item Network Task Error: {ex}");
            }
        }

        public string Title { get; set; }
        public Style ImageStyle { get; set; }
        public int Order { get; set; }

        public Action SelectAction { get; set; }

        private bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                // Notifies bindings of the new selection state.
                RaisePropertyChanged(() => IsSelected);
            }
        }
        public bool DontUpdateSelectedItem
        {
            get
            {
                return false;
            }
        }

        public void StartViewModel()
        {
            ShowViewModel<ResultHistoryViewModel>();
        }
    }
}
