using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using Xunit;

namespace NorroLix.Tests
{
    /// <summary>
    /// The scan as the test flow ends it (018 RalvaRixController): the result handler by name, the test's
    /// configuration loaded into it, then GetNewResult, with the camera pointed at a made image.
    /// </summary>
    public class ScanTests
    {
        private const string HandlerName = "SOLTENOR.Plugin.LateralFlowResultHandler.LateralFlowResultHandler";

        public ScanTests() => RunningApp.Ensure();

        [Fact]
        public void ACassetteWithBothLinesGivesAValidReadingWithItsLineScores()
        {
            var result = Scan(MakeImage("both", cassette: true, cLine: true, tLines: true));

            Assert.Equal("Negative", result.Interpretations[0].Classification);
            var strip = result.TestStrips[0];
            Assert.True(strip.CLine.CScore > 50, "C score " + strip.CLine.CScore);
            Assert.All(strip.TLines, t => Assert.True(t.TScore > 30, "T score " + t.TScore));
        }

        private static ApplicationResultModel Scan(string image)
        {
            RunningApp.Do("camera " + image);
            IResultHandler handler = null;
            var scan = RunningApp.OnMainThread(() =>
            {
                handler = Soltenor.Resolve<IPluginFactoryGeneric>().Create<IResultHandler>(HandlerName);
                var loader = Soltenor.Resolve<IPMFInfoLoaderService>();
                loader.LoadTestConfiguration(loader.LoadMultiTestFile().First(t => t.TestName == "NorroLix"), handler);
                return handler.GetNewResult(new ApplicationResultModel());
            });
            for (var i = 0; i < 60 && !scan.IsCompleted; i++)
                Console.WriteLine(RunningApp.Do("wait 1"));
            Assert.True(scan.Result);
            return handler.Result;
        }

        /// <summary>
        /// A 640 x 480 picture of the cassette the point model describes (outline 80..560 x 160..320, strip window
        /// 200..440 x 220..260, C line at x 234, T lines at 292, 346 and 399), drawn through the homography h.
        /// </summary>
        private static string MakeImage(string name, bool cassette, bool cLine, bool tLines, SKMatrix? h = null)
        {
            var path = Path.Combine(Path.GetTempPath(), "norrolix-scan-" + name + ".png");
            using (var bitmap = new SKBitmap(640, 480))
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(new SKColor(40, 40, 40));
                canvas.SetMatrix(h ?? SKMatrix.Identity);
                if (cassette)
                {
                    Fill(canvas, 200, 80, 160, 560, 320);
                    Fill(canvas, 235, 200, 220, 440, 260);
                    if (cLine)
                        Fill(canvas, 110, 229, 220, 239, 260);
                    if (tLines)
                    {
                        foreach (var x in new[] { 292, 346, 399 })
                            Fill(canvas, 150, x - 5, 220, x + 5, 260);
                    }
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
