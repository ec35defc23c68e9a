// Stand-in for Xamarin.Forms' Android platform: Forms.Init and FormsApplicationActivity, with the
// platform services that Xamarin.Forms needs to run on the phone of Phone.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init(Platform.Android.FormsApplicationActivity activity, Bundle bundle)
        {
            Device.PlatformServices = new Platform.Android.AndroidPlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, Platform.Android.SystemResourcesProvider>();
            DependencyService.Register<IDeserializer, Platform.Android.Deserializer>();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity
    {
        public global::Android.Views.Window Window { get; } = new global::Android.Views.Window();

        protected virtual void OnCreate(Bundle bundle)
        {
        }

        internal void Create(Bundle bundle) => OnCreate(bundle);

        protected void LoadApplication(Application application) => global::Android.Phone.Application = application;
    }

    class AndroidPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !global::Android.Phone.OnMainThread;
        public string RuntimePlatform => Device.Android;
        /// <summary>
        /// The theme is fixed at Light here, whereas Xamarin.Forms on Android follows the system's
        /// dark-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => global::Android.Phone.Post(action);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public Color GetNamedColor(string name) => Color.Default;
        /// <summary>
        /// Native sizes are always empty here; on Android the renderer measures the native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
        /// <summary>
        /// Opening a URI only prints and records it here, instead of handing it to another Android
        /// app.
        /// </summary>
        public void OpenUriAction(Uri uri) => global::Android.Phone.OpenOutside(uri);

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }

        /// <summary>
        /// Tickers and timers throw here, so animations and Device.StartTimer fail in this stub,
        /// while Xamarin.Forms on Android runs them.
        /// </summary>
        public Ticker CreateTicker() => throw new NotSupportedException();
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void QuitApplication() => throw new NotSupportedException();
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// Keeps the application's properties in properties.xml in the phone's data folder.
    /// </summary>
    class Deserializer : IDeserializer
    {
        static string File => Path.Combine(global::Android.Phone.DataFolder, "properties.xml");
        static readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            if (!System.IO.File.Exists(File))
            {
                return Task.FromResult<IDictionary<string, object>>(null);
            }
            using (var stream = System.IO.File.OpenRead(File))
            {
                return Task.FromResult((IDictionary<string, object>)serializer.ReadObject(stream));
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(global::Android.Phone.DataFolder);
            using (var stream = System.IO.File.Create(File))
            {
                serializer.WriteObject(stream, new Dictionary<string, object>(properties));
            }
            return Task.CompletedTask;
        }
    }
}
