/*
 * Holds app-wide state: the chosen Bundesland, kept under the "bundesland" key of
 * Application.Current.Properties, plus the current event search and the loaded event. Every page
 * URL is built by getUrl, which puts the Bundesland's Url in front of a path and appends an appp
 * query parameter describing device idiom, platform and title-style behaviors. The navigation
 * helpers open a Webpage on the search URL, while search and loadVeranstaltung call
 * VeranstaltungProxy and store the results back on this object. A Bundesland must be set, or be
 * restorable from Properties, before any URL is built.
 */
using System;
using System.Threading.Tasks;
using ZendaRia.data.veranstaltung;
using ZendaRia.pages;
using ZendaRia.proxy;
using Xamarin.Forms;

namespace ZendaRia.data
{
    public class AppContext : ZendaRia.aa.data.BaseAppContext
    {
        /// <summary>
        /// Cached entry, filled lazily by the getter from the stored name.
        /// </summary>
        private BobjBundesland bundesland;
        public BobjBundesland Bundesland
        {
            get
            {
                // Properties is read only while the cache is empty; if the stored name matches no
                // entry, getBundesland returns null and the lookup repeats on every read.
                if (bundesland == null) { 
                    if(!Application.Current.Properties.ContainsKey("bundesland"))
                    {
                            return null;
                    }
                    // The cast relies on the stored value being a string, which the setter ensures
                    // by writing value.Name.
                    string v = (string) Application.Current.Properties["bundesland"];
                    if (v != null && v.Length > 0)
                    {
                        bundesland = BobjBundesland.getBundesland(v);
                    }
                }
                return bundesland;
            }
            set
            {
                // Null is ignored, so once a Bundesland is chosen this property cannot clear it.
                if (value != null)
                {
                    this.bundesland = value;
                    Application.Current.Properties["bundesland"] = value.Name;
                }
            }
        }

        public string getUrl(string urlPart, string urlParameter)
        {
            string appp = "";
            if (Device.Idiom == TargetIdiom.Phone) { appp += "phone"; }
            else if (Device.Idiom == TargetIdiom.Tablet) { appp += "tablet"; }
            else if (Device.Idiom == TargetIdiom.Desktop) { appp += "desktop"; }
            else { appp += "Other"; }
            appp += ",";
            if (Device.OS == TargetPlatform.Android) { appp += "android"; }
            else if (Device.OS == TargetPlatform.iOS) { appp += "ios"; }
            else if (Device.OS == TargetPlatform.Windows) { appp += "windows"; }
            else if (Device.OS == TargetPlatform.WinPhone) { appp += "winphone"; }
            else { appp += "other"; }
            appp += ",";
            // Each behavior adds its type name, "-" and its ToString text, with no separator
            // between behaviors; with no behaviors appp ends in ",".
            foreach(var v in Device.Styles.TitleStyle.Behaviors)
            {
                appp += v.GetType();
                appp += "-";
                appp +=v.ToString();
            }



            // Requires a Bundesland; with none set, this dereference throws.
            string result = this.Bundesland.Url + urlPart;
            if (urlParameter == null)
            {
                return result + "?appp=" + appp;
            }
            else
            {
                return result + "?" + urlParameter + "&appp=" + appp; //zusatzparameter der Ios-App, damit die Web-App erkennen kann, dass Sie von einer iOS-App aufgerufen wird
            }
        }

        /// <summary>
        /// Returns "none" when no Bundesland is set; the setter discards any value.
        /// </summary>
        public string ServiceUrl { get { if (this.Bundesland != null) { return this.Bundesland.ServiceUrl; } else { return "none"; } } set { } }

        public string getVesgSearchUrl()
        {
            return getUrl("/katalog/pages/app/veranstaltungsuche/detail.jsp", "init=true");
        }

        public string getVesgDetailUrl(string vesgId)
        {
            return getUrl("/katalog/pages/app/veranstaltung/detail.jsp", "tspi=" + vesgId);
        }

        public string getAnmeldungDetailUrl(string vesgId)
        {
            return getUrl("/katalog/pages/app/anmeldung/detail.jsp", "tspi=" + vesgId);
        }

        public string getPingUrl()
        {
            return getUrl("/katalog/pages/app/ping.jsp", null);
        }

        /// <summary>
        /// On Android with pages above the root, the search page is inserted below the root and
        /// PopToRootAsync leaves it as the only page; elsewhere it is simply pushed.
        /// </summary>
        public async void startVesgSuche(Xamarin.Forms.Page page)
        {
            if (Device.OS == TargetPlatform.Android && page.Navigation.NavigationStack.Count > 1)
            { 
                page.Navigation.InsertPageBefore(new Webpage(this, "BRARERIX Mobil", getVesgSearchUrl(), "veranstaltungsuche"), page.Navigation.NavigationStack[0]);
                await page.Navigation.PopToRootAsync();
            }
            else
            {
                await page.Navigation.PushAsync(new Webpage(this, "BRARERIX Mobil", getVesgSearchUrl(), "veranstaltungsuche"));
            }

        }

        /// <summary>
        /// Same as startVesgSuche but on every platform, and with its own title and page key while
        /// using the same search URL.
        /// </summary>
        public async void startVesgErwSuche(Xamarin.Forms.Page page)
        {
            if (page.Navigation.NavigationStack.Count > 1)
            { 

                page.Navigation.InsertPageBefore(new Webpage(this, "Erweiterte Suche", getVesgSearchUrl(), "veranstaltungsuche_erweitert"), page.Navigation.NavigationStack[0]);
                await page.Navigation.PopToRootAsync();
            }
            else
            {
                await page.Navigation.PushAsync(new Webpage(this, "Erweiterte Suche", getVesgSearchUrl(), "veranstaltungsuche_erweitert"));
            }

        }

        public async Task<string> ping()
        {
            return await ZendaRia.aa.proxy.BaseProxy.callUrl(getPingUrl());
        }

        public SobjVeranstaltung CurrentVeranstaltungSearchObj { get; set; }

        public BobjVeranstaltung CurrentVeranstaltung { get; set; }

        /// <summary>
        /// Requires CurrentVeranstaltungSearchObj to be set; results are written back onto it.
        /// </summary>
        public async Task search()
        {
            CurrentVeranstaltungSearchObj.Results = await VeranstaltungProxy.search(this, CurrentVeranstaltungSearchObj);
        }

        public async Task loadVeranstaltung()
        {
            // Loads the full event for the Id of the selected search result, replacing
            // CurrentVeranstaltung.
            CurrentVeranstaltung = await VeranstaltungProxy.getById(this, CurrentVeranstaltungSearchObj.getSelectedResult().Id);
        }

    }
}
