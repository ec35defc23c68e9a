/*
 * Launches the app: sets the status bar colour, adds a server-certificate check to
 * ServicePointManager, initializes Xamarin.Forms and loads the shared App.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.OS;
using System.Security.Cryptography;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Android.Graphics;

namespace ZendaRia.Droid
{
    /// <summary>
    /// Handling rotation and screen-size changes here keeps Android from recreating the activity
    /// when they occur.
    /// </summary>
    [Activity(Label = "BRARERIX Mobil", Icon = "@drawable/icon", MainLauncher = true,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation
        )]
    public class MainActivity :
        global::Xamarin.Forms.Platform.Android.FormsApplicationActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            var tmp = new AesCryptoServiceProvider();

            // The check accepts a server certificate only when the TLS handshake reported no
            // policy errors.
            ServicePointManager.ServerCertificateValidationCallback += (o, certificate, chain, errors) =>
            {
                return errors == SslPolicyErrors.None;
            };
            
            base.OnCreate(bundle);
            // Translucency must be cleared and system-bar drawing enabled for the colour set below
            // to show.
            this.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
            this.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            this.Window.SetStatusBarColor(new Color(200, 200, 200));
            ServicePointManager.ServerCertificateValidationCallback += (o, certificate, chain, errors) =>
            {
                return errors == SslPolicyErrors.None;
            };
            // Forms must be initialized before LoadApplication builds App's pages.
            Xamarin.Forms.Forms.Init(this, bundle);
            LoadApplication(new App());
            ServicePointManager.ServerCertificateValidationCallback += (o, certificate, chain, errors) =>
            {
                return errors == SslPolicyErrors.None;
            };
        }

    }
}
