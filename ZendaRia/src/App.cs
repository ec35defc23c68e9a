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
                for (int i = 0; i < BobjBundesland.bundeslaender.Length; i++)
                {
                    BobjBundesland.bundeslaender[i] = new BobjBundesland(BobjBundesland.bundeslaender[i].Name, katalogUrl);
                }
            }
            MainPage = new NavigationPage(new Startseite(new AppContext()));
        }
    }
}
