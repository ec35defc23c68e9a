/*
 * Shows the registration detail web page for the current event: the constructor keeps the app
 * context, builds the XAML controls, then points the Browser at the registration URL built from
 * the chosen state and the current event's id.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace ZendaRia.pages.anmeldung
{
    public partial class Detail : ContentPage
    {
        public ZendaRia.data.AppContext AppContext { get; set; }

        public Detail(ZendaRia.data.AppContext ac)
        {
            this.AppContext = ac;
            InitializeComponent();
            // This must come after InitializeComponent, which creates the Browser control that
            // loadHtml assigns.
            loadHtml();
        }


        /// <summary>
        /// Needs both a chosen state and a loaded CurrentVeranstaltung before construction,
        /// otherwise this throws.
        /// </summary>
        private void loadHtml()
        {
            this.Browser.Source = AppContext.getAnmeldungDetailUrl(AppContext.CurrentVeranstaltung.Id);
        }

        private async void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {
        }

        private async void webOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {
        }


    }
}
