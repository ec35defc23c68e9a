/*
 * A reduced event record holding Id plus Thema, Ort, Termin, KzAnmeldung and AnmeldungText, all
 * strings.
 */
namespace ZendaRia.data.veranstaltung
{
    public class RobjVeranstaltung : ZendaRia.aa.data.BobjStandard
    {
        public string Id { get; set; }
        public string Thema { get; set; }
        public string Ort { get; set; }
        public string Termin { get; set; }
        public string KzAnmeldung { get; set; }
        public string AnmeldungText { get; set; }
    }
}
