/*
 * Lays out one search result as a list cell: a heading row for the topic, a row for the place, and
 * a row for the date with a green registration text at the right. Five string bindable properties
 * receive their values from the item template set up by the search page. When the binding context
 * changes, the cell copies four of them into its labels. The labels themselves are not bound, so
 * they show the values present at that moment.
 */
using Xamarin.Forms;
using ZendaRia.aa.lib.util;

namespace ZendaRia.pages.veranstaltung
{
    class SucheResultCellView : ViewCell
    {
		/// <summary>
		/// One-way and without a change callback; the default value is the property's own name, so
		/// a cell whose Thema was never set holds the literal text Thema. The other four properties
		/// follow the same pattern with their own names as defaults.
		/// </summary>
		public static readonly BindableProperty ThemaProperty = BindableProperty.Create (propertyName: "Thema", 
		                                                                                returnType: typeof(string),
		                                                                                declaringType: typeof(SucheResultCellView), 
		                                                                                defaultValue: "Thema", 
		                                                                                defaultBindingMode: BindingMode.OneWay, 
		                                                                                propertyChanged: null);
		/// <summary>
		/// Wrapper over the bindable value; the cast assumes the stored value is a string.
		/// </summary>
		public string Thema {
			get { return (string)GetValue(ThemaProperty); }
			set { SetValue(ThemaProperty, value); }
		}

		public static readonly BindableProperty OrtProperty = BindableProperty.Create (propertyName: "Ort", 
		                                                                                returnType: typeof(string),
		                                                                                declaringType: typeof(SucheResultCellView), 
		                                                                                defaultValue: "Ort", 
		                                                                                defaultBindingMode: BindingMode.OneWay, 
		                                                                                propertyChanged: null);
		public string Ort {
			get { return (string)GetValue(OrtProperty); }
			set { SetValue(OrtProperty, value); }
		}

		public static readonly BindableProperty TerminProperty = BindableProperty.Create (propertyName: "Termin", 
		                                                                                returnType: typeof(string),
		                                                                                declaringType: typeof(SucheResultCellView), 
		                                                                                defaultValue: "Termin", 
		                                                                                defaultBindingMode: BindingMode.OneWay, 
		                                                                                propertyChanged: null);
		public string Termin {
			get { return (string)GetValue(TerminProperty); }
			set { SetValue(TerminProperty, value); }
		}

		public static readonly BindableProperty KzAnmeldungProperty = BindableProperty.Create (propertyName: "KzAnmeldung", 
		                                                                                returnType: typeof(string),
		                                                                                declaringType: typeof(SucheResultCellView), 
		                                                                                defaultValue: "KzAnmeldung", 
		                                                                                defaultBindingMode: BindingMode.OneWay, 
		                                                                                propertyChanged: null);
		public string KzAnmeldung {
			get { return (string)GetValue(KzAnmeldungProperty); }
			set { SetValue(KzAnmeldungProperty, value); }
		}

		public static readonly BindableProperty AnmeldungTextProperty = BindableProperty.Create (propertyName: "AnmeldungText", 
		                                                                                returnType: typeof(string),
		                                                                                declaringType: typeof(SucheResultCellView), 
		                                                                                defaultValue: "AnmeldungText", 
		                                                                                defaultBindingMode: BindingMode.OneWay, 
		                                                                                propertyChanged: null);
		public string AnmeldungText {
			get { return (string)GetValue(AnmeldungTextProperty); }
			set { SetValue(AnmeldungTextProperty, value); }
		}

					
		/// <summary>
		/// Created once per cell and kept for every item bound to it; only OnBindingContextChanged
		/// writes their text.
		/// </summary>
		Label thema= LayoutUtil.createHeading();
		Label ort= LayoutUtil.createValue();
		Label termin= LayoutUtil.createValue();
		Label anmeldungText= LayoutUtil.createValue();
		
		public SucheResultCellView()
		{			
			var layout= new Grid();
			// Only the first column gets a fixed width, 70, which holds the Ort: and Termin:
			// captions; the three rows each size to their content.
			layout.ColumnDefinitions.Add (new ColumnDefinition {Width = new GridLength(70)});
			layout.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
			layout.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
			layout.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
			layout.BackgroundColor= Color.FromHex("#eee");						
			anmeldungText.TextColor= Color.FromHex("#0A0");
			// EndAndExpand pushes the registration text to the right edge of its cell in row 2.
			anmeldungText.HorizontalOptions= LayoutOptions.EndAndExpand;
			
			
			
			layout.Children.Add(thema, 0,0);
			// The heading spans all three columns of row 0. The ort value below spans columns 1
			// and 2, so it gets the whole width to the right of the caption column.
			Grid.SetColumnSpan(thema, 3);
			
			layout.Children.Add(LayoutUtil.createLabel("Ort:"), 0,1);
			layout.Children.Add(ort, 1,1);
			Grid.SetColumnSpan(ort, 2);
			
			layout.Children.Add(LayoutUtil.createLabel("Termin:"), 0,2);
			layout.Children.Add(termin, 1,2);
			// Row 2 divides the space after the caption between termin in column 1 and the
			// registration text in column 2.
			layout.Children.Add(anmeldungText, 2,2);
			
			
			layout.ForceLayout();
			View = layout;
						
		}
		
		
	    /// <summary>
	    /// Reads the properties after the base call and copies them once into the labels. There is
	    /// no propertyChanged callback, so a later change to Thema or the others does not reach the
	    /// labels until the context changes again. A null context leaves the labels with their
	    /// previous text.
	    /// </summary>
	    protected override void OnBindingContextChanged()
	    {
	      	base.OnBindingContextChanged ();
	      	
	      	if (BindingContext != null)
	      	{
	      	   thema.Text= Thema;
     		   ort.Text= Ort;
     		   termin.Text= Termin;
     		   anmeldungText.Text= AnmeldungText;
	      	}
	    }
    }
}
