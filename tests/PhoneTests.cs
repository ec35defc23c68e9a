/*
 * Drives the app end to end through the static Phone helper: starting it, sending commands,
 * waiting for screen text, running code on its thread and reading alerts. A single Katalog server
 * is shared by every test in the class through IClassFixture. Each test instance sets KATALOG_URL
 * and a new temporary PHONE_DATA directory before its test starts the app, and Dispose quits the
 * app afterwards. Parallel runs are turned off because environment variables and Phone's members
 * are shared by the whole process.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android;
using Xamarin.Forms;
using Xunit;
using ZendaRia.data;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZendaRia.Tests
{
    /// <summary>
    /// The app started from MainActivity on the phone stand-in, against the catalogue replacement.
    /// </summary>
    public class PhoneTests : IClassFixture<Katalog>, IDisposable
    {
        readonly Katalog katalog;

        public PhoneTests(Katalog katalog)
        {
            this.katalog = katalog;
            // Set before any Phone.Start, so the app started in the test reads this address; some
            // tests overwrite it before starting.
            Environment.SetEnvironmentVariable("KATALOG_URL", katalog.Url);
            // xUnit builds a new class instance per test, so each test gets its own empty
            // directory.
            Environment.SetEnvironmentVariable("PHONE_DATA", Directory.CreateTempSubdirectory().FullName);
        }

        /// <summary>
        /// Runs after every test, including failed ones, so the next test can call Phone.Start
        /// again.
        /// </summary>
        public void Dispose() => Phone.Quit();

        /// <summary>
        /// Each page becomes "Type:Title"; a page with an empty title gives "Startseite:", as in
        /// "Startseite:,Webpage:Suche".
        /// </summary>
        static string Stack() => Phone.Run(() => string.Join(",", Phone.Application.MainPage.Navigation.NavigationStack
            .Select(p => p.GetType().Name + ":" + p.Title)));

        /// <summary>
        /// Polls every 20 ms; if the condition is still false when i reaches 500 (about 10
        /// seconds), the assertion fails and reports the current screen.
        /// </summary>
        static void Until(Func<bool> condition)
        {
            for (int i = 0; !condition(); i++)
            {
                Assert.True(i < 500, "timed out; the screen is:\n" + Phone.Screen);
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Shared opening: on a first start the state list offers entry 2, choosing it opens the
        /// search, and the wait ends once a course from the server shows.
        /// </summary>
        static void ChooseThueringen()
        {
            Phone.Start();
            Phone.WaitFor("[2] Thüringen");
            Phone.Command("link 2");
            Phone.WaitFor("Erste Hilfe in der Schule (Erfurt)");
        }

        [Fact]
        public void FirstStartShowsTheStates()
        {
            Phone.Start();
            string screen = Phone.WaitFor("== Konfiguration [Konfiguration]");
            Assert.Contains("[1] Brandenburg", screen);
            Assert.Contains("[3] Hamburg", screen);
            // Once shown, the list is not loaded again and again.
            int loads = 0;
            // The casts require the top page to be a ContentPage holding a ScrollView that wraps a
            // WebView; the handler counts every later navigation.
            Phone.Run(() => ((WebView)((ScrollView)((ContentPage)Phone.Application.MainPage.Navigation.NavigationStack.Last()).Content).Content)
                .Navigated += (sender, e) => loads++);
            Thread.Sleep(500);
            // Read through Run so the counter is read on the same thread as the handler that
            // changes it.
            Assert.Equal(0, Phone.Run(() => loads));
        }

        [Fact]
        public void ChoosingAStateStoresItAndOpensTheSearch()
        {
            ChooseThueringen();
            // Single also asserts that exactly one alert was raised.
            Assert.Equal("url", Phone.Alerts.Single());
            Assert.Equal("Thüringen", Phone.Run(() => Xamarin.Forms.Application.Current.Properties["bundesland"]));
            Assert.Contains("== Suche [Webpage]\n\nweb view: " + katalog.Url
                + "/katalog/pages/app/veranstaltungsuche/detail.jsp?init=true&appp=phone,android,", Phone.Screen);
            // The states page is gone: the stack holds only the start page and the search.
            Assert.Equal("Startseite:,Webpage:Suche", Stack());
        }

        [Fact]
        public void AStoredStateGoesStraightToTheSearch()
        {
            ChooseThueringen();
            // PHONE_DATA is unchanged within a test, so the chosen state survives the restart.
            Phone.Command("quit");
            Phone.Start();
            Assert.Contains("== BRARERIX Mobil [Webpage]", Phone.WaitFor("Englisch in der Grundschule"));
        }

        [Fact]
        public void WithoutTheServerThreeAlertsMakeTheStatesTheRoot()
        {
            // A freshly released port has no listener, so every request to the server fails.
            Environment.SetEnvironmentVariable("KATALOG_URL", "http://127.0.0.1:" + Katalog.FreePort());
            Phone.Start();
            Phone.WaitFor("[2] Thüringen");
            Phone.Command("link 2");
            // Waiting for the count first keeps the exact comparison from running while alerts are
            // still arriving.
            Until(() => Phone.Alerts.Count == 4);
            Assert.Equal(new[] { "url", "Verbindungsfehler", "Verbindungsfehler", "Verbindungsfehler" }, Phone.Alerts);
            // After the failures the states page is left as the only page on the stack.
            Until(() => Stack() == "Konfiguration:Konfiguration");
            Phone.WaitFor("== Konfiguration [Konfiguration]");
        }

        [Fact]
        public void InAppLinksOpenTheirTargets()
        {
            ChooseThueringen();
            Phone.Command("link 2");
            Phone.WaitFor("== Veranstaltung [Webpage]\n\nweb view: " + katalog.Url + "/katalog/pages/app/veranstaltung/detail.jsp?tspi=102&appp=phone,android,");
            Phone.WaitFor("[3] Zum Anbieter");
            Phone.Command("link 3");
            // The provider link leaves the app, so it shows up in OpenedOutside rather than in the
            // web view.
            Until(() => Phone.OpenedOutside.Contains("https://anbieter-two.example/kurse/102"));
            Phone.Command("link 1");
            Phone.WaitFor("Anmeldung zu Erste Hilfe in der Schule am 20.04.2027");
            Assert.Equal("Startseite:,Webpage:Suche,Webpage:Veranstaltung,Webpage:Anmeldung", Stack());
            // A link with appTarget=veranstaltungsuche resets the stack to the start page plus one
            // web page.
            Phone.Command("link " + katalog.Url + "/katalog/pages/app/veranstaltungsuche/detail.jsp?appTarget=veranstaltungsuche");
            Until(() => Stack() == "Startseite:,Webpage:BRARERIX Mobil");
            Phone.WaitFor("[4] Bundesland wechseln");
            Phone.Command("link 4");
            Phone.WaitFor("== Konfiguration [Konfiguration]");
        }

        [Fact]
        public void BackGoesThroughTheWebHistoryThenLeavesThePage()
        {
            ChooseThueringen();
            // The trailing newline makes WaitFor require the address to end there, with no app
            // parameter appended.
            string course = "web view: " + katalog.Url + "/katalog/pages/app/veranstaltung/detail.jsp?tspi=101\n";
            Phone.Command("link " + katalog.Url + "/katalog/pages/app/veranstaltung/detail.jsp?tspi=101");
            Phone.WaitFor("== Suche [Webpage]\n\n" + course);
            Phone.Command("link 1");
            Phone.WaitFor("== Anmeldung [Webpage]");
            // The first two backs step through the web view's own history; only the third leaves
            // the page.
            Phone.Command("back");
            Phone.WaitFor("== Suche [Webpage]\n\n" + course);
            Phone.Command("back");
            Phone.WaitFor("detail.jsp?init=true&appp=phone,android,");
            Phone.Command("back");
            Phone.WaitFor("[Startseite]");
        }

        [Fact]
        public void PingGivesTheServersPingPage()
        {
            ChooseThueringen();
            // The task is created on the app's thread, while the wait of up to 10 seconds happens
            // here.
            var ping = Phone.Run(() => new ZendaRia.data.AppContext().ping());
            Assert.True(ping.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal("OK", ping.Result);
        }

        [Fact]
        public void MenuItemsLeadWhereTheirBranchesSay()
        {
            ChooseThueringen();
            Phone.Command("press Veranstaltungen");
            // This menu item replaces the whole stack instead of pushing onto it.
            Until(() => Stack() == "Webpage:BRARERIX Mobil");
            Phone.Command("press Erweiterte Suche");
            Until(() => Stack() == "Webpage:BRARERIX Mobil,Webpage:Erweiterte Suche");
            Phone.Command("press Veranstaltungskatalog");
            // The third page is of type Suche, not Webpage, unlike the two before it.
            Until(() => Stack() == "Webpage:BRARERIX Mobil,Webpage:Erweiterte Suche,Suche:Veranstaltungskatalog");
            Phone.Command("back");
            Phone.WaitFor("== Erweiterte Suche [Webpage]");
            Phone.Command("press Einstellungen");
            // Settings also replaces the stack, leaving the states page alone.
            Until(() => Stack() == "Konfiguration:Konfiguration");
        }

        [Fact]
        public void TheCatalogueListsTheServersCoursesAndATermNarrowsThem()
        {
            ChooseThueringen();
            Phone.Command("press Veranstaltungskatalog");
            Phone.WaitFor("(3) Englisch in der Grundschule Ort: Hamburg Termin: 08.05.2027 Ausgebucht");
            Phone.Command("search erfurt");
            string screen = Phone.WaitFor("[search bar] erfurt\n[button] Erweiterte Suche\n(1) Erste Hilfe in der Schule Ort: Erfurt");
            // The search term leaves exactly one numbered row.
            Assert.DoesNotContain("(2)", screen);
            Phone.Command("press Erweiterte Suche");
            Until(() => Stack() == "Webpage:Erweiterte Suche");
        }

        [Fact]
        public void TheCatalogueShowsTheErrorWhenTheServerIsStopped()
        {
            // A second server just for this test; leaving the block kills it after the list has
            // loaded.
            using (var stopped = new Katalog())
            {
                Environment.SetEnvironmentVariable("KATALOG_URL", stopped.Url);
                ChooseThueringen();
                Phone.Command("press Veranstaltungskatalog");
                Phone.WaitFor("(3) Englisch");
            }
            Phone.Command("row 1");
            // Opening a row with the server gone raises an alert and leaves the catalogue page on
            // top.
            Until(() => Phone.Alerts.Contains("Fehler"));
            Assert.EndsWith("Suche:Veranstaltungskatalog", Stack());
            Phone.Command("search erfurt");
            Phone.WaitFor("Fehler:");
            // The failed search adds a second "Fehler" alert as well as showing the error on
            // screen.
            Until(() => Phone.Alerts.Count(alert => alert == "Fehler") == 2);
        }

        [Fact]
        public void TappingARowOpensTheCourseAndAnmeldenItsRegistration()
        {
            ChooseThueringen();
            Phone.Command("press Veranstaltungskatalog");
            Phone.WaitFor("(3) Englisch");
            Phone.Command("row 3");
            Phone.WaitFor("web view: " + katalog.Url + "/katalog/pages/app/veranstaltung/detail.jsp?tspi=103&appp=phone,android,");
            // The detail page's AppContext holds the tapped row's data, checked here through its
            // Dozenten value.
            Assert.Equal("Tom Fischer", Phone.Run(() => ((pages.veranstaltung.Detail)Phone.Application.MainPage.Navigation.NavigationStack.Last())
                .AppContext.CurrentVeranstaltung.Dozenten));
            Phone.Command("press Anmelden");
            Phone.WaitFor("web view: " + katalog.Url + "/katalog/pages/app/anmeldung/detail.jsp?tspi=103&appp=phone,android,");
        }

        [Fact]
        public void GetUrlAddsTheAppParameterToTheStatesAddress()
        {
            Phone.Start();
            Phone.WaitFor("[Konfiguration]");
            Phone.Run(() =>
            {
                var ac = new ZendaRia.data.AppContext();
                // Before a state is set there is no service address, and the value is "none".
                Assert.Equal("none", ac.ServiceUrl);
                ac.Bundesland = BobjBundesland.getBundesland("Hamburg");
                Assert.Equal(katalog.Url + "/katalog/services", ac.ServiceUrl);
                // With null the query holds only the app parameter; with "tspi=7" that comes
                // first, joined by '&'.
                Assert.Equal(katalog.Url + "/p.jsp?appp=phone,android,", ac.getUrl("/p.jsp", null));
                Assert.Equal(katalog.Url + "/p.jsp?tspi=7&appp=phone,android,", ac.getUrl("/p.jsp", "tspi=7"));
            });
        }
    }
}
