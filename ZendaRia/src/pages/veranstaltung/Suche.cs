/*
 * Runs the event search: a search bar and a button for the extended search sit above a list whose
 * cells each show one result. initView builds the views and starts a first search with the bar's
 * current text, and each press of the search button repeats that search. Results travel through
 * AppContext.CurrentVeranstaltungSearchObj. Tapping a result loads that event into AppContext
 * before the Detail page is pushed.
 */
using System;
using Xamarin.Forms;
using ZendaRia.data.veranstaltung;
using ZendaRia.model.veranstaltung;
using ZendaRia.data;
using ZendaRia.aa.lib.util;

namespace ZendaRia.pages.veranstaltung
{	
	class Suche : Page
	{
		Label ausgabe= new Label();
		
		ListView listView;
		SearchBar searchBar= new SearchBar();
		
		Button buttonErweiterteSuche= new Button() {
			Text = "Erweiterte Suche",
		};
				
		public Suche (AppContext ac) : base(ac)
		{			
		}
				
		public override void initView()
		{					
			Title= "Veranstaltungskatalog";
			searchBar.Placeholder = "Veranstaltung suchen";
			
			buttonErweiterteSuche.Clicked += OnButtonErweiterteSucheClicked;
			searchBar.SearchButtonPressed += OnSearchButtonPressed;
			
			
			// The DataTemplate that will provide
			// views for each item in the source.
			var template = new DataTemplate (typeof(SucheResultCellView));
			// Each binding path names a property of the RobjVeranstaltung items in the list; the
			// cell view copies the bound values into its own labels.
			template.SetBinding (SucheResultCellView.ThemaProperty, "Thema");
			template.SetBinding (SucheResultCellView.OrtProperty, "Ort");
			template.SetBinding (SucheResultCellView.TerminProperty, "Termin");
			template.SetBinding (SucheResultCellView.KzAnmeldungProperty, "KzAnmeldung");
			template.SetBinding (SucheResultCellView.AnmeldungTextProperty, "AnmeldungText");
			
			
			
			// Construct an empty ListView with the DataTemplate.
			this.listView = new ListView {				
				ItemsSource= new System.Collections.Generic.List<RobjVeranstaltung>(),
				ItemTemplate = template,
			};		
			listView.HasUnevenRows= true; //ListViewItems can have different Height
			
			listView.ItemTapped += OnListItemSelection;
						 						
		 	StackLayout indexLayout= new StackLayout() { 
		 		Orientation = StackOrientation.Horizontal,
		 		Children = {
					searchBar,
					buttonErweiterteSuche,
				}
		 	};		 						  
			
								
			var layout = new StackLayout { 
				Children = {
					indexLayout,
					ausgabe,
					listView,					
				}
			};
			this.Content = new StackLayout { Children = { layout } };
			
			searchBar.Focus();
			
			// Called only after listView exists, because loadData assigns listView.ItemsSource;
			// with nothing typed yet, this first search uses the bar's initial text.
			loadData();
		}		
		
		/// <summary>
		/// Clears Selected on every result of the current search, then flags only the tapped item
		/// before loadVeranstaltung is awaited. A null item leaves all flags cleared and loads
		/// nothing. A load error shows the exception and the service URL, and the Detail page is
		/// not opened.
		/// </summary>
		private async void OnListItemSelection(object sender, ItemTappedEventArgs e)
		{
			//reset results selected property
			foreach(var r in AppContext.CurrentVeranstaltungSearchObj.Results) {
				r.Selected= false;
			}
			
			if (e.Item == null) return; //--> end of method <--
			
			((RobjVeranstaltung)e.Item).Selected= true;			
			try {
				await AppContext.loadVeranstaltung();
			}
			catch(Exception ex) {
				await DisplayAlert("Fehler", "Fehler:" + ex + "  \n AppContext.ServiceUrl:" + AppContext.ServiceUrl, "OK");
				return; //--> end of method <--
			}
			
		    await this.Navigation.PushAsync(new Detail(AppContext));
		}
		
		private async void loadData() {	
			try {
				// A fresh search object is created on every call, so results from an earlier
				// search are not kept; the list is rebound to the new Results only after search
				// completes.
				AppContext.CurrentVeranstaltungSearchObj= new SobjVeranstaltung() { Suchbegriff= searchBar.Text };
				await AppContext.search();
				ausgabe.Text= "";
				listView.ItemsSource = AppContext.CurrentVeranstaltungSearchObj.Results;
			}
			catch(Exception e) {
			    // On failure ItemsSource is not reassigned, so the list keeps its previous items,
			    // and the error text with the service URL appears both in this label and in an
			    // alert.
			    ausgabe.Text= "Fehler:" + e + "  \n AppContext.ServiceUrl:" + AppContext.ServiceUrl;
				await DisplayAlert("Fehler", "Fehler:" + e + "  \n AppContext.ServiceUrl:" + AppContext.ServiceUrl, "OK");
			}				
		}
		
		
		void OnButtonErweiterteSucheClicked (object sender, EventArgs e)
		{
			AppContext.startVesgErwSuche(this);
		}
		
		void OnSearchButtonPressed (object sender, EventArgs e)
		{
			loadData();
		}
		
		void OnButtonClicked (object sender, EventArgs e)
		{
		}								
	}
}
