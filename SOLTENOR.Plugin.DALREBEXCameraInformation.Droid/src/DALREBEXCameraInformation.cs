/*
 * Copies the default camera's supported preview sizes once at construction. On every read of
 * OptimalResolution or AspectRatio it resolves the detector from the plugin container and picks
 * the preview size whose pixel count is nearest the detector's desired input size. AspectRatio is
 * that size's height divided by its width.
 */
using System;
using System.Collections.Generic;
using Android.Hardware;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using JalmeTix.Imaging.Android;

namespace SOLTENOR.Plugin.DALREBEXCameraInformation.Droid
{
    public class DALREBEXCameraInformation :SOLTENORPluginClass, ICameraInformation
    {
        private List<Camera.Size> _previewSizes;
        private Camera.Size _optimalResolution;
        private double _aspectRatio;

        public DALREBEXCameraInformation()
        {
            // The camera is held only long enough to copy its preview sizes, then released.
            var camera = Camera.Open();
            var parameters = camera.GetParameters();
            _previewSizes = new List<Camera.Size>(parameters.SupportedPreviewSizes);
            camera.Release();
        }

        public object OptimalResolution
        {
            get
            {
                GetOptimalResolution();
                return _optimalResolution;
            }
        }

        public double AspectRatio
        {
            get
            {
                GetOptimalResolution();
                return _aspectRatio;
            }
            private set
            {
                _aspectRatio = value;
            }
        }

        private void GetOptimalResolution()
        {
            int desiredSize = Soltenor.ResolveFirst<IDetector<EvrimexImage>>().DesiredInputSize;
            int bestIndex = 0;
            // A negative value marks that no candidate is chosen yet, so the first size is always
            // taken; the strict less-than keeps the earlier size on ties. For example, with a
            // desired 300000, 640x480 differs by 7200 and 320x240 by 223200, so 640x480 is chosen.
            double bestDifference = -1d;
            for (int i = 0; i < _previewSizes.Count; i++)
            {
                var size = _previewSizes[i];
                double pixels = size.Width * size.Height;
                double difference = Math.Abs(desiredSize - pixels);
                if (difference < bestDifference || bestDifference < 0d)
                {
                    bestIndex = i;
                    bestDifference = difference;
                }
            }

            _optimalResolution = _previewSizes[bestIndex];
            _aspectRatio = (double)_optimalResolution.Height / (double)_optimalResolution.Width;
        }
    }
}
