using ZendaRia.aa.model;

namespace ZendaRia.model.veranstaltung
{
    /// <summary>
    /// View model of the course detail page.
    /// </summary>
    public class VeranstaltungViewModel : BaseViewModel
    {
        public VeranstaltungViewModel(AppContext ac)
        {
        }
    }
}
