/*
 * Runs inside the one app and server that RunningApp starts, doing each piece of Forms work on the
 * app's main thread through RunningApp.OnMainThread and reading results back on the test thread.
 * The broad test pairs every XxxPage with its XxxViewModel, builds them as the presenter would,
 * and gathers faults from construction and from async work posted later through FaultsTo. It then
 * looks for the missing-text key in titles and labels. The other tests drive StripDetailPage's
 * buttons, the LanguageProvider's locale fallback over this assembly's language files, and the
 * resource proxy's defaults.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;
using SOLTENOR.Plugin.Internationalisation;
using SOLTENOR.Plugin.LateralFlowResultHandler;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using Xamarin.Forms;
using Xunit;

namespace NorroLix.Tests
{
    public class ViewsTests
    {
        /// <summary>
        /// Every test instance calls this, but RunningApp's Lazy starts the app and server only on
        /// the first call.
        /// </summary>
        public ViewsTests() => RunningApp.Ensure();

        [Fact]
        public void EveryPageBuildsWithItsViewModelAndShowsNoMissingText()
        {
            // Shared with FaultsTo posts that may run later on the main loop, so every use takes
            // the lock.
            var failures = new List<string>();
            var pages = RunningApp.OnMainThread(() =>
            {
                var helpers = new SOLTENORBasePresentationHelpers();
                // The questionnaire is reached only after the countdown page has stored its start; one long past starts no timer.
                Soltenor.ResolveFirst<IKeyStore>().SetKey("NORROLIX_TIMER_TIME_STARTED_KEY", DateTime.Now.ToUniversalTime().AddHours(-1).ToString());
                // The main loop's own context, put back after each page so that later posts from
                // other code are not blamed on the last page built.
                var app = SynchronizationContext.Current;
                var built = new List<Page>();
                foreach (var (pageType, viewModelType) in PagesWithViewModels())
                {
                    // An async Init's fault reaches the main loop later: it is put down to its page.
                    SynchronizationContext.SetSynchronizationContext(new FaultsTo(pageType, failures));
                    try
                    {
                        // As the presenter does: the page, the view model through MvvmCross's loader, then the binding.
                        var page = (Page)Activator.CreateInstance(pageType);
                        page.BindingContext = helpers.LoadViewModel(new MvxViewModelRequest(viewModelType));
                        built.Add(page);
                    }
                    catch (Exception e)
                    {
                        // Activator.CreateInstance wraps constructor faults in a
                        // TargetInvocationException, so the inner message names the real cause.
                        lock (failures)
                            failures.Add(pageType.FullName + ": " + (e.InnerException ?? e).Message);
                    }
                    finally
                    {
                        SynchronizationContext.SetSynchronizationContext(app);
                    }
                }
                return built;
            });
            // Gives the main loop a turn to run continuations that async Init methods posted, so
            // their faults reach failures before the check.
            RunningApp.Do("wait 1");

            // A page is reported once if its title or any label in its logical tree still shows
            // the key that marks a missing text.
            var missing = RunningApp.OnMainThread(() => pages
                .Where(p => p.Title == "INVALID_KEY" || Labels(p).Any(l => l.Text == "INVALID_KEY"))
                .Select(p => p.GetType().FullName + ": INVALID_KEY").ToList());
            // The pages never reached the screen: let them go, and with them their (weak) message subscriptions.
            pages = null;
            // The first collection queues finalizers, the wait runs them, and the second frees
            // what they released.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
            // A late FaultsTo post could still be adding to the list.
            lock (failures)
                Assert.True(failures.Count + missing.Count == 0, string.Join("\n", failures.Concat(missing)));
        }

        [Fact]
        public void TheStripPagesTapStripsStepThroughTheStripsAndStopAtTheEnds()
        {
            var shown = RunningApp.OnMainThread(() =>
            {
                // As the result page's strip button opens it: the result as JSON, then the page with its view model.
                var strip = new LateralFlowTestStrip { CLine = new LateralFlowCLine(), TLines = new List<LateralFlowTLine>() };
                var viewModel = new StripDetailViewModel();
                // Two strips give the tabbed page two children, at indexes 0 and 1.
                viewModel.Init(JsonConvert.SerializeObject(new ApplicationResultModel { TestStrips = new List<LateralFlowTestStrip> { strip, strip } }));
                var page = new StripDetailPage { BindingContext = viewModel };
                page.SendAppearing();
                var steps = new List<int>();
                // Back on the first strip stays at 0, Forward moves to 1, a second Forward stays
                // at 1, and Back returns to 0, which gives the expected 0, 1, 1, 0.
                foreach (var side in new[] { "Back", "Forward", "Forward", "Back" })
                {
                    ((RelativeLayout)((ContentPage)page.CurrentPage).Content).Children.OfType<Button>()
                        .Single(b => b.AutomationId == "StripDetailPage-Button-" + side + "Button").SendClicked();
                    steps.Add(page.Children.IndexOf(page.CurrentPage));
                }
                return steps;
            });

            Assert.Equal(new[] { 0, 1, 1, 0 }, shown);
        }

        [Fact]
        public void TheLanguageProviderFallsBackFromTheFullLocaleToTheLanguageToTheDefaultFile()
        {
            var texts = RunningApp.OnMainThread(() =>
            {
                var appAssembly = SOLTENORApplicationCore.Assembly;
                var culture = CultureInfo.CurrentCulture;
                try
                {
                    // Makes the provider read this test assembly's language files; the finally
                    // block restores the assembly and culture and reloads the provider so later
                    // tests see the app's texts.
                    SOLTENORApplicationCore.Assembly = typeof(ViewsTests).Assembly;
                    // The expected values show the fallback: de-AT has its own text, de-CH falls
                    // back to plain German, and fr-FR falls to the default file, which alone holds
                    // ONLY_DEFAULT.
                    return new[] { "de-AT", "de-CH", "fr-FR" }.Select(name =>
                    {
                        CultureInfo.CurrentCulture = new CultureInfo(name);
                        var provider = new LanguageProvider();
                        provider.LoadLanguageData();
                        return provider.GetText("greeting") + "/" + provider.GetText("ONLY_DEFAULT");
                    }).ToList();
                }
                finally
                {
                    SOLTENORApplicationCore.Assembly = appAssembly;
                    CultureInfo.CurrentCulture = culture;
                    new LanguageProvider().LoadLanguageData();
                }
            });

            Assert.Equal(new[] { "Servus/Default text", "Hallo/Default text", "Hello/Default text" }, texts);
        }

        [Fact]
        public void TheResourceProxyGivesTheDefaultForAMissingSetting()
        {
            var values = RunningApp.OnMainThread(() =>
            {
                var proxy = Soltenor.ResolveFirst<IResourceProxy>();
                // An unknown key returns the given default 7, while LanguageSuffix is set and so
                // yields "en" rather than "xx".
                return (proxy.GetResource("NoSuchSetting", 7), proxy.GetResource("LanguageSuffix", "xx"));
            });

            Assert.Equal((7, "en"), values);
        }

        /// <summary>
        /// View models that read what an earlier step of the test flow left: the timer's start in the key
        /// store, the result in hand after a scan, the results downloaded for the summary. The flow's own
        /// tests reach their pages.
        /// </summary>
        private static readonly HashSet<string> NeedTheFlowsState = new HashSet<string>
        {
            "QuestionsIntroViewModel", "TimerExpiringViewModel", "LateralFlowResultHandlerViewModel",
            "TabbedLateralFlowResultHandlerViewModel", "StripDetailViewModel", "ResultSummaryViewModel", "ImageCaptureViewModel",
        };

        /// <summary>Each page type XxxPage of the solution's assemblies with its view model XxxViewModel (the one in its namespace first).</summary>
        private static IEnumerable<(Type, Type)> PagesWithViewModels()
        {
            // Dynamic assemblies and those whose names start with Xamarin are left out of the
            // search.
            var types = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && !a.GetName().Name.StartsWith("Xamarin", StringComparison.Ordinal))
                .SelectMany(a => a.GetTypes())
                .ToList();
            // View models named in NeedTheFlowsState are dropped by name, so their pages find no
            // pair and are skipped.
            var viewModels = types.Where(t => !NeedTheFlowsState.Contains(t.Name)).Where(t => t.Name.EndsWith("ViewModel", StringComparison.Ordinal) && typeof(IMvxViewModel).IsAssignableFrom(t) && !t.IsAbstract).ToList();
            foreach (var page in types.Where(t => t.Name.EndsWith("Page", StringComparison.Ordinal) && typeof(Page).IsAssignableFrom(t) && !t.IsAbstract))
            {
                var name = page.Name.Substring(0, page.Name.Length - "Page".Length) + "ViewModel";
                var candidates = viewModels.Where(v => v.Name == name).ToList();
                // For example, a page named LoginPage looks for LoginViewModel, taking one in the
                // page's namespace before any other of that name.
                var viewModel = candidates.FirstOrDefault(v => v.Namespace == page.Namespace) ?? candidates.FirstOrDefault();
                if (viewModel != null)
                    yield return (page, viewModel);
            }
        }

        private static IEnumerable<Label> Labels(Element element)
        {
            // Collects the element itself if it is a Label, then recurses depth-first through its
            // logical children.
            return (element is Label label ? new[] { label } : Enumerable.Empty<Label>()).Concat(element.LogicalChildren.SelectMany(Labels));
        }
    
        /// <summary>The main loop's context for one page's view model: a fault thrown on it is put down to the page.</summary>
        private sealed class FaultsTo : SynchronizationContext
        {
            private readonly Type _page;
            private readonly List<string> _failures;

            public FaultsTo(Type page, List<string> failures)
            {
                _page = page;
                _failures = failures;
            }

            /// <summary>
            /// The callback runs on the main thread with this context current, so work it posts in
            /// turn comes back here and stays attributed to the same page.
            /// </summary>
            public override void Post(SendOrPostCallback callback, object state) => Device.BeginInvokeOnMainThread(() =>
            {
                // The context in force when the post runs, restored afterwards.
                var app = Current;
                SetSynchronizationContext(this);
                try
                {
                    callback(state);
                }
                catch (Exception e)
                {
                    // A fault is recorded against the page instead of escaping into the main loop.
                    lock (_failures)
                        _failures.Add(_page.FullName + ": " + e.Message);
                }
                finally
                {
                    SetSynchronizationContext(app);
                }
            });
        }
    }
}
