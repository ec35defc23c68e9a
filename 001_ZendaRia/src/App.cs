using System;
using Xamarin.Forms;
using ZendaRia.data;
using ZendaRia.pages;

namespace ZendaRia
{
    /// <summary>
    /// The shared application: a NavigationPage on Startseite. KATALOG_URL, when set, points every
    /// state at that catalogue server.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            string katalogUrl = Environment.GetEnvironmentVariable("KATALOG_URL");
            if (!String.IsNullOrEmpty(katalogUrl))
            {
                foreach (BobjBundesland bl in BobjBundesland.bundeslaender)
                {
                    bl.Url = katalogUrl;
                    bl.ServiceUrl = katalogUrl + "/katalog/services";
                }
            }
            MainPage = new NavigationPage(new Startseite(new AppContext()));
        }
    }
}
