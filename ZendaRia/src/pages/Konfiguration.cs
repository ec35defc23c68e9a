/*
 * Shows a page that lists each state as a clickable HTML entry in a WebView. A click loads a
 * pseudo file URL ending in "bundesland/" plus the state's name. The Navigating handler cancels
 * that load and reads the name from the URL. It stores the matching state in the shared
 * AppContext, pushes a search Webpage and removes this page from the navigation stack. reloadHtml
 * builds the list in the constructor and again after navigations.
 */
using System;
using ZendaRia.data;
using Xamarin.Forms;

namespace ZendaRia.pages
{
    class Konfiguration : ContentPage
    {

        private WebView webview;
        /// <summary>
        /// Shared context: its Bundesland is set when a state is picked, and it supplies the search
        /// URL.
        /// </summary>
        private AppContext ac;

        public Konfiguration(AppContext p_ac)
        {
            ac = p_ac;
            Title = "Konfiguration";
            NavigationPage.SetHasNavigationBar(this, false);
           
            webview = new WebView()
            {
                VerticalOptions = LayoutOptions.Fill
            };

            Content = new ScrollView()
            {
                Content = webview
            };

            // The handlers are attached before reloadHtml sets the first source, so the list's own
            // load also passes through them.
            webview.Navigating += webOnNavigating;
            webview.Navigated += webOnEndNavigating;
            reloadHtml();
        }

        private void reloadHtml()
        {
            var html = new HtmlWebViewSource();
            string htmlText = @"
                <html>
                <head>
                <style>
	                body, td, h1 { margin:20px; font-family:Arial, Verdana, sans-serif;}

	                div {
		                background-position: left center;
		                background-repeat: no-repeat;
		                color: #4285f4;
		                font-size: large;
		                padding: 10px 10px 10px 22px;
	                }";
            // Only Android gets the inline icon as the divs' background image; other platforms
            // show the same divs without it.
            if (Device.OS == TargetPlatform.Android)
            {
                htmlText += @"div { 
                            background-image: url(""data:image/png;base64,iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAGXRFWHRTb2Z0d2FyZQBBZG9iZSBJbWFnZVJlYWR5ccllPAAAAchJREFUeNpi+P//PwM69g8IynT38OrFJoeOGUEEMigoLEljZmKe+f7De4Y3r1/3b9q0vogBD2BCF1BWUu3Q0NBiUFVRY5CUlCr09Q3oJckAfgF+HwlJyXcKiooMikpKDEB2kbePXx8uAzC8AAIbN223YGVl3fr+/Tuhhw8eMNy9d5fh+bOnfdu2bSkm6AIQ8PfzPPH9+3dvXl6+99IyMgwK8goM4uISRR6e3r1EGQACwUG+J358/+bFy8P7XlpamkFOTo5BXEysyN3ds5coA0AgLCzoxJ8/v535+fmfycjIMoCwkJBQkYOD03SiDACBr9++MjAxMzPw8vEyCAoKMvDx8TGws7MT54KqqhoLoAv2/vn9S+r3798Mf/7+Yfj792/fzp3bMwkakJ6RZcHDy7uNkZFJ8MvXLwyvX79iePniRd+cObNQYoIFm+aUlFQLWVnZrfx8vIJ///xiePf2E8PTp0/7Jk7sx4hGDAMSE5OsZGRkNvPzCwiBksjbt+8Ynj9/1j958qRibJZhGCAqKrpFQEBAkJGRgQGYkICan/dNmza1mOikzMbGWgEKrHdAzU+fPe3HpxkMsGXRwsKirOTkZKKyM0CAAQCDzPQ+2aJM2gAAAABJRU5ErkJggg=="");
                        } ";
            }
            htmlText += @"
	                span {
		                display: block;
		                padding: 10px 10px 10px 0px;
		                color:#555;
	                }
                </style>
                </head>
                <body>
	                <span>Bitte wählen Sie Ihr Bundesland:</span>";
            foreach (BobjBundesland bl in BobjBundesland.bundeslaender)
            {
                // Each state becomes a div whose click loads the pseudo URL; the state's name is
                // both the URL's last part and the visible text.
                htmlText += "<div onclick=\"location.href='file://127.0.0.1/bundesland/" + bl.Name + "'\">" + bl.Name + "</div>";
            }
            htmlText += @"</body>
            </html>
            ";


            html.Html = htmlText;
            webview.Source = html;
        }

        private async void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {

            string b = null;
            if (e.Url != null && e.Url.Contains("bundesland/"))
            {
                // The pseudo URL is not loaded; only the state is taken from it.
                e.Cancel = true;
                // 11 is the length of "bundesland/", so for ".../bundesland/X%20Y" this gives
                // "X%20Y", which the next line unescapes to "X Y".
                b = e.Url.Substring(e.Url.LastIndexOf("bundesland/") + 11);
                b = System.Uri.UnescapeDataString(b);
            }
            if (b != null)
            {
                await DisplayAlert("url", "1url:" + e.Url + " b:_" + b + "_ bl:" + BobjBundesland.getBundesland(b), "OK");
                // The state is looked up by its unescaped name, and the result is stored before
                // the search page reads the context.
                ac.Bundesland = BobjBundesland.getBundesland(b);
            
                // The search page is pushed first and this page is removed afterwards, so going
                // back from the search skips the configuration.
                await Navigation.PushAsync(new Webpage(ac, "Suche", ac.getVesgSearchUrl(), "veranstaltungsuche"));
                Navigation.RemovePage(this);
            }
            // This runs for every navigation, state link or not, and sets the list's HTML again.
            reloadHtml();
        }

        private async void webOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {
            // Reloading here too puts the list back once a state link has been loaded; the list's
            // own loading finishes here as well and is left as it is.
            if (e.Url != null && e.Url.Contains("bundesland/"))
            {
                reloadHtml();
            }
        }

    }
}
