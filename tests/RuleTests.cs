/*
 * Checks three data rules directly, without starting the app: the state lookup matches names
 * exactly and with case, XmlElement.get returns an empty string for a missing child, and
 * getSelectedResult stays null until a result is flagged Selected.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Xunit;
using ZendaRia.aa.lib;
using ZendaRia.data;
using ZendaRia.data.veranstaltung;

namespace ZendaRia.Tests
{
    public class RuleTests
    {
        [Fact]
        public void GetBundeslandMatchesTheExactNameOnly()
        {
            Assert.Equal("Thüringen", BobjBundesland.getBundesland("Thüringen").Name);
            // Only the letter case differs, and that alone is enough to give null.
            Assert.Null(BobjBundesland.getBundesland("thüringen"));
        }

        [Fact]
        public void XmlElementGetGivesEmptyTextForAMissingChild()
        {
            var element = new XmlElement(XElement.Parse("<v><Thema>Erste Hilfe</Thema></v>"));
            Assert.Equal("Erste Hilfe", element.get("Thema"));
            // No Ort child exists, so get returns "" rather than null.
            Assert.Equal("", element.get("Ort"));
        }

        [Fact]
        public void GetSelectedResultIsNullWhenNoneIsSelected()
        {
            var sobj = new SobjVeranstaltung { Results = new List<RobjVeranstaltung> { new RobjVeranstaltung { Id = "101" } } };
            Assert.Null(sobj.getSelectedResult());
            // Setting the flag on the single result is enough for it to be returned.
            sobj.Results[0].Selected = true;
            Assert.Equal("101", sobj.getSelectedResult().Id);
        }
    }
}
