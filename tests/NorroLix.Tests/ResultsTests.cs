/*
 * Drives the result flows end to end against the running app and its server. Each test saves a
 * result through SaveNewResult, which builds it with the factory and hands it to the lateral-flow
 * result handler's SaveResult. The test then checks the repository, the printed screens or the
 * Results.db file itself. Tests that change shared state (the session token, the page-type
 * resource, Console.Error) put it back in finally blocks, and several delete the rows they add.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SOLTENOR.Plugin.LateralFlowResultHandler;
using SOLTENOR.Plugin.ResultDetail.NorroLix;
using SOLTENOR.Plugin.ResultHistory.Basic;
using SOLTENOR.Plugin.ResultModelManager;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using SQLite;
using Xamarin.Forms;
using Xunit;

namespace NorroLix.Tests
{
    /// <summary>
    /// Results: a finished result (built by the app's factory, as the scan leaves it) saved by the
    /// result handler, its screens, local storage, history, upload and result data, and share.
    /// </summary>
    public class ResultsTests
    {
        /// <summary>Each test starts at the dashboard, signed in as demo through the sign-in page.</summary>
        public ResultsTests()
        {
            // Restart comes first and backs out of any open dialog, so sign-in starts from the
            // start page.
            RunningApp.Restart();
            RunningApp.SignIn();
        }

        [Fact]
        public async Task AFinishedResultIsStoredInResultsDbEncryptedAndAnOlderDatabaseIsMigrated()
        {
            var result = await SaveNewResult("positive", 0.4);

            // Reading through the repository rather than through SQLite returns the values the way
            // the app sees them.
            var repository = Soltenor.ResolveFirst<IResultRepository<ApplicationResultModel>>();
            var stored = await repository.GetByIdAsync(result.Id);
            Assert.Equal("demo", stored.AuthorisationID);
            Assert.True(stored.IsPending);
            Assert.Equal("positive", stored.Interpretations[0].Classification);
            // The strips are kept as JSON in TestStripsJson, and its first T line still holds the
            // 0.4 passed to SaveNewResult.
            Assert.Equal(0.4, JsonConvert.DeserializeObject<List<LateralFlowTestStrip>>(stored.TestStripsJson)[0].TLines[0].TCRatio);
            // [Secure] values are kept encrypted in the file and read back plain.
            using (var file = new SQLiteConnection(Soltenor.Resolve<IDocumentsPathSourceService>().GetPrivateFilePath("Results.db"), true))
                Assert.NotEqual("NorroLix", file.ExecuteScalar<string>("SELECT ReaderType FROM ApplicationResultModel WHERE Id = ?", result.Id));
            Assert.Equal("NorroLix", stored.ReaderType);

            // An older "results" database (table Result) beside Results.db is read into it and removed.
            var oldPath = Soltenor.Resolve<IDocumentsPathSourceService>().GetPrivateFilePath("results");
            using (var old = new SQLiteConnection(oldPath, true))
            {
                old.CreateTable<OldApplicationResultModel>();
                // The UniqueId old-1 lets the migrated row be found below, and the timestamp a day
                // back keeps it older than the results saved today.
                old.Insert(new OldApplicationResultModel { UniqueId = "old-1", AuthorisationID = "demo", Notes = "from the old app", Timestamp = DateTime.Now.AddDays(-1) });
            }

            // The assertions right after construction expect the migration to have run by then,
            // with the old file already deleted.
            var migrated = new ResultRepository();
            Assert.False(File.Exists(oldPath));
            var rows = await migrated.ExecuteQueryAsync("SELECT * FROM ApplicationResultModel WHERE UniqueId = ?", "old-1");
            Assert.Equal("from the old app", Assert.Single(rows).Notes);
            // Removes the migrated row so that it does not show up in another test's history
            // listing.
            await migrated.DeleteAsync(rows[0]);
        }

        [Fact]
        public async Task HistoryListsTheUsersResultsUploadsThemOnPullFiltersSortsAndDeletesAfterConfirming()
        {
            var repository = Soltenor.ResolveFirst<IResultRepository<ApplicationResultModel>>();
            // Starts from an empty repository, so the history lists only the rows made here.
            await repository.DeleteAllResultsAsync();
            var older = await SaveNewResult("negative", 0.1, DateTime.Now.AddHours(-2));
            var newer = await SaveNewResult("positive", 0.6, DateTime.Now.AddHours(-1));
            // This result is owned by someone-else, so it must not be listed or uploaded for demo.
            var otherUsers = await SaveNewResult("positive", 0.7, DateTime.Now, "someone-else");
            // A result without an interpretation is listed, and the "result" filter passes it by.
            var uninterpreted = await SaveNewResult("negative", 0.1, DateTime.Now.AddHours(-3));
            uninterpreted.Interpretations = new ObservableCollection<LateralFlowInterpretation>();
            // The row is saved with an interpretation first, and then written back without one.
            await repository.UpdateAsync(uninterpreted);

            // StartViewModel navigates, so it runs on the main thread.
            RunningApp.OnMainThread(() => { Soltenor.ResolveFirst<IResultHistoryStart>().StartViewModel(); return true; });
            var page = RunningApp.DoUntil("wait 1", "Result history");
            // The history page may be on the main navigation stack or in the master-detail page's
            // detail stack, so both are searched, and the last page bound to a
            // ResultHistoryViewModel is used.
            var vm = RunningApp.OnMainThread(() => (ResultHistoryViewModel)Application.Current.MainPage.Navigation.NavigationStack.Concat(Detail()).Last(p => p.BindingContext is ResultHistoryViewModel).BindingContext);
            SpinWaitFor(() => !vm.IsLoading);
            // Newest first and only demo's results: newer (-1h), older (-2h), then uninterpreted
            // (-3h).
            Assert.Equal(new[] { newer.Id, older.Id, uninterpreted.Id }, vm.FilteredResults.Select(i => i.Model.Id));

            // Pulling the list down uploads the user's pending results (SOLTENOR.Plugin.RemoteStorage's refresh runs at most once in its
            // delay, so it may take another pull) and reloads the list; another user's result stays pending.
            SpinWaitFor(() =>
            {
                // Each try runs the pull, waits for IsBusy to clear and then gives the upload half
                // a second. The outer SpinWaitFor repeats the whole try until newer is no longer
                // pending, or until 20 seconds pass.
                RunningApp.OnMainThread(() => { vm.PullRefreshCommand.Execute(null); return true; });
                SpinWaitFor(() => !vm.IsBusy);
                System.Threading.Thread.Sleep(500);
                return !repository.GetByIdAsync(newer.Id).Result.IsPending;
            });
            Assert.False((await repository.GetByIdAsync(older.Id)).IsPending);
            Assert.True((await repository.GetByIdAsync(otherUsers.Id)).IsPending);

            // Filter "result" (filteroptions.json: Interpretations) = negative, sort oldest first (sortoptions.json).
            RunningApp.OnMainThread(() =>
            {
                vm.SelectedFilter = 1;
                // GetFilterFields runs after SelectedFilter is set, so that FilterFieldList holds
                // that filter's values before "negative" is looked up.
                vm.GetFilterFields();
                vm.SelectedField = vm.FilterFieldList.IndexOf("negative");
                vm.SelectedSort = 1;
                vm.FilterCommand.Execute(null);
                return true;
            });
            // Only older is left: newer is positive, and uninterpreted has no classification to
            // match.
            Assert.Equal(new[] { older.Id }, vm.FilteredResults.Select(i => i.Model.Id));

            RunningApp.Do("tap Delete all");
            // The first tap opens a confirmation dialog and this tap confirms it.
            RunningApp.Do("tap Delete");
            SpinWaitFor(() => vm.Results.Count == 0);
            Assert.Null(await repository.GetByIdAsync(newer.Id));
            // Delete all removes only demo's results, so the other user's row is still there; the
            // next line clears it.
            Assert.NotNull(await repository.GetByIdAsync(otherUsers.Id));
            await repository.DeleteAllResultsAsync();
        }

        [Fact]
        public async Task SeeMyResultUploadsTheResultAndShowsTheServersResultData()
        {
            var result = await SaveNewResult("positive", 0.5);

            RunningApp.OnMainThread(() => { Handler().DisplayResult(result); return true; });
            RunningApp.DoUntil("wait 1", "See my result");
            // The page is awaited until it shows the 0.5 ratio set by SaveNewResult. By then the
            // upload has run and the result data has been fetched.
            var summary = RunningApp.DoUntil("tap See my result", "il-8: T/C ratio 0.5");

            Assert.Contains("Your result", summary);
            var stored = await Soltenor.ResolveFirst<IResultRepository<ApplicationResultModel>>().GetByIdAsync(result.Id);
            Assert.False(stored.IsPending);
            // The stored row now carries the server's result data as JSON.
            Assert.Contains("norrolix_data", stored.ResultDataJson);
            RunningApp.Do("back");
        }

        [Fact]
        public async Task AnUploadTheServerRefusesShowsTheDownloadError()
        {
            var result = await SaveNewResult("positive", 0.5);
            var session = Soltenor.ResolveFirst<IAuthentication>().CurrentSession;
            var token = session.SessionToken;
            // The current session's token is replaced, so the server refuses the upload. The real
            // token is put back in finally so that later tests stay signed in.
            session.SessionToken = "not-a-token";
            try
            {
                RunningApp.OnMainThread(() => { Handler().DisplayResult(result); return true; });
                RunningApp.DoUntil("wait 1", "See my result");
                RunningApp.DoUntil("tap See my result", "Could not get your result");
            }
            finally
            {
                session.SessionToken = token;
            }

            // Dismisses the error dialog that the failed download left open.
            RunningApp.Do("tap Later");
        }

        [Fact]
        public async Task ResultDataInErrorShowsTheDownloadError()
        {
            // Uploaded without the line parameters, the server answers its result data with "error".
            var result = await SaveNewResult("positive", 0.5);
            // The upload returns a link to the result's data. Storing it under
            // NorroLixDataEndPoint sends the detail screen to that link.
            var link = await Soltenor.ResolveFirst<ISingleUploadTask>().UploadSingleResult<Newtonsoft.Json.Linq.JObject>(result);
            Assert.NotNull(link);
            result.ResultData["NorroLixDataEndPoint"] = link.ToString();
            // Waits past the one second of processing the server was started with, so the data has
            // its answer by the time it is fetched.
            await Task.Delay(1500);

            RunningApp.OnMainThread(() => { Handler().DisplayResult(result); return true; });
            RunningApp.DoUntil("wait 1", "See my result");
            RunningApp.DoUntil("tap See my result", "Could not get your result");
            RunningApp.Do("tap Later");
        }

        [Fact]
        public async Task ShareSendsAnEmailWithTheResultText()
        {
            var result = await SaveNewResult("positive", 0.5);
            var stderr = Console.Error;
            var seen = new StringWriter();
            // The error stream is captured into a synchronised writer, and the original is kept so
            // it can be restored in finally.
            Console.SetError(TextWriter.Synchronized(seen));
            // The test expects the Standard result page to offer Share. Finally switches the
            // resource back to NorroLixResultDetail for the other tests.
            RunningApp.OnMainThread(() => Application.Current.Resources["LaterFlowPageType"] = "Standard");
            try
            {
                RunningApp.OnMainThread(() => { Handler().DisplayResult(result); return true; });
                RunningApp.DoUntil("wait 1", "Share");
                RunningApp.DoUntil("tap Share", "[ E-mail ]");
                RunningApp.Do("tap E-mail");
            }
            finally
            {
                Console.SetError(stderr);
                RunningApp.OnMainThread(() => Application.Current.Resources["LaterFlowPageType"] = "NorroLixResultDetail");
            }

            // The e-mail goes to the device's share sheet (the chooser) as a send intent.
            var log = seen.ToString();
            Assert.Contains("ActivityManager: chooser", log);
            // Only the log from the chooser entry onward is searched, so the subject and body must
            // appear in what is logged for the send intent.
            var email = log.Substring(log.IndexOf("ActivityManager: chooser"));
            Assert.Contains("My NorroLix result", email);
            Assert.Contains("Here is my NorroLix test result.", email);
            Assert.Contains("IL-8: Positive", email);
            RunningApp.Do("back");
        }

        /// <summary>A finished scan's result, saved by the result handler as a scan saves it.</summary>
        private static async Task<ApplicationResultModel> SaveNewResult(string classification, double ratio, DateTime? when = null, string owner = "demo")
        {
            var result = Soltenor.ResolveFirst<IResultModelFactory<ApplicationResultModel>>().GetModel();
            // A fresh Guid for each call keeps every saved result distinct.
            result.UniqueId = Guid.NewGuid().ToString();
            result.AuthorisationID = owner;
            result.IsPending = true;
            result.Timestamp = when ?? DateTime.Now;
            result.ReaderType = "NorroLix";
            result.QuestionnaireData = new QuestionnaireData { test = "norrolix" };
            result.ResultData = new Dictionary<string, string>();
            // A single interpretation named IL-8 with the given classification. The history filter
            // and the share text ("IL-8: Positive") read it.
            result.Interpretations = new ObservableCollection<LateralFlowInterpretation> { new LateralFlowInterpretation { Name = "IL-8", Classification = classification } };
            // One strip with three T lines that all have the same ratio. A ratio of 0.5, for
            // example, shows on the summary as "T/C ratio 0.5" whichever line is read.
            result.TestStrips = new List<LateralFlowTestStrip>
            {
                new LateralFlowTestStrip
                {
                    CLine = new LateralFlowCLine { CScore = 0.9 },
                    TLines = new List<LateralFlowTLine> { new LateralFlowTLine { TCRatio = ratio }, new LateralFlowTLine { TCRatio = ratio }, new LateralFlowTLine { TCRatio = ratio } },
                },
            };
            result.TimeStampInfo = new TimeStampInfo();
            result.ReaderConfigurationsJson = "{}";

            // MultiResult belongs to the concrete handler, hence the cast. It is set to just this
            // result before SaveResult saves it.
            var handler = (LateralFlowResultHandler)Handler();
            handler.MultiResult = new List<ApplicationResultModel> { result };
            await handler.SaveResult(true, 0);
            return result;
        }

        private static IResultHandler Handler()
        {
            // The handler is created by its full type name through the plugin factory.
            return Soltenor.Resolve<IPluginFactoryGeneric>().Create<IResultHandler>("SOLTENOR.Plugin.LateralFlowResultHandler.LateralFlowResultHandler");
        }

        private static IEnumerable<Page> Detail()
        {
            // When the detail is a NavigationPage, its whole stack is returned; otherwise only the
            // detail page is returned.
            return Application.Current.MainPage is MasterDetailPage shell && shell.Detail is NavigationPage nav ? nav.Navigation.NavigationStack : new Page[] { (Application.Current.MainPage as MasterDetailPage)?.Detail };
        }

        private static void SpinWaitFor(Func<bool> condition)
        {
            // SpinUntil checks the condition again and again until it is true or 20 seconds pass,
            // and the Assert fails the test on timeout.
            Assert.True(System.Threading.SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(20)));
        }
    }
}
