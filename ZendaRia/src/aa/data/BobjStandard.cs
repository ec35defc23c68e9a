/*
 * Base data object with check and selection flags and a string identifier.
 */
using System;

namespace ZendaRia.aa.data
{
    public class BobjStandard
    {
        public Boolean Checked { get; set; }
        public Boolean Selected { get; set; }
        public String Id { get; set; }

    }
}
