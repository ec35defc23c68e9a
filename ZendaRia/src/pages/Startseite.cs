/*
 * Decides the first screen: configuration when no Bundesland is set, otherwise the search started
 * through AppContext.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZendaRia.data;
using ZendaRia.pages;
using Xamarin;




namespace ZendaRia.pages
{
    class Startseite : Page
    {

        public Startseite(AppContext ac)
            : base(ac)
        {


        }

        public override async void initView()
        {

            if(AppContext.Bundesland == null)
            {
                await Navigation.PushAsync(new Konfiguration(AppContext));
            }
            else
            {
                AppContext.startVesgSuche(this);
            }

          
            // Runs after either branch, so this start page does not stay in the stack below the
            // next screen.
            Navigation.RemovePage(this);

        }


    }
}
