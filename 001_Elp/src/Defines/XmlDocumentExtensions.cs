/*
 * Extends XmlDocument so that a print ticket can be serialized without its XML declaration and can
 * receive integer and string values under one print-image parameter property. Every setter takes
 * the same path: it finds that parameter property anywhere in the document or creates it under the
 * last top-level node. It then finds or creates each named child property and its typed value
 * child, and overwrites the value text. Because each step reuses what already exists, the setters
 * can be repeated and may run in any order; whichever runs first creates the shared parent.
 * Queries resolve prefixes through a namespace manager built fresh per call.
 */
using System.IO;
using System.Xml;

namespace Elp.Defines
{
    internal static class XmlDocumentExtensions
    {
        /// <summary>
        /// Writes each top-level node except the XML declaration, so the result starts directly
        /// with any leading comments or the root element; nothing below the top level is filtered.
        /// </summary>
        public static string ToStringXmlWithOutXmlDeclaration(this XmlDocument xmlDoc)
        {
            // The StringWriter collects the text that the XmlTextWriter below produces, and its
            // ToString returns everything written so far.
            StringWriter sw = new StringWriter();
            // Created without formatting settings, so the output is not indented and whitespace
            // follows the document's own nodes.
            XmlTextWriter tx = new XmlTextWriter(sw);
            foreach (XmlNode node in xmlDoc.ChildNodes)
            {
                // A document carries at most one declaration, at the very start, so comments or a
                // doctype before the root are still written.
                if (node.NodeType != XmlNodeType.XmlDeclaration)
                {
                    node.WriteTo(tx);
                }
            }
            // Closing the writer flushes and completes anything it still holds before the text is
            // read back.
            tx.Close();
            // Because WriteStartDocument is never called, the writer adds no declaration of its
            // own, so the result has none at all.
            return sw.ToString();
        }

        /// <summary>
        /// Writes physicalWidth and physicalHeight as the MediaPixelSizeWidth and
        /// MediaPixelSizeHeight integer values; for example, 4960 and 7016 end up as the texts 4960
        /// and 7016 in two sibling properties under the shared parent.
        /// </summary>
        public static void SetMediaPixelSize(this XmlDocument xmlDoc, int physicalWidth, int physicalHeight)
        {
            // Fetched first because every query in the method needs the psf and xsi prefixes
            // resolved.
            XmlNamespaceManager nsmgr = xmlDoc.GetNamespaceManager();
            // The leading // searches the whole document, so the parameter property is found at
            // any depth; if there are several, SelectSingleNode returns the first in document
            // order.
            string query = string.Format("//psf:Property[@name='ns0000:PagePrintImageParam']");
            XmlNode parentNode = xmlDoc.SelectSingleNode(query, nsmgr);
            // When the parent is missing it is built here, so the child lookups below always have
            // a context node.
            if (parentNode == null)
            {
                // The element is bound to the print schema framework URI itself, so the
                // psf-prefixed queries still find it even if the document maps that URI to another
                // prefix.
                XmlElement parentElement = xmlDoc.CreateElement("psf:Property", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
                // The name value is plain text compared literally by the queries, so the ns0000
                // prefix inside it must stay exactly as written for later lookups to match.
                parentElement.SetAttribute("name", "ns0000:PagePrintImageParam");
                // LastChild is the document's last top-level node, which is the root element for a
                // ticket whose declaration comes first; the document must already have that
                // element as its final node.
                xmlDoc.LastChild.AppendChild(parentElement);
                parentNode = parentElement;
            }

            // This query is relative, so only direct children of the parent property are
            // considered; a MediaPixelSizeWidth property elsewhere in the document is not reused.
            query = string.Format("psf:Property[@name='ns0000:MediaPixelSizeWidth']");
            XmlNode imageParam_MediaPixelSizeWidth = parentNode.SelectSingleNode(query, nsmgr);
            if (imageParam_MediaPixelSizeWidth == null)
            {
                XmlElement imageParam_MediaPixelSizeWidthElement = xmlDoc.CreateElement("psf:Property", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
                imageParam_MediaPixelSizeWidthElement.SetAttribute("name", "ns0000:MediaPixelSizeWidth");
                parentNode.AppendChild(imageParam_MediaPixelSizeWidthElement);
                imageParam_MediaPixelSizeWidth = imageParam_MediaPixelSizeWidthElement;
            }

            // Matches a psf:Value child whose xsi:type attribute text is exactly xsd:integer; the
            // comparison is on the literal string, not on a resolved type.
            query = string.Format("psf:Value [@xsi:type='xsd:integer']");
            XmlNode imageParam_MediaPixelSizeWidth_Value = imageParam_MediaPixelSizeWidth.SelectSingleNode(query, nsmgr);
            // A property found without a typed value, such as an empty property element already in
            // the ticket, gets its value element added rather than being replaced.
            if (imageParam_MediaPixelSizeWidth_Value == null)
            {
                XmlElement imageParam_MediaPixelSizeWidth_ValueElement = xmlDoc.CreateElement("psf:Value", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
                // Created in the XML Schema instance namespace, so the @xsi:type test in the query
                // above resolves to this attribute on later calls.
                XmlAttribute imageParam_MediaPixelSizeWidth_ValueSchema = xmlDoc.CreateAttribute("xsi:type", "http://www.w3.org/2001/XMLSchema-instance");
                imageParam_MediaPixelSizeWidth_ValueSchema.Value = "xsd:integer";
                imageParam_MediaPixelSizeWidth_ValueElement.SetAttributeNode(imageParam_MediaPixelSizeWidth_ValueSchema);
                // Appended after any existing children, so other content already inside the
                // property stays in place.
                imageParam_MediaPixelSizeWidth.AppendChild(imageParam_MediaPixelSizeWidth_ValueElement);
                imageParam_MediaPixelSizeWidth_Value = imageParam_MediaPixelSizeWidth_ValueElement;
            }
            // Overwrites any existing text, so repeated calls replace the value rather than adding
            // elements; setting InnerText also removes any other child content of the value
            // element.
            imageParam_MediaPixelSizeWidth_Value.InnerText = physicalWidth.ToString();

            // Height repeats the width steps under the same parent, so both sizes always share one
            // PagePrintImageParam property.
            query = string.Format("psf:Property[@name='ns0000:MediaPixelSizeHeight']");
            XmlNode imageParam_MediaPixelSizeHeight = parentNode.SelectSingleNode(query, nsmgr);
            if (imageParam_MediaPixelSizeHeight == null)
            {
                XmlElement imageParam_MediaPixelSizeHeightElement = xmlDoc.CreateElement("psf:Property", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
                imageParam_MediaPixelSizeHeightElement.SetAttribute("name", "ns0000:MediaPixelSizeHeight");
                parentNode.AppendChild(imageParam_MediaPixelSizeHeightElement);
                imageParam_MediaPixelSizeHeight = imageParam_MediaPixelSizeHeightElement;
            }

            query = string.Format("psf:Value [@xsi:type='xsd:integer']");
            XmlNode imageParam_MediaPixelSizeHeight_Value = imageParam_MediaPixelSizeHeight.SelectSingleNode(query, nsmgr);
            if (imageParam_MediaPixelSizeHeight_Value == null)
            {
                XmlElement imageParam_MediaPixelSizeHeight_ValueElement = xmlDoc.CreateElement("psf:Value", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
                XmlAttribute imageParam_MediaPixelSizeHeight_ValueSchema = xmlDoc.CreateAttribute("xsi:type", "http://www.w3.org/2001/XMLSchema-instance");
                imageParam_MediaPixelSizeHeight_ValueSchema.Value = "xsd:integer";
                imageParam_MediaPixelSizeHeight_ValueElement.SetAttributeNode(imageParam_MediaPixelSizeHeight_ValueSchema);
                imageParam_MediaPixelSizeHeight.AppendChild(imageParam_MediaPixelSizeHeight_ValueElement);
                imageParam_MediaPixelSizeHeight_Value = imageParam_MediaPixelSizeHeight_ValueElement;
            }
            imageParam_MediaPixelSizeHeight_Value.InnerText = physicalHeight.ToString();
        }

        /// <summary>
        /// Follows the same find-or-create path as SetMediaPixelSize, writing deviceWidth and
        /// deviceHeight as ImageablePixelSizeWidth and ImageablePixelSizeHeight under the shared
        /// parent.
        /// </summary>
        public static void SetImageablePixelSize(this XmlDocument xmlDoc, int deviceWidth, int deviceHeight)
        {

            XmlNamespaceManager nsmgr = xmlDoc.GetNamespaceManager();
            string query = string.Format("//psf:Property[@name='ns0000:PagePrintImageParam']");
            // All setters must agree on this name string, or each would create its own parent.
            XmlNode parentNode = xmlDoc.SelectSingleNode(query, nsmgr);
            if (parentNode == null)
            {
                XmlElement parentElement = xmlDoc.CreateElement("psf:Property", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
                parentElement.SetAttribute("name", "ns0000:PagePrintImageParam");
                // Whichever setter runs first creates the parent here, and the others then find it
                // through the document-wide query.
                xmlDoc.LastChild.AppendChild(parentElement);
                parentNode = parentElement;
            }

            query = string.Format("psf:Property[@name='ns0000:ImageablePixelSizeWidth']");
            // Size properties are matched by their exact name text, so ImageablePixelSizeWidth and
            // MediaPixelSizeWidth never collide.
            XmlNode imageParam_ImageablePixelSizeWidth = parentNode.SelectSingleNode(query, nsmgr);
            if (imageParam_ImageablePixelSizeWidth == null)
            {
                XmlElement imageParam_ImageablePixelSizeWidthElement = xmlDoc.CreateElement("psf:Property", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
                imageParam_ImageablePixelSizeWidthElement.SetAttribute("name", "ns0000:ImageablePixelSizeWidth");
                parentNode.AppendChild(imageParam_ImageablePixelSizeWidthElement);
                imageParam_ImageablePixelSizeWidth = imageParam_ImageablePixelSizeWidthElement;
            }

            query = string.Format("psf:Value [@xsi:type='xsd:integer']");
            // Each named property keeps its own value child, so the same value query is applied to
            // a different context node each time.
            XmlNode imageParam_ImageablePixelSizeWidth_Value = imageParam_ImageablePixelSizeWidth.SelectSingleNode(query, nsmgr);
            if (imageParam_ImageablePixelSizeWidth_Value == null)
            {
                XmlElement imageParam_ImageablePixelSizeWidth_ValueElement = xmlDoc.CreateElement("psf:Value", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
                XmlAttribute imageParam_ImageablePixelSizeWidth_ValueSchema = xmlDoc.CreateAttribute("xsi:type", "http://www.w3.org/2001/XMLSchema-instance");
                imageParam_ImageablePixelSizeWidth_ValueSchema.Value = "xsd:integer";
                imageParam_ImageablePixelSizeWidth_ValueElement.SetAttributeNode(imageParam_ImageablePixelSizeWidth_ValueSchema);
                imageParam_ImageablePixelSizeWidth.AppendChild(imageParam_ImageablePixelSizeWidth_ValueElement);
                imageParam_ImageablePixelSizeWidth_Value = imageParam_ImageablePixelSizeWidth_ValueElement;
            }
            imageParam_ImageablePixelSizeWidth_Value.InnerText = deviceWidth.ToString();

            // Height is looked up independently of width, so a ticket that already holds only one
            // of the two gets just the missing one created.
            query = string.Format("psf:Property[@name='ns0000:ImageablePixelSizeHeight']");
            XmlNode imageParam_ImageablePixelSizeHeight = parentNode.SelectSingleNode(query, nsmgr);
            if (imageParam_ImageablePixelSizeHeight == null)
            {
                XmlElement imageParam_ImageablePixelSizeHeightElement = xmlDoc.CreateElement("psf:Property", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
                imageParam_ImageablePixelSizeHeightElement.SetAttribute("name", "ns0000:ImageablePixelSizeHeight");
                parentNode.AppendChild(imageParam_ImageablePixelSizeHeightElement);
                imageParam_ImageablePixelSizeHeight = imageParam_ImageablePixelSizeHeightElement;
            }

            query = string.Format("psf:Value [@xsi:type='xsd:integer']");
            XmlNode imageParam_ImageablePixelSizeHeight_Value = imageParam_ImageablePixelSizeHeight.SelectSingleNode(query, nsmgr);
            if (imageParam_ImageablePixelSizeHeight_Value == null)
            {
                XmlElement imageParam_ImageablePixelSizeHeight_ValueElement = xmlDoc.CreateElement("psf:Value", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
                XmlAttribute imageParam_ImageablePixelSizeHeight_ValueSchema = xmlDoc.CreateAttribute("xsi:type", "http://www.w3.org/2001/XMLSchema-instance");
                imageParam_ImageablePixelSizeHeight_ValueSchema.Value = "xsd:integer";
                imageParam_ImageablePixelSizeHeight_ValueElement.SetAttributeNode(imageParam_ImageablePixelSizeHeight_ValueSchema);
                imageParam_ImageablePixelSizeHeight.AppendChild(imageParam_ImageablePixelSizeHeight_ValueElement);
                imageParam_ImageablePixelSizeHeight_Value = imageParam_ImageablePixelSizeHeight_ValueElement;
            }
            imageParam_ImageablePixelSizeHeight_Value.InnerText = deviceHeight.ToString();
        }

        /// <summary>
        /// Writes physicalOffsetX and physicalOffsetY as the OffsetX and OffsetY integer
        /// properties; the integers are written as given, with no check on sign or range.
        /// </summary>
        public static void SetMarginPixel(this XmlDocument xmlDoc, int physicalOffsetX, int physicalOffsetY)
        {
            XmlNamespaceManager nsmgr = xmlDoc.GetNamespaceManager();
            string query = string.Format("//psf:Property[@name='ns0000:PagePrintImageParam']");
            XmlNode parentNode = xmlDoc.SelectSingleNode(query, nsmgr);
            if (parentNode == null)
            {
                XmlElement parentElement = xmlDoc.CreateElement("psf:Property", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
                parentElement.SetAttribute("name", "ns0000:PagePrintImageParam");
                xmlDoc.LastChild.AppendChild(parentElement);
                parentNode = parentElement;
            }

            // Property names differ from the size setters, so the offsets live beside, not inside,
            // the size properties in the same parent.
            query = string.Format("psf:Property[@name='ns0000:OffsetX']");
            XmlNode imageParam_OffsetX = parentNode.SelectSingleNode(query, nsmgr);
            if (imageParam_OffsetX == null)
            {
                XmlElement imageParam_OffsetXElement = xmlDoc.CreateElement("psf:Property", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
                imageParam_OffsetXElement.SetAttribute("name", "ns0000:OffsetX");
                parentNode.AppendChild(imageParam_OffsetXElement);
                imageParam_OffsetX = imageParam_OffsetXElement;
            }

            query = string.Format("psf:Value [@xsi:type='xsd:integer']");
            XmlNode imageParam_OffsetX_Value = imageParam_OffsetX.SelectSingleNode(query, nsmgr);
            if (imageParam_OffsetX_Value == null)
            {
                XmlElement imageParam_OffsetX_ValueElement = xmlDoc.CreateElement("psf:Value", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
                XmlAttribute imageParam_OffsetX_ValueSchema = xmlDoc.CreateAttribute("xsi:type", "http://www.w3.org/2001/XMLSchema-instance");
                imageParam_OffsetX_ValueSchema.Value = "xsd:integer";
                imageParam_OffsetX_ValueElement.SetAttributeNode(imageParam_OffsetX_ValueSchema);
                imageParam_OffsetX.AppendChild(imageParam_OffsetX_ValueElement);
                imageParam_OffsetX_Value = imageParam_OffsetX_ValueElement;
            }
            imageParam_OffsetX_Value.InnerText = physicalOffsetX.ToString();

            query = string.Format("psf:Property[@name='ns0000:OffsetY']");
            XmlNode imageParam_OffsetY = parentNode.SelectSingleNode(query, nsmgr);
            if (imageParam_OffsetY == null)
            {
                XmlElement imageParam_OffsetYElement = xmlDoc.CreateElement("psf:Property", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
                imageParam_OffsetYElement.SetAttribute("name", "ns0000:OffsetY");
                parentNode.AppendChild(imageParam_OffsetYElement);
                imageParam_OffsetY = imageParam_OffsetYElement;
            }

            query = string.Format("psf:Value [@xsi:type='xsd:integer']");
            XmlNode imageParam_OffsetY_Value = imageParam_OffsetY.SelectSingleNode(query, nsmgr);
            if (imageParam_OffsetY_Value == null)
            {
                XmlElement imageParam_OffsetY_ValueElement = xmlDoc.CreateElement("psf:Value", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
                XmlAttribute imageParam_OffsetY_ValueSchema = xmlDoc.CreateAttribute("xsi:type", "http://www.w3.org/2001/XMLSchema-instance");
                imageParam_OffsetY_ValueSchema.Value = "xsd:integer";
                imageParam_OffsetY_ValueElement.SetAttributeNode(imageParam_OffsetY_ValueSchema);
                imageParam_OffsetY.AppendChild(imageParam_OffsetY_ValueElement);
                imageParam_OffsetY_Value = imageParam_OffsetY_ValueElement;
            }
            imageParam_OffsetY_Value.InnerText = physicalOffsetY.ToString();
        }

        /// <summary>
        /// Writes deviceDPIX and deviceDPIY as ResolutionX and ResolutionY; like the other setters,
        /// it leaves every other child of the parent untouched.
        /// </summary>
        public static void SetPrintDPI(this XmlDocument xmlDoc, int deviceDPIX, int deviceDPIY)
        {

            XmlNamespaceManager nsmgr = xmlDoc.GetNamespaceManager();
            string query = string.Format("//psf:Property[@name='ns0000:PagePrintImageParam']");
            XmlNode parentNode = xmlDoc.SelectSingleNode(query, nsmgr);
            if (parentNode == null)
            {
                XmlElement parentElement = xmlDoc.CreateElement("psf:Property", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
                parentElement.SetAttribute("name", "ns0000:PagePrintImageParam");
                xmlDoc.LastChild.AppendChild(parentElement);
                parentNode = parentElement;
            }
            // 横解像度
            query = string.Format("psf:Property[@name='ns0000:ResolutionX']");
            XmlNode imageParam_ResolutionX = parentNode.SelectSingleNode(query, nsmgr);
            if (imageParam_ResolutionX == null)
            {
                XmlElement imageParam_ResolutionXElement = xmlDoc.CreateElement("psf:Property", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
                imageParam_ResolutionXElement.SetAttribute("name", "ns0000:ResolutionX");
                parentNode.AppendChild(imageParam_ResolutionXElement);
                imageParam_ResolutionX = imageParam_ResolutionXElement;
            }

            query = string.Format("psf:Value [@xsi:type='xsd:integer']");
            XmlNode imageParam_ResolutionX_Value = imageParam_ResolutionX.SelectSingleNode(query, nsmgr);
            if (imageParam_ResolutionX_Value == null)
            {
                XmlElement imageParam_ResolutionX_ValueElement = xmlDoc.CreateElement("psf:Value", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
                XmlAttribute imageParam_ResolutionX_ValueSchema = xmlDoc.CreateAttribute("xsi:type", "http://www.w3.org/2001/XMLSchema-instance");
                imageParam_ResolutionX_ValueSchema.Value = "xsd:integer";
                imageParam_ResolutionX_ValueElement.SetAttributeNode(imageParam_ResolutionX_ValueSchema);
                imageParam_ResolutionX.AppendChild(imageParam_ResolutionX_ValueElement);
                imageParam_ResolutionX_Value = imageParam_ResolutionX_ValueElement;
            }
            // Horizontal and vertical resolutions are stored separately, so unequal values such as
            // 600 and 1200 are kept as given.
            imageParam_ResolutionX_Value.InnerText = deviceDPIX.ToString();

            // 縦解像度
            query = string.Format("psf:Property[@name='ns0000:ResolutionY']");
            XmlNode imageParam_ResolutionY = parentNode.SelectSingleNode(query, nsmgr);
            if (imageParam_ResolutionY == null)
            {
                XmlElement imageParam_ResolutionYElement = xmlDoc.CreateElement("psf:Property", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
                imageParam_ResolutionYElement.SetAttribute("name", "ns0000:ResolutionY");
                parentNode.AppendChild(imageParam_ResolutionYElement);
                imageParam_ResolutionY = imageParam_ResolutionYElement;
            }

            query = string.Format("psf:Value [@xsi:type='xsd:integer']");
            XmlNode imageParam_ResolutionY_Value = imageParam_ResolutionY.SelectSingleNode(query, nsmgr);
            if (imageParam_ResolutionY_Value == null)
            {
                XmlElement imageParam_ResolutionY_ValueElement = xmlDoc.CreateElement("psf:Value", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
                XmlAttribute imageParam_ResolutionY_ValueSchema = xmlDoc.CreateAttribute("xsi:type", "http://www.w3.org/2001/XMLSchema-instance");
                imageParam_ResolutionY_ValueSchema.Value = "xsd:integer";
                imageParam_ResolutionY_ValueElement.SetAttributeNode(imageParam_ResolutionY_ValueSchema);
                imageParam_ResolutionY.AppendChild(imageParam_ResolutionY_ValueElement);
                imageParam_ResolutionY_Value = imageParam_ResolutionY_ValueElement;
            }
            // Each resolution is an independent find-or-create, so calling this later with changed
            // values simply overwrites both texts.
            imageParam_ResolutionY_Value.InnerText = deviceDPIY.ToString();
        }

        /// <summary>
        /// Takes no value: it always writes the fixed string Mode1, typed xsd:string, into the
        /// Enable property under the shared parent.
        /// </summary>
        public static void SetEnable(this XmlDocument xmlDoc)
        {
            XmlNamespaceManager nsmgr = xmlDoc.GetNamespaceManager();
            string query = string.Format("//psf:Property[@name='ns0000:PagePrintImageParam']");
            XmlNode parentNode = xmlDoc.SelectSingleNode(query, nsmgr);
            if (parentNode == null)
            {
                XmlElement parentElement = xmlDoc.CreateElement("psf:Property", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
                parentElement.SetAttribute("name", "ns0000:PagePrintImageParam");
                xmlDoc.LastChild.AppendChild(parentElement);
                parentNode = parentElement;
            }

            // The Enable property sits beside the size, margin and resolution properties under the
            // same parent.
            query = string.Format("psf:Property[@name='ns0000:Enable']");
            XmlNode cPCG_ImageParam_Enable = parentNode.SelectSingleNode(query, nsmgr);
            if (cPCG_ImageParam_Enable == null)
            {
                // Created with the same name-attribute convention as the integer properties, so
                // the literal name query finds it on the next call.
                XmlElement cPCG_ImageParam_EnableElement = xmlDoc.CreateElement("psf:Property", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
                cPCG_ImageParam_EnableElement.SetAttribute("name", "ns0000:Enable");
                parentNode.AppendChild(cPCG_ImageParam_EnableElement);
                cPCG_ImageParam_Enable = cPCG_ImageParam_EnableElement;
            }

            // This query looks for an xsd:string value rather than an integer one, so it must
            // match the type created below; otherwise each call would add another value element.
            query = string.Format("psf:Value[@xsi:type='xsd:string']");
            XmlNode cPCG_ImageParam_Enable_Value = cPCG_ImageParam_Enable.SelectSingleNode(query, nsmgr);
            if (cPCG_ImageParam_Enable_Value == null)
            {
                XmlElement cPCG_ImageParam_Enable_ValueElement = xmlDoc.CreateElement("psf:Value", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
                XmlAttribute cPCG_ImageParam_Enable_ValueSchema = xmlDoc.CreateAttribute("xsi:type", "http://www.w3.org/2001/XMLSchema-instance");
                cPCG_ImageParam_Enable_ValueSchema.Value = "xsd:string";
                cPCG_ImageParam_Enable_ValueElement.SetAttributeNode(cPCG_ImageParam_Enable_ValueSchema);
                cPCG_ImageParam_Enable.AppendChild(cPCG_ImageParam_Enable_ValueElement);
                cPCG_ImageParam_Enable_Value = cPCG_ImageParam_Enable_ValueElement;
            }
            // Repeated calls leave a single Enable value holding Mode1.
            cPCG_ImageParam_Enable_Value.InnerText = "Mode1";
        }

        /// <summary>
        /// Builds a new manager on every call and shares the document's NameTable, so atom lookups
        /// line up with the document's names; the prefixes registered here serve only the queries
        /// and need not match those used in the document.
        /// </summary>
        private static XmlNamespaceManager GetNamespaceManager(this XmlDocument xmlDoc)
        {
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
            nsmgr.AddNamespace("psk", "http://schemas.microsoft.com/windows/2003/08/printing/printschemakeywords");
            nsmgr.AddNamespace("ns0000", "http://www.canon.com/ns/printschema/inkjet/v100");
            nsmgr.AddNamespace("bpe2", "http://www.adobe.com/bpeschema");
            nsmgr.AddNamespace("bpe", "http://www.adobe.com/schemas/2006/01/bpeschema");
            nsmgr.AddNamespace("xsd", "http://www.w3.org/2001/XMLSchema");
            nsmgr.AddNamespace("xsi", "http://www.w3.org/2001/XMLSchema-instance");
            // The psf and xsi prefixes are the ones the setters' queries resolve, so their URIs
            // must stay equal to those used when creating the elements and the type attribute.
            nsmgr.AddNamespace("psf", "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework");
            return nsmgr;
        }
    }
}
