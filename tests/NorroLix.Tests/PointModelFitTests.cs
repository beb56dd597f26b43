using System;
using System.IO;
using JalmeTix.Imaging.Android;
using JalmeTix.Imaging.ImageBasics;
using JalmeTix.Imaging.PointModel;
using Newtonsoft.Json;
using SkiaSharp;
using SOLTENOR.PluginFramework.BaseContracts;
using Xunit;
using Matrix = JalmeTix.Imaging.Algebra.Matrix;

namespace NorroLix.Tests
{
    /// <summary>
    /// The point-model fit as SOLTENOR.Plugin.DALREBEXDetector.Droid's detector runs it: JalmeTix.Imaging.Android's PointModelFitter (JalmeTix.Imaging's base, the LM and distance map
    /// reached through JNI) over the test's shipped model and classifier, from the initial transform, on a frame.
    /// </summary>
    public class PointModelFitTests
    {
        [Fact]
        public void TheFitRecoversTheHomographyTheCassetteWasPhotographedUnder()
        {
            // The test, its model and its classifier as the app ships them (the loader ends in DALREBEXLoader).
            var testType = JsonConvert.DeserializeObject<MultiTestJsonDataModel>(Shipped("multitest_info.json")).Tests[0];
            var model = DALREBEXLoader.LoadPointModelFile(Shipped(testType.TestDALREBEXModelFile));
            var size = new Size((int)testType.ReaderResolution[0], (int)testType.ReaderResolution[1]);
            var fitter = new PointModelFitter(global::Android.App.Application.Context, size, 20f, 200, Math.PI / 8.0,
                new[] { testType.TestDALREBEXMinConformanceProbability, testType.TestDALREBEXMaxConformanceProbability },
                model, DALREBEXLoader.LoadClassifierFile(Shipped(testType.TestDALREBEXClassifierFile)), EModeDALREBEX.ANALYSIS);

            // The cassette turned 3 degrees about the frame's centre, 5 % nearer and moved by (10, -6) pixels
            // (Matrix takes its values column by column).
            double c = 1.05 * Math.Cos(3 * Math.PI / 180), s = 1.05 * Math.Sin(3 * Math.PI / 180);
            var known = new Matrix(new[] { c, s, 0, -s, c, 0, 330 - c * 320 + s * 240, 234 - s * 320 - c * 240, 1 }, 3);
            var homography = fitter.GetInitialTransform(size, model).Copy();

            var result = fitter.Run(Frame(size, known), ref homography);

            Assert.Equal(EResultDALREBEX.Success, result);
            foreach (var point in model.PointCollection)
            {
                double[] fitted = Project(homography, point.Point), expected = Project(known, point.Point);
                Assert.True(Math.Abs(fitted[0] - expected[0]) < 2 && Math.Abs(fitted[1] - expected[1]) < 2,
                    $"({point.Point[0]}, {point.Point[1]}) fitted to ({fitted[0]:F1}, {fitted[1]:F1}), not ({expected[0]:F1}, {expected[1]:F1})");
            }
        }

        private static string Shipped(string name)
        {
            using (var reader = new StreamReader(typeof(NorroLix.Core.FormsApp).Assembly.GetManifestResourceStream("NorroLix.Core.Resources." + name)))
                return reader.ReadToEnd();
        }

        private static double[] Project(Matrix h, float[] p)
        {
            double w = h[2, 0] * p[0] + h[2, 1] * p[1] + h[2, 2];
            return new[] { (h[0, 0] * p[0] + h[0, 1] * p[1] + h[0, 2]) / w, (h[1, 0] * p[0] + h[1, 1] * p[1] + h[1, 2]) / w };
        }

        /// <summary>
        /// A camera frame (NV21, as SOLTENOR.Plugin.GartaRen.Droid's preview hands it over) of the cassette ScanTests draws (body 80..560 x
        /// 160..320, strip window 200..440 x 220..260), drawn under the homography h.
        /// </summary>
        private static EvrimexImage Frame(Size size, Matrix h)
        {
            var nv21 = new byte[size.Width * size.Height * 3 / 2];
            using (var bitmap = new SKBitmap(size.Width, size.Height))
            using (var canvas = new SKCanvas(bitmap))
            using (var paint = new SKPaint { IsAntialias = true })
            {
                canvas.Clear(new SKColor(40, 40, 40));
                canvas.SetMatrix(new SKMatrix((float)h[0, 0], (float)h[0, 1], (float)h[0, 2], (float)h[1, 0], (float)h[1, 1],
                    (float)h[1, 2], (float)h[2, 0], (float)h[2, 1], (float)h[2, 2]));
                paint.Color = new SKColor(200, 200, 200);
                canvas.DrawRect(SKRect.Create(80, 160, 480, 160), paint);
                paint.Color = new SKColor(235, 235, 235);
                canvas.DrawRect(SKRect.Create(200, 220, 240, 40), paint);
                for (int i = 0; i < size.Width * size.Height; i++)
                    nv21[i] = bitmap.GetPixel(i % size.Width, i / size.Width).Red;
            }
            Array.Fill(nv21, (byte)128, size.Width * size.Height, size.Width * size.Height / 2);
            return new EvrimexImage(nv21, new ROI(0, 0, size.Width, size.Height), size.Width, size.Height);
        }
    }
}
