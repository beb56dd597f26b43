using System;
using System.IO;
using SkiaSharp;
using Xunit;
using Xunit.Abstractions;

namespace NorroLix.Tests
{
    /// <summary>
    /// The scan as the test flow hands it over: the scan page (NorroLix.Core ImageCapturePage, SOLTENOR.Plugin.GartaRen's view model), SOLTENOR.Plugin.GartaRen.Droid's preview
    /// fed by the camera from a made image, SOLTENOR.Plugin.DALREBEXDetector.Droid's detector and SOLTENOR.Plugin.DALREBEXAnalyserAgent.Droid's analysis agent, then SOLTENOR.Plugin.LateralFlowResultHandler's result screens.
    /// </summary>
    public class ScanTests
    {
        private readonly ITestOutputHelper _out;

        public ScanTests(ITestOutputHelper output) => _out = output;

        [Fact]
        public void ACassetteWithBothLinesGivesTheInterpretersLineScores()
        {
            var page = ScanUntil(MakeImage("both", cassette: true, cLine: true), "Scan complete");
            // The flow's timer may still end (its alert) while the result is prepared.
            for (var i = 0; i < 30 && !page.Contains("== Your result =="); i++)
                page = RunningApp.Do(page.Contains("+---") ? "tap OK" : page.Contains("[ See my result ]") ? "tap See my result" : "wait 1");
            _out.WriteLine(page);
            Assert.Contains("T/C ratio", page);
            Assert.Matches(@"control line score [1-9]\d*", page);
            RunningApp.Restart();
        }

        [Fact]
        public void ACassetteWithoutTheControlLineIsInvalid()
        {
            var page = ScanUntil(MakeImage("noc", cassette: true, cLine: false), "== Invalid result ==");
            _out.WriteLine(page);
            Assert.Contains("The control line did not appear", page);
            Assert.DoesNotContain("Scan complete", page);
            // The page's button says what it does.
            RunningApp.DoUntil("tap Contact us", "E-mail us");
            RunningApp.Restart();
        }

        [Fact]
        public void WithNoCassetteInViewTheDetectorKeepsSearching()
        {
            ToScanPage(MakeImage("none", cassette: false, cLine: false));
            var page = RunningApp.Do("wait 5");
            while (page.Contains("+---"))
                page = RunningApp.Do("tap OK");
            Assert.Contains("== Scan test ==", page);
            Assert.DoesNotContain("Scan complete", page);
            RunningApp.Restart();
        }

        /// <summary>
        /// From the dashboard through the flow to "Scan now", the phone held over the cassette from the start.
        /// </summary>
        private static string ScanUntil(string image, string expected)
        {
            ToScanPage(image);
            var page = RunningApp.Do("wait 1");
            for (var i = 0; i < 60 && !page.Contains(expected); i++)
                page = RunningApp.Do(page.Contains("+---") ? "tap OK" : "wait 1");
            Assert.Contains(expected, page);
            return page;
        }

        private static void ToScanPage(string image)
        {
            RunningApp.Restart();
            RunningApp.SignIn();
            RunningApp.DoUntil("wait 0.1", "[ New test ]");
            foreach (var cmd in new[] { "tap New test", "tap Start", "tap Next", "tap Next", "tap Next", "tap Next", "tap ready", "tap Continue" })
                RunningApp.Do(cmd);
            RunningApp.DoUntil("tap Start the questions", "How old are you?");
            RunningApp.Do("type txtUserAge 34");
            foreach (var answer in new[] { "2.1a Cool", "2.1b Humid", "2.2a Cold", "2.2b Dry", "2.4 No", "3.1 soap", "3.2 day cream",
                "3.3 serum", "3.4 shade", "3.5 none", "3.6 No", "4.1 Yes", "4.2 breakouts" })
                RunningApp.Do("tap " + answer);
            var page = RunningApp.Do("wait 1");
            for (var i = 0; i < 3 && page.Contains("+---"); i++)
                page = RunningApp.Do("tap OK");
            RunningApp.Do("tap Save");
            page = RunningApp.Do("tap No, save");
            if (page.Contains("Almost ready"))
                RunningApp.Do("tap Next");
            RunningApp.DoUntil("tap Start the timer", "[ Scan now ]");
            RunningApp.Do("camera " + image);
            // A scan may end before the first page after the tap: each test waits for its own outcome.
            RunningApp.Do("tap Scan now");
        }

        /// <summary>
        /// A 640 x 480 picture of the cassette the point model describes (outline 80..560 x 160..320, strip window
        /// 200..440 x 220..260, C line at x 234, T lines at 292, 346 and 399), in the system's temporary folder.
        /// </summary>
        private static string MakeImage(string name, bool cassette, bool cLine)
        {
            var path = Path.Combine(Path.GetTempPath(), "norrolix-scan-" + name + ".png");
            using (var bitmap = new SKBitmap(640, 480))
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(new SKColor(40, 40, 40));
                if (cassette)
                {
                    Fill(canvas, 200, 80, 160, 560, 320);
                    Fill(canvas, 235, 200, 220, 440, 260);
                    if (cLine)
                        Fill(canvas, 110, 229, 220, 239, 260);
                    foreach (var x in new[] { 292, 346, 399 })
                        Fill(canvas, 150, x - 5, 220, x + 5, 260);
                }
                using (var file = File.Create(path))
                    bitmap.Encode(file, SKEncodedImageFormat.Png, 100);
            }
            return path;
        }

        private static void Fill(SKCanvas canvas, byte grey, float left, float top, float right, float bottom)
        {
            using (var paint = new SKPaint { Color = new SKColor(grey, grey, grey), IsAntialias = false })
                canvas.DrawRect(SKRect.Create(left, top, right - left, bottom - top), paint);
        }
    }
}
