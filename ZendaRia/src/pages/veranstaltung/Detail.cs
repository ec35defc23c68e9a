/*
 * Shows the details of the event held in AppContext.CurrentVeranstaltung and offers a way on to
 * the registration page. The constructor stores the shared AppContext, builds a
 * VeranstaltungViewModel from it, lets InitializeComponent set up the page, and only then calls
 * loadHtml. loadHtml reads the current event and points the Browser at the detail URL that
 * AppContext derives from the event's Id. The registration button pushes a page built from the
 * same AppContext instance, so whatever state that context holds is shared along the whole path
 * from search to detail to registration.
 */
using System;
using Xamarin.Forms;
using ZendaRia.data.veranstaltung;
using ZendaRia.model.veranstaltung;
using ZendaRia.data;

namespace ZendaRia.pages.veranstaltung
{
    public partial class Detail : ContentPage
    {
        /// <summary>
        /// Shared context passed in by the caller; the same instance goes to the view model and to
        /// the registration page, so state set on it by the search page, such as the current event,
        /// is what this page reads.
        /// </summary>
        public AppContext AppContext { get; set; }
        public VeranstaltungViewModel Model { get; set; }
       
        public Detail (AppContext ac)
		{
			AppContext= ac;
			// Created after AppContext is assigned, so the view model receives the instance passed
			// in rather than null.
			Model= new VeranstaltungViewModel(AppContext);
			
			InitializeComponent ();
			
			// Runs last because it writes Browser.Source and reads
			// AppContext.CurrentVeranstaltung; if no current event is set, the first property read
			// in loadHtml throws a NullReferenceException out of the constructor and the page is
			// never created.
			loadHtml();
		}		

	
		private void loadHtml() {
			HtmlWebViewSource source= new Xamarin.Forms.HtmlWebViewSource();			
			
 			// Callers must set the current event before creating this page; Suche does so by
 			// awaiting AppContext.loadVeranstaltung before it pushes Detail.
 			BobjVeranstaltung obj= AppContext.CurrentVeranstaltung;		
			// The event fields are spliced into the markup as strings. Its init script gives all
			// four tab divs one shared handler, which hides every tabNContent block, resets each
			// tab's class, marks the clicked tab active and then shows the block named after the
			// clicked tab's id; clicking tab2, for example, hides tab1Content through tab4Content
			// and then shows tab2Content inline.
			source.Html= @"<html><body onload=""init();"">
                <script>
                    function getE(id)
                    {
                        return document.getElementById(id);
                    }
                    function init()
                    {
                        var f = function()
                        {
                            for(var i=1; i<=4; i++)
                            {
                                getE('tab'+i+'Content').style.display='none';
                                getE('tab'+i).className='tab';
                                this.className='tab active';
                            }
                            getE(this.id+'Content').style.display='inline';
                        }
                        getE('tab1').onclick=f;
                        getE('tab2').onclick=f;
                        getE('tab3').onclick=f;
                        getE('tab4').onclick=f;
                    }
                </script>
                <style>
                    body, td { font-family:Arial, Verdana, sans-serif; margin:0px; }
                    .value { font-weight:bold; padding-bottom:6px; padding-top:6px;}
                    .label { width:140px; padding-bottom:6px;  padding-top:6px;  padding-right:6px;  }
                    tr { background: linear-gradient(#fff, #eee); }
                    .tab { display: inline; background: linear-gradient(#ddd,#fff,#ddd); padding: 15px 5px 15px 5px; cursor: pointer; }
                    .tab.active { background: #fff none;  }
                    table { width:100%; }
                </style>
              <div class='value'>"+obj.Thema+@"</div>
              <table cellspacing='0'  cellpadding='0'>
                    <tr>
                        <td class='label'>Veranstaltungsort:</td>
                        <td class='value'>"+obj.Ort+@"</td>
                    </tr>
                    <tr>
                        <td class='label'>Termin:</td>
                        <td class='value'>"+obj.Termin+@"</td>
                    </tr>
                    <tr>
                        <td class='label'>Veranstaltungs-Nr.:</td>
                        <td class='value'>"+obj.Nummer+@"</td>
                    </tr>
                </table>
                <div style=""background:#ddd; border-top:2px solid #777; height:9px; ""> </div>

                <br/>
                <div id=""tabBar"">
                    <div id=""tab1"" class=""tab active"">Information</div>
                    <div id=""tab2"" class=""tab"">Beschreibung</div>
                    <div id=""tab3"" class=""tab disabled"">Untergruppen</div>
                    <div id=""tab4"" class=""tab"">Anbieter</div>
                </div>
                <br/><br/>

                <div class=""tabContent"">
                    <div id=""tab1Content"">
                        <table cellspacing='0'  cellpadding='0'>
                            <tr>
                                <td class='label'>Veranstaltungsart:</td>
                                <td class='value'>"+obj.Art+@"</td>
                            </tr>
                            <tr>
                                <td class='label'>Gültigkeitsbereich:</td>
                                <td class='value'>"+obj.Gueltigkeitsbereich+@"</td>
                            </tr>
                            <tr>
                                <td class='label'>Leitung:</td>
                                <td class='value'>"+obj.Leitung+@"</td>
                            </tr>
                            <tr>
                                <td class='label'>Dozenten:</td>
                                <td class='value'>"+obj.Dozenten+@"</td>
                            </tr>
                        </table>
                    </div>
                    <div id=""tab2Content"" style=""display:none"">
                        "+obj.Beschreibung+@"
                    </div>
                    <div id=""tab3Content"" style=""display:none"">content3 safsdf</div>
                    <div id=""tab4Content"" style=""display:none"">
                        <table cellspacing='0'  cellpadding='0'>
                            <tr>
                                <td class='label'>Name:</td>
                                <td class='value'>"+obj+@"</td>
                            </tr>
                        </table>
                    </div>
                </div>
              </body></html>";
										
			Browser.Source= AppContext.getVesgDetailUrl(obj.Id);
		}
		
		
		
		private async void webOnNavigating (object sender, WebNavigatingEventArgs e)
		{
		
		}
		
        private void webOnEndNavigating(object sender, WebNavigatedEventArgs e)
		{
		
		}
				
		/// <summary>
		/// Any exception thrown while creating or pushing the registration page is caught and only
		/// recorded in fail. The alert asking the user to check the internet connection is awaited
		/// after the try block, and the current page stays on screen.
		/// </summary>
		private async void OnButtonAnmeldenClicked(object sender, EventArgs args)
		{		
		    bool fail= false;
		    try {
			  await this.Navigation.PushAsync(new pages.anmeldung.Detail(AppContext));			  
		    }
		    catch(Exception) { fail= true; }
		    if(fail) {
 			  await DisplayAlert("Fehler", "Die Seite konnte nicht geöffnet werden. Bitte prüfen Sie Ihre Internetverbindung.", "OK");	
		    }
		}
	}
}
