/*
 * Wraps an XElement and reads the text of its child elements by name, giving an empty string for a
 * missing child.
 */
using System;
using System.Xml.Linq;

namespace ZendaRia.aa.lib
{
    public class XmlElement
    {
        XElement e;

        public XmlElement(XElement p)
        {
            e = p;
        }


        public String get(String subElementName)
        {
            // Element returns only the first direct child with that name and skips deeper
            // descendants.
            XElement child = e.Element( subElementName );
            if (child == null)
            {
                return "";
            }

            return child.Value;
        }

    }
}
