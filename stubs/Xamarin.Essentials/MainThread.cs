// Stand-in for Xamarin.Essentials.MainThread: the app's main thread is the one the Xamarin.Forms
// platform runs its pages on, so this hands on to Device.
using System;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static bool IsMainThread => !Xamarin.Forms.Device.IsInvokeRequired;

        public static void BeginInvokeOnMainThread(Action action)
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
        }
    }
}
