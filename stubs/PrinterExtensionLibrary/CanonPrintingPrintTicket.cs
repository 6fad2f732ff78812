/*
 * Stand-in for the printer-extension library of 001_Elp/src/Config/CpptOperations.cs (its namespace
 * is the one the code's usings name). Only the members the code calls. A print ticket of a queue is
 * kept as Print Schema XML; its elements are read from the queue's PrintCapabilities for that
 * ticket, as System.Printing gives them: a Feature with its Options (name, display name,
 * constrained) and the option the ticket selects, a ParameterDef with the ticket's value and its
 * properties (DefaultValue, MinValue, MaxValue ...), a root Property with its sub-properties.
 * Selecting an option or setting a parameter writes the ticket XML; Validate asks the queue to
 * merge and validate it, Commit takes a ticket as the current one.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Printing;
using System.Xml;

namespace Canon.IJ.PrinterExtensionLibrary
{
    /// <summary>An element of the print schema: feature, parameter or property.</summary>
    public interface ICanonPrintSchema
    {
        string Name { get; }
    }

    /// <summary>The print ticket of a queue, read and changed by element name.</summary>
    public class CanonPrintingPrintTicket
    {
        internal const string PSF = "http://schemas.microsoft.com/windows/2003/08/printing/printschemaframework";
        private const string XSI = "http://www.w3.org/2001/XMLSchema-instance";

        private readonly PrintQueue queue;
        private XmlDocument ticket;
        private XmlDocument capabilities;

        public CanonPrintingPrintTicket(PrintTicket printTicket, PrintQueue printQueue)
        {
            queue = printQueue;
            Commit(printTicket);
        }

        public string CurrentPrintTicketXml
        {
            get
            {
                using (var writer = new StringWriter())
                {
                    ticket.Save(writer);
                    return writer.ToString();
                }
            }
            set
            {
                var doc = new XmlDocument();
                doc.LoadXml(value);
                SetTicket(doc);
            }
        }

        /// <summary>The feature, parameter definition or root property of that name, or null.</summary>
        public ICanonPrintSchema GetElement(string name)
        {
            XmlElement root = Capabilities.DocumentElement;
            foreach (XmlElement element in root.GetElementsByTagName("*", PSF))
            {
                if (LocalName(element.GetAttribute("name")) != name)
                {
                    continue;
                }
                switch (element.LocalName)
                {
                    case "Feature":
                        return new CanonPrintSchemaFeature(this, element);
                    case "ParameterDef":
                        return new CanonPrintSchemaParameter(this, element);
                    case "Property":
                        if (element.ParentNode == root)
                        {
                            return new CanonPrintSchemaProperty(this, element);
                        }
                        break;
                }
            }
            return null;
        }

        /// <summary>The current ticket as the queue validates it.</summary>
        public PrintTicket Validate()
        {
            return queue.MergeAndValidatePrintTicket(ToPrintTicket(), null).ValidatedPrintTicket;
        }

        public void Commit(PrintTicket printTicket)
        {
            var doc = new XmlDocument();
            doc.Load(printTicket.GetXmlStream());
            SetTicket(doc);
        }

        /// <summary>The driver's defaults: an empty ticket completed by the queue.</summary>
        public PrintTicket GetFactoryDefaultPrintTicket()
        {
            return queue.MergeAndValidatePrintTicket(new PrintTicket(), null).ValidatedPrintTicket;
        }

        internal static string LocalName(string qname)
        {
            int colon = qname.IndexOf(':');
            return colon < 0 ? qname : qname.Substring(colon + 1);
        }

        private XmlDocument Capabilities
        {
            get
            {
                if (capabilities == null)
                {
                    capabilities = new XmlDocument();
                    capabilities.Load(queue.GetPrintCapabilitiesAsXml(ToPrintTicket()));
                }
                return capabilities;
            }
        }

        private void SetTicket(XmlDocument doc)
        {
            ticket = doc;
            capabilities = null;
        }

        private PrintTicket ToPrintTicket()
        {
            var stream = new MemoryStream();
            ticket.Save(stream);
            stream.Position = 0;
            return new PrintTicket(stream);
        }

        /// <summary>The ticket's Feature, ParameterInit ... of that name, or null.</summary>
        internal XmlElement FindInTicket(string kind, string name)
        {
            return ticket.GetElementsByTagName(kind, PSF).Cast<XmlElement>()
                .FirstOrDefault(e => LocalName(e.GetAttribute("name")) == name);
        }

        /// <summary>Text of a property's Value, or of the parameter it refers to.</summary>
        internal string ValueOf(XmlElement property)
        {
            foreach (XmlElement child in property.ChildNodes.OfType<XmlElement>())
            {
                if (child.LocalName == "Value")
                {
                    return child.InnerText;
                }
                if (child.LocalName == "ParameterRef")
                {
                    return ParameterValue(LocalName(child.GetAttribute("name")));
                }
            }
            return string.Empty;
        }

        /// <summary>The ticket's value of a parameter, else its default in the capabilities.</summary>
        internal string ParameterValue(string name)
        {
            XmlElement init = FindInTicket("ParameterInit", name);
            if (init != null)
            {
                return ValueOf(init);
            }
            var definition = GetElement(name) as CanonPrintSchemaParameter;
            var defaultValue = definition?.GetProperty("DefaultValue");
            return defaultValue != null ? defaultValue.Value : string.Empty;
        }

        internal void SetParameterValue(XmlElement definition, string value)
        {
            DeclarePrefixes();
            string name = LocalName(definition.GetAttribute("name"));
            XmlElement init = FindInTicket("ParameterInit", name);
            if (init == null)
            {
                init = ticket.CreateElement("psf", "ParameterInit", PSF);
                init.SetAttribute("name", definition.GetAttribute("name"));
                ticket.DocumentElement.AppendChild(init);
            }
            var dataType = new CanonPrintSchemaProperty(this, definition).GetProperty("DataType");
            XmlElement valueElement = ticket.CreateElement("psf", "Value", PSF);
            valueElement.SetAttribute("type", XSI, dataType != null ? dataType.Value : "xsd:integer");
            valueElement.InnerText = value;
            init.RemoveAll();
            init.SetAttribute("name", definition.GetAttribute("name"));
            init.AppendChild(valueElement);
            capabilities = null;
        }

        /// <summary>Writes the option into the ticket's feature, adding the feature if missing.</summary>
        internal void SelectOption(XmlElement featureDefinition, CanonPrintSchemaOption option)
        {
            DeclarePrefixes();
            XmlElement feature = FindInTicket("Feature", LocalName(featureDefinition.GetAttribute("name")));
            if (feature == null)
            {
                feature = ticket.CreateElement("psf", "Feature", PSF);
                feature.SetAttribute("name", featureDefinition.GetAttribute("name"));
                var parent = featureDefinition.ParentNode as XmlElement;
                XmlElement ticketParent = parent != null && parent.LocalName == "Feature"
                    ? FindInTicket("Feature", LocalName(parent.GetAttribute("name"))) : null;
                (ticketParent ?? ticket.DocumentElement).AppendChild(feature);
            }
            foreach (XmlElement old in feature.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "Option").ToList())
            {
                feature.RemoveChild(old);
            }
            XmlElement selected = ticket.CreateElement("psf", "Option", PSF);
            string optionName = option.Node.GetAttribute("name");
            if (optionName.Length != 0)
            {
                selected.SetAttribute("name", optionName);
            }
            foreach (XmlElement scored in option.Node.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "ScoredProperty"))
            {
                selected.AppendChild(ticket.ImportNode(scored, true));
            }
            feature.InsertBefore(selected, feature.FirstChild);
            capabilities = null;
        }

        /// <summary>Declares on the ticket the prefixes of the capabilities that it lacks, for the QName values copied over.</summary>
        private void DeclarePrefixes()
        {
            XmlElement ticketRoot = ticket.DocumentElement;
            foreach (XmlAttribute attribute in Capabilities.DocumentElement.Attributes)
            {
                if (attribute.Prefix == "xmlns" && string.IsNullOrEmpty(ticketRoot.GetNamespaceOfPrefix(attribute.LocalName)))
                {
                    ticketRoot.SetAttribute(attribute.Name, attribute.Value);
                }
            }
        }
    }

    /// <summary>A property (or scored property) with a value and sub-properties.</summary>
    public class CanonPrintSchemaProperty : ICanonPrintSchema
    {
        protected readonly CanonPrintingPrintTicket cppt;

        internal CanonPrintSchemaProperty(CanonPrintingPrintTicket cppt, XmlElement node)
        {
            this.cppt = cppt;
            Node = node;
        }

        internal XmlElement Node { get; }

        public string Name => CanonPrintingPrintTicket.LocalName(Node.GetAttribute("name"));

        public string Value => cppt.ValueOf(Node);

        /// <summary>Its sub-properties (properties and scored properties) in document order.</summary>
        public List<CanonPrintSchemaProperty> Properties
        {
            get
            {
                return Node.ChildNodes.OfType<XmlElement>()
                    .Where(e => e.LocalName == "Property" || e.LocalName == "ScoredProperty")
                    .Select(e => new CanonPrintSchemaProperty(cppt, e)).ToList();
            }
        }

        /// <summary>The sub-property of that name, or null.</summary>
        public CanonPrintSchemaProperty GetProperty(string name)
        {
            return Properties.FirstOrDefault(p => p.Name == name);
        }
    }

    /// <summary>A parameter: its value is the ticket's, its properties are the definition's.</summary>
    public class CanonPrintSchemaParameter : CanonPrintSchemaProperty
    {
        internal CanonPrintSchemaParameter(CanonPrintingPrintTicket cppt, XmlElement node) : base(cppt, node)
        {
        }

        public new string Value
        {
            get { return cppt.ParameterValue(Name); }
            set { cppt.SetParameterValue(Node, value); }
        }
    }

    /// <summary>An option of a feature.</summary>
    public class CanonPrintSchemaOption : CanonPrintSchemaProperty
    {
        internal CanonPrintSchemaOption(CanonPrintingPrintTicket cppt, XmlElement node) : base(cppt, node)
        {
        }

        /// <summary>Its DisplayName property, else its name.</summary>
        public string DisplayName
        {
            get
            {
                var displayName = GetProperty("DisplayName");
                return displayName != null ? displayName.Value : Name;
            }
        }

        /// <summary>True when the capabilities mark it constrained by the current settings.</summary>
        public bool Constrained
        {
            get
            {
                string constrained = Node.GetAttribute("constrained");
                return constrained.Length != 0 && CanonPrintingPrintTicket.LocalName(constrained) != "None";
            }
        }
    }

    /// <summary>A feature: its options and the one the ticket selects.</summary>
    public class CanonPrintSchemaFeature : CanonPrintSchemaProperty
    {
        internal CanonPrintSchemaFeature(CanonPrintingPrintTicket cppt, XmlElement node) : base(cppt, node)
        {
            Options = node.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "Option")
                .Select(e => new CanonPrintSchemaOption(cppt, e)).ToList();
        }

        public List<CanonPrintSchemaOption> Options { get; }

        public CanonPrintSchemaOption SelectedOption
        {
            get
            {
                XmlElement feature = cppt.FindInTicket("Feature", Name);
                XmlElement option = feature?.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == "Option");
                if (option == null)
                {
                    return null;
                }
                string name = CanonPrintingPrintTicket.LocalName(option.GetAttribute("name"));
                return Options.FirstOrDefault(o => o.Name == name);
            }
            set { cppt.SelectOption(Node, value); }
        }
    }
}
