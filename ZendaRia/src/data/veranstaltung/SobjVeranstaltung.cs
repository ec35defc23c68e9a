/*
 * Search object holding a search term and its result list, with a lookup that returns the first
 * result marked Selected.
 */
using System;
using System.Collections.Generic;
using ZendaRia.aa.data;

namespace ZendaRia.data.veranstaltung
{
    public class SobjVeranstaltung : BobjStandard
    {
        public String Suchbegriff { get; set; }
        public List<RobjVeranstaltung> Results { get; set; }

        public RobjVeranstaltung getSelectedResult()
        {
            // Returns null when no result is selected; Results must not be null, or the foreach
            // throws.
            foreach (RobjVeranstaltung v in Results)
            {
                if(v.Selected)
                {
                    return v;
                }
            }
            return null;
        }

    }
}
