/*
 * Exercises the NorroLix test flow end to end by sending text commands ("tap", "type", "wait",
 * "back") to the running app through RunningApp and checking the page text each command returns.
 * The two helpers bring the app to a known starting point: ToDashboard restarts and signs in, and
 * ToQuestionnaire builds on it to reach the first question. Each test then either checks the
 * questionnaire, checks the back behaviour, or reads state from the static RalvaRixController.
 * Every test ends with RunningApp.Restart so that the next test does not inherit a stage, timer or
 * open dialog.
 */
using System;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.Plugin.RalvaRix;
using Xamarin.Forms;
using Xunit;
using Xunit.Abstractions;

namespace NorroLix.Tests
{
    public class TestFlowTests
    {
        private readonly ITestOutputHelper _out;

        /// <summary>
        /// xUnit supplies the output helper to each test class instance; it is used only to log the
        /// final page.
        /// </summary>
        public TestFlowTests(ITestOutputHelper output) => _out = output;

        /// <summary>The dashboard, signed in, with no timer running and no dialog open.</summary>
        private static string ToDashboard()
        {
            RunningApp.Restart();
            RunningApp.SignIn();
            return RunningApp.DoUntil("wait 0.1", "[ New test ]");
        }

        private static string ToQuestionnaire()
        {
            ToDashboard();
            // These taps go through the intro stages. DoUntil then runs the last command with "How
            // old are you?" as its expected text, so the helper returns once the first question is
            // on screen.
            foreach (var cmd in new[] { "tap New test", "tap Start", "tap Next", "tap Next", "tap Next", "tap Next", "tap ready", "tap Continue" })
                RunningApp.Do(cmd);
            return RunningApp.DoUntil("tap Start the questions", "How old are you?");
        }

        [Fact]
        public void NewTestRunsEveryStageAndHandsTheAnswersToTheResultHandler()
        {
            ToQuestionnaire();
            RunningApp.Do("type txtUserAge 34");
            foreach (var answer in new[] { "2.1a Cool", "2.1b Humid", "2.2a Cold", "2.2b Dry", "2.4 No", "3.1 soap", "3.2 day cream",
                "3.3 serum", "3.4 shade", "3.5 none", "3.6 No", "4.1 Yes", "4.2 breakouts" })
                RunningApp.Do("tap " + answer);
            var page = RunningApp.Do("wait 1");
            // Page text containing "+---" is treated as an open dialog and closed with OK. The cap
            // of three stops a dialog that keeps reappearing from stalling the test.
            for (var i = 0; i < 3 && page.Contains("+---"); i++)
                page = RunningApp.Do("tap OK");
            page = RunningApp.Do("tap Save");
            Assert.Contains("Check your answers", page);
            page = RunningApp.Do("tap No, save");
            // "Almost ready" appears only in some runs. The last test shows it is skipped once the
            // timer has stopped, so here it is handled if present rather than asserted.
            if (page.Contains("Almost ready"))
                page = RunningApp.Do("tap Next");
            page = RunningApp.Do("tap Start the timer");
            page = RunningApp.Do("tap Scan now");
            _out.WriteLine(page);
            // The answers are read from the controller's static result model after the scan. The
            // typed age 34 is expected to be stored as the string "34".
            var questions = RalvaRixController.ResultModel.QuestionnaireData.questions;
            Assert.Equal("34", questions["age"]);
            Assert.Equal("Cool", questions["indoortemperature"]);
            Assert.Equal("breakouts", questions["skinconcern"]);
            RunningApp.Restart();
        }

        [Fact]
        public void TheQuestionnaireRefusesAnAgeOutOfRange()
        {
            ToQuestionnaire();
            var page = RunningApp.Do("type txtUserAge 150");
            Assert.Contains("Please enter an age from 1 to 99.", page);
            page = RunningApp.Do("tap OK");
            Assert.Contains("field: []", page);
            // 99999999999 is larger than a 32-bit int can hold. The test expects the same range
            // message for it as for 150, not a failure.
            page = RunningApp.Do("type txtUserAge 99999999999");
            Assert.Contains("Please enter an age from 1 to 99.", page);
            RunningApp.Restart();
        }

        [Fact]
        public void BackOnTheFirstStageReturnsToTheDashboardAndLaterAsksThenRestarts()
        {
            ToDashboard();
            RunningApp.Do("tap New test");
            Assert.Contains("[ New test ]", RunningApp.Do("back"));
            foreach (var cmd in new[] { "tap New test", "tap Start", "tap Next", "tap Next", "tap Next", "tap Next" })
                RunningApp.Do(cmd);
            var page = RunningApp.Do("tap ready");
            Assert.Contains("[ Continue ]", page);
            page = RunningApp.Do("back");
            Assert.Contains("Start again?", page);
            page = RunningApp.Do("tap Yes");
            Assert.Contains("Before you start", page);
            // Answering Yes to "Start again?" must reset the controller to stage 0.
            Assert.Equal(0, RalvaRixController.stage);
            RunningApp.Restart();
        }

        [Fact]
        public void OnceTheTimerHasStoppedTheQuestionnaireSkipsTheExpiryPage()
        {
            // Xamarin.Forms resources are read and written on the main thread. The original length
            // is kept so it can be restored in finally, even if an assertion fails.
            var length = RunningApp.OnMainThread(() => Application.Current.Resources["NorroLixTimerLengthSeconds"]);
            RunningApp.OnMainThread(() => Application.Current.Resources["NorroLixTimerLengthSeconds"] = 2);
            try
            {
                ToDashboard();
                foreach (var cmd in new[] { "tap New test", "tap Start", "tap Next", "tap Next", "tap Next", "tap Next", "tap ready" })
                    RunningApp.Do(cmd);
                // Waiting 3 seconds lets the 2-second timer run out, and the loop closes up to
                // five expiry dialogs.
                var page = RunningApp.Do("wait 3");
                for (var i = 0; i < 5 && page.Contains("+---"); i++)
                    page = RunningApp.Do("tap OK");
                RunningApp.Do("tap Continue");
                RunningApp.DoUntil("tap Start the questions", "How old are you?");
                RunningApp.Do("type txtUserAge 34");
                foreach (var answer in new[] { "2.1a Cool", "2.1b Humid", "2.2a Cold", "2.2b Dry", "2.4 No", "3.1 soap", "3.2 day cream",
                    "3.3 serum", "3.4 shade", "3.5 none", "3.6 No", "4.1 Yes", "4.2 breakouts" })
                    RunningApp.Do("tap " + answer);
                page = RunningApp.Do("wait 0.5");
                for (var i = 0; i < 5 && page.Contains("+---"); i++)
                    page = RunningApp.Do("tap OK");
                RunningApp.Do("tap Save");
                page = RunningApp.Do("tap No, save");
                Assert.DoesNotContain("Almost ready", page);
                Assert.Contains("[ Start the timer ]", page);
                // With the timer expired, saving leads straight to stage 6, "Start the timer".
                Assert.Equal(6, RalvaRixController.stage);
            }
            finally
            {
                RunningApp.OnMainThread(() => Application.Current.Resources["NorroLixTimerLengthSeconds"] = length);
                RunningApp.Restart();
            }
        }
    }
}
