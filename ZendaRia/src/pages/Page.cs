/*
 * Page base that passes the AppContext to the base class and exposes the base Context cast back to
 * it.
 */
using System;
using ZendaRia.aa.lib;
using ZendaRia.data;

namespace ZendaRia.pages
{
    public abstract class Page : global::ZendaRia.aa.lib.Page
    {
        public Page(AppContext ac) : base(ac)
        {
        }

        public new AppContext AppContext
        {
            get { return (AppContext)Context; }
            set { Context = value;}
        }
        
    }
}
