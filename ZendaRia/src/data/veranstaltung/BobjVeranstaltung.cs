/*
 * Full event record that AppContext.loadVeranstaltung stores in CurrentVeranstaltung as the result
 * of VeranstaltungProxy.getById. Every field is a plain string, including dates, durations,
 * amounts and status, so no parsing or formatting happens in this type and callers get the values
 * as text.
 */
namespace ZendaRia.data.veranstaltung
{
    public class BobjVeranstaltung : ZendaRia.aa.data.BobjStandard
    {
        public string Nummer { get; set; }
        public string Thema { get; set; }
        public string Ort { get; set; }
        public string Termin { get; set; }
        public string KzAnmeldung { get; set; }
        public string AnmeldungText { get; set; }
        public string NummerAnbieter { get; set; }
        public string Beschreibung { get; set; }
        public string Gestaltung { get; set; }
        public string ErwerbFertigkeiten { get; set; }
        public string Schwerpunkt { get; set; }
        public string Dauer { get; set; }
        public string UrlVeranstaltungAnbieter { get; set; }
        public string UrlVeranstaltungTIP { get; set; }
        public string TeilnehmerHinweis { get; set; }
        public string Kategorie { get; set; }
        public string KriterienErfolgTeilnahme { get; set; }
        public string QualifizierungNachweis { get; set; }
        public string Gueltigkeitsbereich { get; set; }
        public string Art { get; set; }
        /// <summary>
        /// Amount and TeilnehmerBeitragWaehrung are separate strings, so both must be read together
        /// to show a fee.
        /// </summary>
        public string TeilnehmerBeitrag { get; set; }
        public string TeilnehmerBeitragWaehrung { get; set; }
        public string Anmeldeschluss { get; set; }
        public string Leitung { get; set; }
        public string Dozenten { get; set; }
        public string Zwischentermine { get; set; }
        public string Zusatzinformationen { get; set; }
        public string AnmeldungStatus { get; set; }
    }
}
