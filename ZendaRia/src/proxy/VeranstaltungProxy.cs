/*
 * Builds SOAP envelopes for the catalogue service, posts them through BaseProxy.callSoap and turns
 * the XML answers into data objects. Each public call wraps its one parameter in an element named
 * after the operation. It sends the envelope to ServiceUrl plus /VeranstaltungService and parses
 * the reply. read then copies child elements of a veranstaltung element into the string properties
 * of a new object.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using ZendaRia.aa.lib;
using ZendaRia.aa.proxy;
using ZendaRia.data.veranstaltung;

namespace ZendaRia.proxy
{
    /// <summary>
    /// SOAP calls of the state's VeranstaltungService; throws when the server can't be reached.
    /// </summary>
    internal class VeranstaltungProxy
    {
        private static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";

        public static async Task<List<RobjVeranstaltung>> search(AppContext ac, SobjVeranstaltung sobj)
        {
            XDocument answer = await call(ac, "search", new XElement("suchbegriff", sobj.Suchbegriff));
            // Descendants finds veranstaltung elements at any depth, so the envelope and response
            // wrappers need no matching; an answer with none gives an empty list.
            return answer.Descendants("veranstaltung").Select(read<RobjVeranstaltung>).ToList();
        }

        public static async Task<BobjVeranstaltung> getById(AppContext ac, string id)
        {
            XDocument answer = await call(ac, "getById", new XElement("id", id));
            // First throws InvalidOperationException when the answer holds no veranstaltung
            // element.
            return read<BobjVeranstaltung>(answer.Descendants("veranstaltung").First());
        }

        public static async Task<string> getSession(AppContext ac)
        {
            XDocument answer = await call(ac, "getSession", null);
            return answer.Descendants("session").First().Value;
        }

        private static async Task<XDocument> call(AppContext ac, string operation, XElement parameter)
        {
            var envelope = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap),
                new XElement(soap + "Body", new XElement(operation, parameter)));
            string answer = await BaseProxy.callSoap(ac.ServiceUrl + "/VeranstaltungService", operation, envelope.ToString());
            return XDocument.Parse(answer);
        }

        /// <summary>
        /// Fills each string property from the child element of the same name.
        /// </summary>
        private static T read<T>(XElement e) where T : new()
        {
            var xml = new XmlElement(e);
            T obj = new T();
            // Only properties of type string are set; all others keep their default values.
            foreach (var p in typeof(T).GetProperties().Where(p => p.PropertyType == typeof(string)))
            {
                p.SetValue(obj, xml.get(p.Name));
            }
            return obj;
        }
    }
}
