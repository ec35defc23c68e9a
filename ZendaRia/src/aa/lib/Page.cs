/*
 * Abstract Xamarin.Forms content page that keeps an app context and builds its view during
 * construction; each subclass supplies the view through initView.
 */
using ZendaRia.aa.data;
using Xamarin.Forms;

namespace ZendaRia.aa.lib
{
    public abstract class Page : ContentPage
    {

        private BaseAppContext context;

        public Page(BaseAppContext appContext)
        {
            // Context is set before initView, so view-building code can already read it.
            Context = appContext;
            // initView runs inside the base constructor, before any subclass constructor body, so
            // subclass fields assigned there are still unset.
            initView();
        }

        public abstract void initView();

        public virtual BaseAppContext Context
        {
            get
            {
                return context;
            }

            set
            {
                context = value;
            }
        }
    }
}
