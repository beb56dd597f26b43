// Stand-in for Xamarin.Essentials Browser, Email, Sms, PhoneDialer and Vibration: there is no other
// app to hand them to, so each records what it was asked in DeviceRequests (which the text screen
// and tests read) and writes it as a line on stderr.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>What the app asked the device's other apps to do, oldest first.</summary>
    public static class DeviceRequests
    {
        private static readonly List<string> _requests = new List<string>();

        public static IReadOnlyList<string> All
        {
            get
            {
                lock (_requests)
                {
                    return _requests.ToList();
                }
            }
        }

        internal static void Add(string request)
        {
            lock (_requests)
            {
                _requests.Add(request);
            }
            Console.Error.WriteLine("[device] " + request);
        }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred = 0,
        External = 1
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri)
        {
            return OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        }

        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }
            DeviceRequests.Add("browser " + new Uri(uri).AbsoluteUri);
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            DeviceRequests.Add("email to=" + string.Join(",", message?.To ?? new List<string>())
                + " subject=" + message?.Subject + " body=" + message?.Body);
            return Task.CompletedTask;
        }
    }

    public class SmsMessage
    {
        public SmsMessage(string body, IEnumerable<string> recipients)
        {
            Body = body;
            Recipients = recipients?.Where(r => !string.IsNullOrWhiteSpace(r)).ToList() ?? new List<string>();
        }

        public string Body { get; set; }

        public List<string> Recipients { get; set; }
    }

    public static class Sms
    {
        public static Task ComposeAsync(SmsMessage message)
        {
            DeviceRequests.Add("sms to=" + string.Join(",", message?.Recipients ?? new List<string>()) + " body=" + message?.Body);
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            if (string.IsNullOrWhiteSpace(number))
            {
                throw new ArgumentNullException(nameof(number));
            }
            DeviceRequests.Add("dial " + number);
        }
    }

    public static class Vibration
    {
        public static void Vibrate(TimeSpan duration)
        {
            // The duration is recorded as given, with no clamping, unlike Xamarin.Essentials,
            // which limits a vibration to between zero and five seconds.
            DeviceRequests.Add("vibrate " + duration.TotalMilliseconds + "ms");
        }
    }
}
