// The program's start, in the Android host's place: it launches the app's MainLauncher activity as the
// launcher would (with the extras given as --extra KEY=VALUE) and hands standard input to the text screen.
using System;
using System.Collections.Generic;
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace NorroLix.AndroidHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var extras = new Dictionary<string, string>();
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] != "--extra" || !args[i + 1].Contains("="))
                {
                    Console.Error.WriteLine("usage: NorroLix.AndroidHost [--extra KEY=VALUE]...");
                    return 2;
                }
                var split = args[i + 1].IndexOf('=');
                extras[args[i + 1].Substring(0, split)] = args[i + 1].Substring(split + 1);
            }

            HeadlessPlatform.Install();
            ActivityHost.MainThread = Device.BeginInvokeOnMainThread;
            TextScreen.BackPressed = () => ActivityHost.Current?.OnBackPressed();
            Device.BeginInvokeOnMainThread(() => ActivityHost.Launch(typeof(NorroLix.Droid.Setup).Assembly, extras));
            TextScreen.Run(Console.In, Console.Out);
            return 0;
        }
    }
}
