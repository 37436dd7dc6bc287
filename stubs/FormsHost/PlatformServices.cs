// Stand-in for what Xamarin.Forms' Android platform sets in Forms.Init: the platform services
// (main thread, timers, named sizes, the browser), the screen, and the system resources.
using System;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace WelneVik.FormsHost
{
    class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !Host.IsMainThread;

        /// <summary>
        /// Always Light here, while the Android platform reports the device's current light or dark
        /// theme.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Host.Post(action);

        public Ticker CreateTicker() => new HostTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "");
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
                return new MemoryStream(await client.GetByteArrayAsync(uri));
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage in the host stand-in");

        /// <summary>Device.OpenUri: the device's browser; the stand-in prints the address.</summary>
        public void OpenUriAction(Uri uri)
        {
            lock (Host.OpenedUris)
                Host.OpenedUris.Add(uri);
            Host.Log("[browser] " + uri);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Host.Post(() =>
            {
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                    timer.Dispose();
            }), null, interval, Timeout.InfiniteTimeSpan);
        }

        public void QuitApplication() => Host.Log("[quit]");

        /// <summary>No renderer measures views: each leaf view asks for its requested size, or a plain default.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // On Android the renderer measures the native view, but here the width falls back to
            // the smaller of 100 and the constraint, and the height falls back to 40.
            var width = view.WidthRequest >= 0 ? view.WidthRequest : Math.Min(100, widthConstraint);
            var height = view.HeightRequest >= 0 ? view.HeightRequest : 40;
            return new SizeRequest(new Size(width, height));
        }

        class HostTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer() => timer = new Timer(_ => Host.Post(() => SendSignals()), null, 0, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }
    }

    /// <summary>A landscape tablet screen.</summary>
    class ScreenInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1280, 800);

        public override Size ScaledScreenSize => new Size(1280, 800);

        public override double ScalingFactor => 1;
    }

    class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// Returns an empty dictionary, while the Android platform fills in the system styles such
        /// as the list item text styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
