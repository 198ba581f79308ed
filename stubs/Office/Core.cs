// Stand-in for Microsoft.Office.Core (office.dll): a document's custom XML parts, and the shared enums the add-ins use.
// SelectByNamespace gives a live view: after a Delete the remaining parts re-index from 1.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using OfficeStandIn;

namespace Microsoft.Office.Core
{
    public enum MsoTriState { msoTrue = -1, msoFalse = 0, msoCTrue = 1, msoTriStateMixed = -2 }

    public enum RibbonControlSize { RibbonControlSizeRegular = 0, RibbonControlSizeLarge = 1 }

    public class CustomXMLPart
    {
        readonly OfficeDocument doc;

        internal CustomXMLPart(OfficeDocument doc, string xml)
        {
            this.doc = doc;
            XML = xml ?? "";
            NamespaceURI = XML.Length == 0 ? "" : XDocument.Parse(XML).Root.Name.NamespaceName;
        }

        public string XML { get; }
        public string NamespaceURI { get; }

        public void Delete()
        {
            if (!doc.Parts.Remove(this)) throw new System.Runtime.InteropServices.COMException("The part was already deleted.");
            doc.Dirty = true;
        }
    }

    public class CustomXMLParts
    {
        readonly OfficeDocument doc;
        readonly string namespaceUri;

        internal CustomXMLParts(OfficeDocument doc, string namespaceUri)
        {
            this.doc = doc;
            this.namespaceUri = namespaceUri;
        }

        IEnumerable<CustomXMLPart> Items => doc.Parts.Where(p => namespaceUri == null || p.NamespaceURI == namespaceUri);

        public int Count => Items.Count();

        public CustomXMLPart this[object Index] => Items.ElementAt(Convert.ToInt32(Index) - 1);

        public CustomXMLParts SelectByNamespace(string NamespaceURI) => new CustomXMLParts(doc, NamespaceURI);

        public CustomXMLPart Add(string XML = "", object SchemaCollection = null)
        {
            var part = new CustomXMLPart(doc, XML);
            doc.Parts.Add(part);
            doc.Dirty = true;
            return part;
        }
    }
}
