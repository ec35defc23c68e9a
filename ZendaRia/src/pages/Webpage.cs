/*
 * Shows one address in a full-page WebView and routes links whose query carries an appTarget back
 * into the app's own pages. The constructor stores its arguments, starts the session setup in
 * doInit without awaiting it, then builds the hidden WebView that doInit later makes visible.
 * Toolbar items and intercepted links move to configuration, the searches or fresh Webpage
 * instances, which are found in the stack by their name field.
 */
using System;
using System.Linq;
using System.Net.Http;
using ZendaRia.data;
using ZendaRia.proxy;
using Xamarin.Forms;

namespace ZendaRia.pages
{
    class Webpage : ContentPage
    {
        /// <summary>
        /// Key compared with appTarget values when webOnNavigating looks for an existing instance
        /// of this page in the navigation stack.
        /// </summary>
        public String name;

        private String titel;
        private String url;

        private WebView webview;


        /// <summary>
        /// Supplies the Bundesland, the session and the URLs of the pages this one opens.
        /// </summary>
        private AppContext ac;

        /// <summary>
        /// Back first steps through the WebView's own history; only when it has none does the page
        /// take the normal back action.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {

            if(webview.CanGoBack)
            {
                webview.GoBack();
            }
            else
            {
                base.OnBackButtonPressed();
                // False reports the press as not handled, so the default back navigation goes
                // ahead; the true below keeps the page open.
                return false;
            }

            return true;
        }



        /// <summary>
        /// Without a Bundesland the configuration page becomes root and nothing else is done.
        /// Otherwise the session is tried three times; only the third failure also goes back to
        /// configuration. The WebView stays hidden until all tries are done.
        /// </summary>
        async private void doInit()
        {


            if(ac.Bundesland == null)
            {
                // Putting Konfiguration below the current root and then popping to root leaves it
                // as the only page in the stack.
                Navigation.InsertPageBefore(new Konfiguration(ac), Navigation.NavigationStack[0]);
                await Navigation.PopToRootAsync();
                return;
            }


            try
            {      
                 await VeranstaltungProxy.getSession(ac);
            }
            catch(System.Exception e)
            {
                // Awaiting the alert holds off the next try until the user dismisses it.
                await DisplayAlert("Verbindungsfehler", "Bitte überprüfen Sie Ihre Internetverbindung.", "OK");
            }

            try
            {
                await VeranstaltungProxy.getSession(ac);
            }
            catch (System.Exception e)
            {
                await DisplayAlert("Verbindungsfehler", "Bitte überprüfen Sie Ihre Internetverbindung.", "OK");
            }

            try
            {
                await VeranstaltungProxy.getSession(ac);
            }
            catch (System.Exception e)
            {
                await DisplayAlert("Verbindungsfehler", "Bitte überprüfen Sie Ihre Internetverbindung.", "OK");

                Navigation.InsertPageBefore(new Konfiguration(ac), Navigation.NavigationStack[0]);
                await Navigation.PopToRootAsync();
            }

            // Also reached after the third failure, once the navigation back to configuration has
            // been awaited.
            webview.IsVisible = true;

        }



        public Webpage(AppContext p_ac, String p_titel, String p_url, String p_name)
        {

            name = p_name;
            titel = p_titel;
            url = p_url;
            ac = p_ac;

            Title = p_titel;


            NavigationPage.SetHasNavigationBar(this, false);
            // Not awaited: the async void method returns at its first await, so construction goes
            // on while the session is requested.
            doInit();

            webview = new WebView
            {
                VerticalOptions = LayoutOptions.Fill,
                IsVisible = false
            };

  
            Content = webview;

         
            webview.Source = url;
            webview.Navigating += webOnNavigating;
            webview.Navigated += webOnEndNavigating;

            // Each item's text is also its identity; ToolbarItemsOnClick compares against these
            // same strings.
            foreach (String text in new[] { "Einstellungen", "Veranstaltungen", "Erweiterte Suche", "Veranstaltungskatalog" })
            {
                var item = new ToolbarItem { Text = text };
                item.Clicked += ToolbarItemsOnClick;
                ToolbarItems.Add(item);
            }
        
        }


        async void ToolbarItemsOnClick(object sender, EventArgs e)
        {

             // The four text checks below are separate ifs, but the texts differ, so at most one
             // matches.
             var item = (ToolbarItem)sender;
            

             if(item.Text == "Einstellungen")
             {
                 // Same pattern as doInit: configuration becomes the sole page.
                 Navigation.InsertPageBefore(new Konfiguration(ac), Navigation.NavigationStack[0]);
                await Navigation.PopToRootAsync();
             }

             if (item.Text == "Veranstaltungen")
             {
                 ac.startVesgSuche(this);
             }

             if (item.Text == "Erweiterte Suche")
             {
                 ac.startVesgErwSuche(this);
              }

             if (item.Text == "Veranstaltungskatalog")
             {
                 await Navigation.PushAsync(new veranstaltung.Suche(ac));
             }


        

        }

        /// <summary>
        /// Reads appTarget and appTargetParameter from the link's query. A link with an appTarget is
        /// handled by the app and not loaded in the WebView.
        /// </summary>
        async void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {


            String targetPage = null;
            String targetPageParam = null;
            // This local url shadows the field and holds the link being opened.
            String url = e.Url;

            // For a query appTarget=veranstaltung&appTargetParameter=42 this yields targetPage
            // "veranstaltung" and targetPageParam "42"; without a question mark or an equals sign
            // both stay null and the link loads normally.
            if (url.Contains("?"))
            {
                url = url.Substring(url.IndexOf("?") + 1);
                if (url.Contains("="))
                {

                    foreach (String s in url.Split('&'))
                    {

                        if (s.Contains("="))
                        {
                            // Splits at the first equals sign, so a value may itself contain one;
                            // key matching is case-sensitive and a repeated key keeps its last
                            // value.
                            string key = s.Substring(0, s.IndexOf("="));
                            string val = s.Substring(s.IndexOf("=") + 1);

                            if (key == "appTarget")
                            {
                                targetPage = val;
                            }

                            if (key == "appTargetParameter")
                            {
                                targetPageParam = val;
                            }

                        }
                    }
                }
            }


            // An empty appTarget is treated like none.
            if (targetPage != null && targetPage.Length > 0)
            {
                // Set before any await, while the WebView still reads the event arguments, so the
                // link is not loaded.
                e.Cancel = true;

                if (targetPage == "uri")
                {
                    // The parameter arrives URL-encoded; it is decoded and opened outside the app,
                    // and the navigation stack is left as it is.
                    targetPageParam = Uri.UnescapeDataString(targetPageParam);
                    Device.OpenUri(new Uri(targetPageParam));
                    return;
                }


                //pruefen ob webseite in stacktrace ist
                int pos = 0, idx = 0;

                // pos counts from 1 at the bottom of the stack, so idx ends as the topmost Webpage
                // with a matching name, or stays 0 when there is none.
                foreach (var element in Navigation.NavigationStack)
                {
                    pos++;
                    if (element.GetType() == typeof(Webpage) && ((Webpage)element).name == targetPage)
                        idx = pos;
                }


                //hat stack funde von ziel und aktuell abheben
                // Popping takes this page out of the stack, and its own Navigation with it, so the
                // pops and the push go through the application's NavigationPage.
                INavigation navigation = Application.Current.MainPage.Navigation;
                if (idx > 0)
                {
                    // Pops the match and the pages above it, e.g. stack count 5 with the match at 3
                    // pops 3 pages; the matching page is then pushed again fresh.
                    int popCount = Navigation.NavigationStack.Count - idx + 1;
                    for (int i = 0; i < popCount; i++)
                    {
                       await navigation.PopAsync();
                    }

                }

                //ziel im stack neu laden //sprich refresh

                if (targetPage == "veranstaltung")
                {
                    // Only these four targets open a page; any other value still has its load
                    // cancelled, after any pops.
                    await navigation.PushAsync(new Webpage(ac, "Veranstaltung", ac.getVesgDetailUrl(targetPageParam), targetPage));
                }

                if (targetPage == "anmeldung")
                {
                    await navigation.PushAsync(new Webpage(ac, "Anmeldung", ac.getAnmeldungDetailUrl(targetPageParam), targetPage));
                }

                if (targetPage == "veranstaltungsuche")
                {
                    await navigation.PushAsync(new Webpage(ac, "BRARERIX Mobil", ac.getVesgSearchUrl(), targetPage));
                }

                if (targetPage == "konfiguration")
                {
                    await navigation.PushAsync(new Konfiguration(ac));
                }

            }

        }



        async void webOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {
        }

    }




}
