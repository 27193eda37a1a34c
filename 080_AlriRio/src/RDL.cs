/*
 * Reads report definition (RDL) XML into a summary of its data sources, datasets, parameters,
 * embedded image names and page measurements, and edits such documents in place. LoadRDL parses
 * the text and builds a namespace manager in which the report's default namespace is bound to the
 * prefix "def". Every XPath query here, in Parse and in each static Replace* helper, depends on
 * that prefix. The Replace* helpers take the XmlDocument and manager from LoadRDL and set the
 * shared ref flag bChanged when they edit something. GetRDL turns the edited document back into
 * indented text, and ParseMeasurement converts RDL size strings to inches.
 */
using DrareVel;
using TelbeTia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace AlriRio
{
    /// <summary>
    /// One DataSource entry read by Parse. The connection string is the raw ConnectString text, and
    /// use_trusted_connectiong decides whether GetConnectionString appends integrated security.
    /// </summary>
    public class RDLDataSource
    {
        public string name { get; set; }
        public string connectionString { get; set; }
        public bool use_trusted_connectiong { get; set; }
    }
    /// <summary>
    /// One DataSet entry read by Parse. datasource holds the Query/DataSourceName text, which names
    /// an RDLDataSource, and query holds the Query/CommandText text; either is null when its
    /// element is absent.
    /// </summary>
    public class RDLDataSet
    {
        public string name { get; set; }
        public string datasource { get; set; }
        public string query { get; set; }
    }
    /// <summary>
    /// Parse fills an instance of this class. The static methods work directly on an XmlDocument
    /// and XmlNamespaceManager, which must come from LoadRDL so that the "def" prefix is defined.
    /// </summary>
    public class RDL
    {
        public List<RDLDataSource> DataSources { get; set; }
        public List<RDLDataSet> DataSets { get; set; }
        public List<RDLParameter> Parameters { get; set; }
        public List<string> ImageNames { get; set; }
        /// <summary>
        /// Page width in inches. It is taken from the ReportSection Width, or failing that from
        /// Page/PageWidth less 0.4 inch. It is null when neither element exists or the measurement
        /// block fails.
        /// </summary>
        public double? PageWidth { get; set; }
        public double? LeftMargin { get; set; }
        public double? RightMargin { get; set; }
        /// <summary>
        /// True when the first Field of any dataset has a child whose text is exactly "COLUMN_1".
        /// </summary>
        public bool to_be_constructed { get; set; }

        /// <summary>
        /// load rdl file as an XML document and create its namespace manager
        /// </summary>
        /// <param name="rdl">the rdl text</param>
        /// <param name="xMngr">the returned XML namespace manager</param>
        /// <returns>XML document</returns>
        public static XmlDocument LoadRDL(string rdl, out XmlNamespaceManager xMngr)
        {
            XmlDocument rdlDoc = new XmlDocument();
            rdlDoc.LoadXml(rdl);
            // The manager shares the document's NameTable, so the prefixes registered below
            // resolve against the same atomized names the document uses.
            xMngr = new XmlNamespaceManager(rdlDoc.NameTable);
            // Only the document's direct children are scanned, which in practice means the root
            // element. Namespace declarations on nested elements are not registered.
            AddNamespaces(rdlDoc.ChildNodes, xMngr);
            return rdlDoc;
        }

        /// <summary>
        /// Registers each "xmlns:p" attribute as prefix p and the bare "xmlns" default namespace as
        /// "def". XPath 1.0 cannot match elements in a default namespace without a prefix, so "def"
        /// is what makes queries like "/def:Report" work. If the root has no default namespace,
        /// "def" is never defined and every such query fails.
        /// </summary>
        private static void AddNamespaces(XmlNodeList nodes, XmlNamespaceManager nsmgr)
        {
            if (nodes == null)
                throw new ArgumentException("XmlNodeList is null");
            if (nsmgr == null)
                throw new ArgumentException("XmlNamespaceManager is null");

            foreach (XmlNode node in nodes)
            {
                // Non-element children such as the XML declaration or comments have no namespace
                // attributes and are skipped.
                if (node.NodeType == XmlNodeType.Element)
                {
                    foreach (XmlAttribute attr in node.Attributes)
                    {
                        if (attr.Name.StartsWith("xmlns:"))
                        {
                            // Strips the "xmlns:" part to leave the bare prefix, so "xmlns:rd"
                            // registers the prefix "rd".
                            string prefix = attr.Name.Replace("xmlns:", "");
                            nsmgr.AddNamespace(prefix, attr.Value);
                        }
                        else if (attr.Name == "xmlns")
                            nsmgr.AddNamespace("def", attr.Value);
                    }
                }
            }
        }

        /// <summary>
        /// parsing a RDL and return its data sources, datasets, parameters, embedded image names, etc.
        /// </summary>
        /// <param name="rdl"></param>
        /// <returns></returns>
        public static RDL Parse(string rdl)
        {
            List<RDLDataSource> ds_list = new List<RDLDataSource>();
            List<RDLDataSet> ds_set = new List<RDLDataSet>();
            List<RDLParameter> ps = new List<RDLParameter>();
            List<string> image_names = new List<string>();
            // This flag becomes true once any dataset matches and is never reset for the remaining
            // datasets.
            bool useConstructibleQuery = false;
            double? page_width = null;
            double? left_margin = null;
            double? right_margin = null;

            XmlNamespaceManager xMngr;
            XmlDocument rdlDoc = LoadRDL(rdl, out xMngr);

            // Each DataSource element becomes one RDLDataSource. A missing Name attribute gives a
            // null name rather than an error.
            foreach (XmlNode dataSourceNode in rdlDoc.SelectNodes("/def:Report/def:DataSources/def:DataSource", xMngr))
            {
                string name = dataSourceNode.Attributes["Name"]?.Value;
                XmlNode connectionNode = dataSourceNode.SelectSingleNode("def:ConnectionProperties/def:ConnectString", xMngr);
                XmlNode trustXnode = dataSourceNode.SelectSingleNode("def:ConnectionProperties/def:IntegratedSecurity", xMngr);
                // Integrated security defaults to true when the element is absent. When the
                // element is present but its text is not "true" or "false", bool.TryParse writes
                // false, so unparsable text turns trusted connection off.
                bool trust = true;
                if (trustXnode != null)
                    bool.TryParse(trustXnode.InnerText, out trust);
                ds_list.Add(new RDLDataSource() { name = name, connectionString = connectionNode != null ? connectionNode.InnerText : null, use_trusted_connectiong = trust });
            }

            // Each DataSet becomes an RDLDataSet. The same loop also runs the "COLUMN_1" check
            // that sets to_be_constructed.
            foreach (XmlNode dataSetNode in rdlDoc.SelectNodes("/def:Report/def:DataSets/def:DataSet", xMngr))
            {
                string name = dataSetNode.Attributes["Name"]?.Value;
                XmlNode dsNameNode = dataSetNode.SelectSingleNode("def:Query/def:DataSourceName", xMngr);
                XmlNode sqlNode = dataSetNode.SelectSingleNode("def:Query/def:CommandText", xMngr);
                ds_set.Add(new RDLDataSet() { name = name, datasource = dsNameNode != null ? dsNameNode.InnerText : null, query = sqlNode != null ? sqlNode.InnerText : null });
                // check whether result set has embedded "COLUMN_1" in the report (to be constructed report)
                var row = dataSetNode.SelectSingleNode("def:Fields", xMngr).SelectNodes("def:Field", xMngr);
                // Only the first Field element is taken; the loop exists just to pull the first
                // item out of the node list.
                XmlNode rowXML = null;
                foreach (var rxml in row)
                {
                    rowXML = rxml as XmlNode;
                    break;
                }
                // Compares the text of each child of that first Field, for example its DataField,
                // with "COLUMN_1". One match is enough to set the flag.
                if (rowXML != null && rowXML.HasChildNodes)
                    foreach (var cn in rowXML.ChildNodes)
                        if ((cn as XmlNode).InnerText == "COLUMN_1")
                        {
                            useConstructibleQuery = true;
                            break;
                        }
            }

            foreach (XmlNode parameterNode in rdlDoc.SelectNodes("/def:Report/def:ReportParameters/def:ReportParameter", xMngr))
            {
                string name = parameterNode.Attributes["Name"]?.Value;
                XmlNode typeNode = parameterNode.SelectSingleNode("def:DataType", xMngr);
                XmlNode displayNode = parameterNode.SelectSingleNode("def:Prompt", xMngr);
                XmlNode multiValueNode = parameterNode.SelectSingleNode("def:MultiValue", xMngr);
                // MultiValue stays false when the element is absent or its text does not parse as
                // a boolean.
                bool multiValue = false;
                if (multiValueNode != null) 
                    bool.TryParse(multiValueNode.InnerText, out multiValue);
                RDLParameter p = new RDLParameter() { name = name, display_name = displayNode != null ? displayNode.InnerText : null, type = typeNode != null ? typeNode.InnerText : null, bMultiValue = multiValue };
                // default_values is created only when at least one DefaultValue/Values/Value
                // exists. A parameter without defaults keeps default_values as null, not as an
                // empty list.
                foreach (XmlNode vvNode in parameterNode.SelectNodes("def:DefaultValue/def:Values/def:Value", xMngr))
                {
                    if (p.default_values == null)
                        p.default_values = new List<string>();
                    p.default_values.Add(vvNode.InnerText);
                }
                ps.Add(p);
            }

            // Collects the Name attribute of each embedded image in document order. A missing
            // attribute adds a null entry.
            foreach (XmlNode imageNode in rdlDoc.SelectNodes("/def:Report/def:EmbeddedImages/def:EmbeddedImage", xMngr))
            {
                string name = imageNode.Attributes["Name"]?.Value;
                image_names.Add(name);
            }

            try
            {
                // Reads the first ReportSection only. If Page is missing, the
                // page.SelectSingleNode calls below throw into the outer catch, leaving the page
                // values that were not yet set as null.
                XmlNode page = rdlDoc.SelectSingleNode("/def:Report/def:ReportSections/def:ReportSection/def:Page", xMngr);
                XmlNode width = rdlDoc.SelectSingleNode("/def:Report/def:ReportSections/def:ReportSection/def:Width", xMngr);
                // A section Width takes precedence. PageWidth is consulted only when Width is
                // absent.
                if (width != null)
                {
                    try
                    {
                        page_width = width.ParseMeasurement();
                    }
                    catch (Exception ex)
                    {
                        throw new MyUserException("{0}: {1}", width.Name, ex.ExceptionSimpleToString());
                    }
                }
                else
                {
                    width = page.SelectSingleNode("def:PageWidth", xMngr);
                    if (width != null)
                    {
                        try
                        {
                            double? ps_width = width.ParseMeasurement();
                            double additional = 0.4;  // 0.4 inch
                            // Page width is reduced by a fixed 0.4 inch, so a PageWidth of "8.5in"
                            // yields 8.1 and "21cm" yields about 8.268 - 0.4 = 7.868.
                            page_width = ps_width - additional;
                        }
                        catch (Exception ex)
                        {
                            throw new MyUserException("{0}: {1}", width.Name, ex.ExceptionSimpleToString());
                        }
                    }
                }

                // Margin parse failures, such as an unsupported unit, are ignored individually.
                // That margin stays null while the other one is still read.
                XmlNode margin = page.SelectSingleNode("def:LeftMargin", xMngr);
                if (margin != null)
                {
                    try
                    {
                        left_margin = margin.ParseMeasurement();
                    }
                    catch
                    {
                        // ignore
                    }
                }
                margin = page.SelectSingleNode("def:RightMargin", xMngr);
                if (margin != null)
                {
                    try
                    {
                        right_margin = margin.ParseMeasurement();
                    }
                    catch
                    {
                        // ignore
                    }
                }
            }
            catch
            {
                // ignore
            }

            // The lists are always non-null, even when empty. The double values may be null.
            return new RDL() { DataSources = ds_list, DataSets = ds_set, Parameters = ps, ImageNames = image_names, 
                               PageWidth = page_width, LeftMargin = left_margin, RightMargin = right_margin, 
                               to_be_constructed = useConstructibleQuery};
        }

        /// <summary>
        /// Looks up a data source by name without regard to case and returns its connection string.
        /// An unknown name raises a user-facing exception instead of returning null.
        /// </summary>
        public string GetConnectionString(string name)
        {
            RDLDataSource ds = DataSources.Where(m => string.Compare(m.name, name, ignoreCase: true) == 0).FirstOrDefault();
            if (ds == null)
                throw new MyUserException("Data Source '{0}' is not defined", name);
            string connString = ds.connectionString;
            // For a trusted source, "Server=s;Database=d" becomes "Server=s;Database=d;Integrated
            // Security=True". A null connection string becomes just ";Integrated Security=True".
            if (ds.use_trusted_connectiong)
                connString += ";Integrated Security=True";
            return connString;
        }

        /// <summary>
        /// Serializes the whole document, XML declaration included, with one-space indentation into
        /// a string.
        /// </summary>
        public static string GetRDL(XmlDocument xmlDoc)
        {
            using (var stringWriter = new System.IO.StringWriter())
            {
                var xmlWriterSettings = new XmlWriterSettings
                {
                    Indent = true,
                    IndentChars = " ",
                    Encoding = System.Text.Encoding.UTF8
                };
                using (var xmlTextWriter = XmlWriter.Create(stringWriter, xmlWriterSettings))
                {
                    xmlDoc.WriteTo(xmlTextWriter);
                    // The XmlWriter buffers its output, so it must be flushed before the
                    // StringWriter's buffer is read. Otherwise the returned text could be
                    // truncated.
                    xmlTextWriter.Flush();
                    return stringWriter.GetStringBuilder().ToString();
                }
            }
        }

        /// <summary>
        /// Sets the text of a body-level textbox named itemName, "ReportTitle" by default, in the
        /// first ReportSection. Only the first matching TextRuns and its first TextRun/Value are
        /// changed.
        /// </summary>
        public static void ReplaceTitle(XmlDocument xmlDoc, XmlNamespaceManager xMngr, string title, ref bool bChanged, string itemName="ReportTitle")
        {
            // itemName is placed verbatim inside the XPath attribute predicate.
            foreach (XmlNode titleNode in xmlDoc.SelectNodes(string.Format("/def:Report/def:ReportSections/def:ReportSection/def:Body/def:ReportItems/def:Textbox[@Name='{0}']/def:Paragraphs/def:Paragraph/def:TextRuns", itemName), xMngr))
            {
                XmlNode tilteValueNode = titleNode.SelectSingleNode("def:TextRun/def:Value", xMngr);
                if (tilteValueNode == null)
                    break;
                // An empty or null title is written as a single space rather than as empty text.
                tilteValueNode.InnerText = string.IsNullOrEmpty(title) ? " " : title;
                bChanged = true;
                break;
            }
        }

        /// <summary>
        /// Works on the PageHeader of the first section's Page. Nothing happens when there is no
        /// header.
        /// </summary>
        public static void ReplaceHeader(XmlDocument xmlDoc, XmlNamespaceManager xMngr, string title, bool bUseLogo, ref bool bChanged)
        {
            XmlNode page = xmlDoc.SelectSingleNode("/def:Report/def:ReportSections/def:ReportSection/def:Page", xMngr);
            XmlNode header = page?.SelectSingleNode("def:PageHeader", xMngr);
            if (header != null)
            {
                // With a title or a logo requested, the header is kept and its "ReportHeader"
                // textbox text is set. With neither, the whole PageHeader element is removed from
                // the page.
                if (!string.IsNullOrEmpty(title) || bUseLogo)
                {
                    foreach (XmlNode titleNode in header.SelectNodes("def:ReportItems/def:Textbox[@Name='ReportHeader']/def:Paragraphs/def:Paragraph/def:TextRuns", xMngr))
                    {
                        XmlNode tilteValueNode = titleNode.SelectSingleNode("def:TextRun/def:Value", xMngr);
                        if (tilteValueNode == null)
                            break;
                        // A null title becomes empty text here. This can happen when only a logo
                        // is requested, leaving the header textbox blank.
                        tilteValueNode.InnerText = title ?? string.Empty;
                        bChanged = true;
                        break;
                    }
                }
                else
                {
                    // remove the header
                    page.RemoveChild(header);
                }
            }
        }

        /// <summary>
        /// Sets the text of the "ReportFooter" textbox in the first section's PageFooter. Only the
        /// first TextRuns/TextRun/Value is written.
        /// </summary>
        public static void ReplaceFooter(XmlDocument xmlDoc, XmlNamespaceManager xMngr, string title, ref bool bChanged)
        {
            XmlNode page = xmlDoc.SelectSingleNode("/def:Report/def:ReportSections/def:ReportSection/def:Page", xMngr);
            XmlNode footer = page?.SelectSingleNode("def:PageFooter", xMngr);
            if (footer != null)
            {
                foreach (XmlNode titleNode in footer.SelectNodes("def:ReportItems/def:Textbox[@Name='ReportFooter']/def:Paragraphs/def:Paragraph/def:TextRuns", xMngr))
                {
                    XmlNode tilteValueNode = titleNode.SelectSingleNode("def:TextRun/def:Value", xMngr);
                    if (tilteValueNode == null)
                        break;
                    if (string.IsNullOrEmpty(title))
                        tilteValueNode.InnerText = string.Empty;
                    else if (title.ToLower() == "{default}")
                        tilteValueNode.InnerText = string.Format("Copyright © {0} Pelvatra Software", DateTime.Now.Year);
                    else if (string.Compare(title, "Not Used", true) == 0)
                        tilteValueNode.InnerText = string.Empty;
                    else
                        tilteValueNode.InnerText = title;
                    bChanged = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Forces the first paragraph's TextAlign of the "PageAtFooter" footer textbox to "Left".
        /// It has no effect when the footer or that Style/TextAlign element is absent.
        /// </summary>
        public static void ReplacePageAlignLeft(XmlDocument xmlDoc, XmlNamespaceManager xMngr, ref bool bChanged)
        {
            XmlNode page = xmlDoc.SelectSingleNode("/def:Report/def:ReportSections/def:ReportSection/def:Page", xMngr);
            XmlNode footer = page?.SelectSingleNode("def:PageFooter", xMngr);
            if (footer != null)
            {
                XmlNode alignNode = footer.SelectSingleNode("def:ReportItems/def:Textbox[@Name='PageAtFooter']/def:Paragraphs/def:Paragraph/def:Style/def:TextAlign", xMngr);
                if (alignNode != null)
                {
                    alignNode.InnerText = "Left";
                    bChanged = true;
                }
            }

        }

        /// <summary>
        /// Shared by the time-zone, generated-on, date-range and filter helpers. The "//" query
        /// finds textboxes with the given Name anywhere in the document, and every match is
        /// updated, not just the first.
        /// </summary>
        public static void ReplaceCommonHelper(XmlDocument xmlDoc, XmlNamespaceManager xMngr, string name, string text, ref bool bChanged)
        {
            // For each TextRuns found, only its first TextRun/Value is replaced, and bChanged is
            // set once per replacement.
            foreach (XmlNode titleNode in xmlDoc.SelectNodes(string.Format("//def:Textbox[@Name='{0}']/def:Paragraphs/def:Paragraph/def:TextRuns", name), xMngr))
            {
                XmlNode tilteValueNode = titleNode.SelectSingleNode("def:TextRun/def:Value", xMngr);
                if (tilteValueNode != null)
                {
                    tilteValueNode.InnerText = text;
                    bChanged = true;
                }
            }
        }

        public static void ReplaceTimeZone(XmlDocument xmlDoc, XmlNamespaceManager xMngr, bool bUtc, ref bool bChanged)
        {
            // For UTC, the zone whose Id is exactly "UTC" is looked up with First, which throws if
            // the system has no such zone. Otherwise the local zone's display name is written.
            ReplaceCommonHelper(xmlDoc, xMngr, "ReportTimeZone", bUtc ? TimeZoneInfo.GetSystemTimeZones().First(x => x.Id == "UTC").DisplayName : TimeZoneInfo.Local.DisplayName, ref bChanged);
        }

        /// <summary>
        /// Writes the current time into every "ReportGeneratedOn" textbox, in UTC or local time. An
        /// empty format falls back to "ddd, dd MMM yyyy HH:mm:ss", formatted with the current
        /// culture.
        /// </summary>
        public static void ReplaceGeneratedOn(XmlDocument xmlDoc, XmlNamespaceManager xMngr, string custom_date_format, bool bUtc, ref bool bChanged)
        {
            // 2020-07-07 replace local datetime with user preference
            string numString = (bUtc ? DateTime.UtcNow : DateTime.Now).ToString(string.IsNullOrEmpty(custom_date_format) ? "ddd, dd MMM yyyy HH:mm:ss" : custom_date_format);
            // A UTC time gets the suffix " (UTC)". A local time gets the local zone's display
            // name, plus ", Daylight Saving Time" when that zone observes DST and is in it now.
            if (bUtc)
                numString += " (UTC)";
            else
            {
                numString += " " + TimeZoneInfo.Local.DisplayName;
                if (TimeZoneInfo.Local.SupportsDaylightSavingTime && TimeZoneInfo.Local.IsDaylightSavingTime(DateTime.Now))
                    numString += ", Daylight Saving Time";
            }
            ReplaceCommonHelper(xmlDoc, xMngr, "ReportGeneratedOn", numString, ref bChanged);
        }

        /// <summary>
        /// Fills every "ReportTimeRange" textbox with the caller's already-formatted range text.
        /// </summary>
        public static void ReplaceDateRange(XmlDocument xmlDoc, XmlNamespaceManager xMngr, string rangeValue, ref bool bChanged)
        {
            ReplaceCommonHelper(xmlDoc, xMngr, "ReportTimeRange", rangeValue, ref bChanged);
        }

        /// <summary>
        /// Fills every "ReportFilter" textbox with the caller's filter description.
        /// </summary>
        public static void ReplaceFilter(XmlDocument xmlDoc, XmlNamespaceManager xMngr, string filter, ref bool bChanged)
        {
            ReplaceCommonHelper(xmlDoc, xMngr, "ReportFilter", filter, ref bChanged);
        }

        /// <summary>
        /// Adds or refreshes an embedded image. For a new image, it also places an Image item in
        /// the header, or in the footer for BOTTOM_LEFT and BOTTOM_RIGHT. Sizes are in inches: the
        /// base is 1.1 wide by 0.375 high, scaled by the percentages. bChanged is set
        /// unconditionally, before any lookup.
        /// </summary>
        public static void ReplaceImageData(XmlDocument xmlDoc, XmlNamespaceManager xMngr, string name, string mimeType, string base64Code, int? width_per, int? height_per, double? ratio, LogoPosition logoPos, ref bool bChanged)
        {
            // Zero or negative percentages are treated as absent, so they fall back to 100 percent
            // instead of producing a zero-size image.
            if (width_per != null && width_per < 1e-6)  // skip zero/null
                width_per = null;
            if (height_per != null && height_per < 1e-6)   // skip very small number such as 0
                height_per = null;
            double baseWidth = 1.1;
            // With width_per = 50, width = 1.1 * 50 / 100 = 0.55. With height_per absent, height
            // stays 0.375.
            double width = baseWidth * (width_per ?? 100) / 100;
            double baseHeight = 0.375;
            double height = baseHeight * (height_per ?? 100) / 100;
            // A positive ratio overrides height_per. With width 0.55 and ratio 0.5, height becomes
            // 0.275.
            if (ratio != null && ratio > 0)
                height = width * (double)ratio;
            bChanged = true;
            var parent = xmlDoc.SelectSingleNode("/def:Report", xMngr);
            XmlNode imagesNode = parent.SelectSingleNode("def:EmbeddedImages", xMngr);
            // The new EmbeddedImages element uses the root's namespace URI so that later "def:"
            // queries, including the one just below, can find it.
            if (imagesNode == null)
            {
                imagesNode = xmlDoc.CreateElement("EmbeddedImages", xmlDoc.DocumentElement.NamespaceURI);
                parent.AppendChild(imagesNode);
            }
            // Names are compared without regard to case. An existing image with the same name only
            // gets its MIMEType and ImageData text replaced.
            foreach (XmlNode imageNode in imagesNode.SelectNodes("def:EmbeddedImage", xMngr))
            {
                string na = imageNode.Attributes["Name"]?.Value;
                if (string.Compare(na, name, true) == 0)
                {
                    // replace data
                    XmlNode typNode = imageNode.SelectSingleNode("def:MIMEType", xMngr);
                    if (typNode != null)
                        typNode.InnerText = mimeType;
                    XmlNode dataNode = imageNode.SelectSingleNode("def:ImageData", xMngr);
                    if (dataNode != null) 
                        dataNode.InnerText = base64Code;
                    // Returning here means a refreshed image gets no new Image item, and the
                    // header height is not adjusted.
                    return;  // abort
                }
            }
            // insert into <=/def:EmbeddedImage
            XmlElement newImageNode = xmlDoc.CreateElement("EmbeddedImage", xmlDoc.DocumentElement.NamespaceURI);
            newImageNode.SetAttribute("Name", name);
            imagesNode.AppendChild(newImageNode);

            XmlElement xmlE = xmlDoc.CreateElement("MIMEType", xmlDoc.DocumentElement.NamespaceURI);
            xmlE.InnerText = mimeType;
            newImageNode.AppendChild(xmlE);
            xmlE = xmlDoc.CreateElement("ImageData", xmlDoc.DocumentElement.NamespaceURI);
            xmlE.InnerText = base64Code;
            newImageNode.AppendChild(xmlE);

            // The target band is the first section's PageFooter for the bottom positions and its
            // PageHeader otherwise. If that band does not exist, the image is embedded but not
            // placed.
            XmlNode header = xmlDoc.SelectSingleNode("/def:Report/def:ReportSections/def:ReportSection/def:Page", xMngr)?.SelectSingleNode(logoPos == LogoPosition.BOTTOM_LEFT || logoPos == LogoPosition.BOTTOM_RIGHT ? "def:PageFooter" : "def:PageHeader", xMngr);
            if (header != null)
            {
                // set the header height if necessary
                XmlNode height_node = header.SelectSingleNode("def:Height", xMngr);
                // Only an inch-valued band height is compared. If the image is taller, for example
                // 0.5 against "0.375in", the height becomes "0.50000in". Other units or unparsable
                // text leave the height unchanged.
                if (height_node.InnerText.EndsWith("in"))
                {
                    try
                    {
                        double h = double.Parse(height_node.InnerText.Substring(0, height_node.InnerText.Length - 2), System.Globalization.CultureInfo.InvariantCulture);
                        if (height > h)
                            height_node.InnerText = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:n5}in", height);
                    }
                    catch
                    {
                        // skip
                    }
                }
                XmlNode itemsNode = header.SelectSingleNode("def:ReportItems", xMngr);
                // The image is positioned relative to the band's title textbox: "ReportFooter" in
                // the footer and "ReportHeader" in the header.
                XmlNodeList titles = itemsNode.SelectNodes(logoPos == LogoPosition.BOTTOM_LEFT || logoPos == LogoPosition.BOTTOM_RIGHT ? "def:Textbox[@Name='ReportFooter']" : "def:Textbox[@Name='ReportHeader']", xMngr);
                double left;
                // For TOP_LEFT and BOTTOM_RIGHT, the left edge comes from the title's inch Width.
                // Each width has the image width plus 0.10 subtracted, and the largest result,
                // never below 0, gets 0.26944 added.
                if (logoPos == LogoPosition.TOP_LEFT || logoPos == LogoPosition.BOTTOM_RIGHT)
                {
                    // compute the leftmost
                    double max_right = 0;
                    foreach (var node in titles)
                    {
                        XmlNode node_width = (node as XmlNode).SelectSingleNode("def:Width", xMngr);
                        if (node_width != null)
                        {
                            string s = node_width.InnerText;
                            if (s.EndsWith("in"))
                            {
                                double r = double.Parse(s.Substring(0, s.Length - 2), System.Globalization.CultureInfo.InvariantCulture);
                                r -= width + 0.10;
                                if (r > max_right)
                                    max_right = r;
                            }
                        }
                    }
                    // With a 6.5in title and a 1.1in image: 6.5 - 1.2 = 5.3, and left = 5.3 +
                    // 0.26944 = 5.56944. With no inch widths, left is 0.26944.
                    left = max_right + 0.26944;
                }
                else
                {
                    // to the leftmost of header content
                    double min_left = 9999;
                    foreach (var node in titles)
                    {
                        XmlNode node_left = (node as XmlNode).SelectSingleNode("def:Left", xMngr);
                        if (node_left != null)
                        {
                            string s = node_left.InnerText;
                            if (s.EndsWith("in"))
                            {
                                double r = double.Parse(s.Substring(0, s.Length - 2), System.Globalization.CultureInfo.InvariantCulture);
                                if (r < min_left)
                                    min_left = r;
                            }
                        }
                    }
                    // For the other positions, the image takes the smallest inch Left among the
                    // matching title textboxes.
                    left = min_left;
                }

                // insert image
                XmlElement imageNode = xmlDoc.CreateElement("Image", xmlDoc.DocumentElement.NamespaceURI);
                // The report item name replaces spaces and hyphens with underscores, so "my-logo
                // 2" becomes "my_logo_2". Value below keeps the original name because it must
                // match the EmbeddedImage Name.
                imageNode.SetAttribute("Name", name.Replace(' ', '_').Replace('-', '_'));
                {
                    XmlElement node = xmlDoc.CreateElement("Source", xmlDoc.DocumentElement.NamespaceURI);
                    node.InnerText = "Embedded";
                    imageNode.AppendChild(node);
                    {
                        node = xmlDoc.CreateElement("Value", xmlDoc.DocumentElement.NamespaceURI);
                        node.InnerText = name;
                        imageNode.AppendChild(node);
                        {
                            node = xmlDoc.CreateElement("Sizing", xmlDoc.DocumentElement.NamespaceURI);
                            node.InnerText = "Fit";
                            imageNode.AppendChild(node);
                            {
                                node = xmlDoc.CreateElement("Left", xmlDoc.DocumentElement.NamespaceURI);
                                // Left, Height and Width are written with five decimals in the
                                // invariant culture plus "in", so a comma decimal separator never
                                // appears.
                                node.InnerText = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:n5}in", left);
                                imageNode.AppendChild(node);
                                {
                                    node = xmlDoc.CreateElement("Height", xmlDoc.DocumentElement.NamespaceURI);
                                    node.InnerText = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:n5}in", height);
                                    imageNode.AppendChild(node);
                                    {
                                        node = xmlDoc.CreateElement("Width", xmlDoc.DocumentElement.NamespaceURI);
                                        node.InnerText = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:n5}in", width);
                                        imageNode.AppendChild(node);
                                        {
                                            node = xmlDoc.CreateElement("ZIndex", xmlDoc.DocumentElement.NamespaceURI);
                                            node.InnerText = "1";
                                            imageNode.AppendChild(node);
                                            {
                                                var styleNode = xmlDoc.CreateElement("Style", xmlDoc.DocumentElement.NamespaceURI);
                                                {
                                                    var borderNode = xmlDoc.CreateElement("Border", xmlDoc.DocumentElement.NamespaceURI);
                                                    {
                                                        var borderStyleNode = xmlDoc.CreateElement("Style", xmlDoc.DocumentElement.NamespaceURI);
                                                        borderStyleNode.InnerText = "None";
                                                        borderNode.AppendChild(borderStyleNode);
                                                        styleNode.AppendChild(borderNode);
                                                        imageNode.AppendChild(styleNode);
                                                        // The finished Image, with Fit sizing, ZIndex 1 and
                                                        // no border, is appended last to the band's
                                                        // ReportItems. Each element is attached to its
                                                        // parent before the parent is attached to the tree.
                                                        itemsNode.AppendChild(imageNode);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replace the image resolution in the rdl node object
        /// </summary>
        /// <param name="xmlDoc">XML document (for constructing new XML node)</param>
        /// <param name="xMngr">XML name space manager</param>
        /// <param name="resolution">the resolution (1,2,5,10,15,20,30,60 for minutes; 1,2,3,... for hours)</param>
        /// <param name="resolution_unit">the resolution unit</param>
        /// <param name="slots">the number of total nodes</param>
        public static void ReplaceResolution(XmlDocument xmlDoc, XmlNamespaceManager xMngr, int resolution, RESOLUTION_UNIT resolution_unit, string format, ref bool bChanged, int slots=0)
        {
            // Updates every primary category axis in every chart. Each axis gets the interval and
            // unit, an optional label format, and for long series the major tick spacing.
            foreach (XmlNode categoryNode in xmlDoc.SelectNodes("//def:ChartCategoryAxes/def:ChartAxis[@Name='Primary']", xMngr))
            {
                XmlNode intervalNode = categoryNode.SelectSingleNode("def:Interval", xMngr);
                XmlNode intervalTypeNode = categoryNode.SelectSingleNode("def:IntervalType", xMngr);
                // The interval is written only when both Interval and IntervalType exist. A unit
                // other than DAY, HOUR or MINUTE sets the number but leaves IntervalType as it
                // was.
                if (intervalNode != null && intervalTypeNode != null)
                {
                    intervalNode.InnerText = resolution.ToString();
                    switch (resolution_unit)
                    {
                        case RESOLUTION_UNIT.DAY:
                            intervalTypeNode.InnerText = "Days";
                            break;
                        case RESOLUTION_UNIT.HOUR:
                            intervalTypeNode.InnerText = "Hours";
                            break;
                        case RESOLUTION_UNIT.MINUTE:
                            intervalTypeNode.InnerText = "Minutes";
                            break;                            
                    }
                    bChanged = true;
                }

                // An empty format leaves the axis Style/Format unchanged.
                if (!string.IsNullOrEmpty(format))
                {
                    XmlNode formatNode = categoryNode.SelectSingleNode("def:Style/def:Format", xMngr);
                    formatNode.InnerText = format;
                    bChanged = true;
                }

                // For 12 or fewer slots, the major tick marks are left as they are.
                if (slots > 12)
                {  // sync the major ticks and minor ticks
                    // The major tick step is the resolution times ceil(slots / 24), which keeps
                    // about 24 major ticks or fewer. For 48 slots at 15 minutes: ceil(2) = 2,
                    // giving 30 Minutes. For 13 slots: ceil(0.54) = 1, giving 15.
                    double major_interval = Math.Ceiling((double)slots / 24);
                    intervalNode = categoryNode.SelectSingleNode("def:ChartMajorTickMarks/def:Interval", xMngr);
                    intervalTypeNode = categoryNode.SelectSingleNode("def:ChartMajorTickMarks/def:IntervalType", xMngr);
                    if (intervalNode != null && intervalTypeNode != null)
                    {
                        intervalNode.InnerText = (resolution * major_interval).ToString();
                        switch (resolution_unit)
                        {
                            case RESOLUTION_UNIT.DAY:
                                intervalTypeNode.InnerText = "Days";
                                break;
                            case RESOLUTION_UNIT.HOUR:
                                intervalTypeNode.InnerText = "Hours";
                                break;
                            case RESOLUTION_UNIT.MINUTE:
                                intervalTypeNode.InnerText = "Minutes";
                                break;
                        }
                        bChanged = true;
                    }
                }
            }
        }

        /// <summary>
        /// Replace the max value in the rdl node object
        /// </summary>
        /// <param name="xmlDoc">XML document (for constructing new XML node)</param>
        /// <param name="xMngr">XML name space manager</param>
        /// <param name="maxValue">maximum value to be used</param>
        /// <param name="bChanged">whether the rdl has been changed</param>
        public static void ReplaceValueAxis(XmlDocument xmlDoc, XmlNamespaceManager xMngr, int? maxValue, int? minValue, string value_title, ref bool bChanged)
        {
            // Applies a title, limits and number format to every primary value axis in every
            // chart.
            foreach (XmlNode categoryNode in xmlDoc.SelectNodes("//def:ChartValueAxes/def:ChartAxis[@Name='Primary']", xMngr))
            {
                // set axis title
                XmlNode valueNode = categoryNode.SelectSingleNode("def:ChartAxisTitle/def:Caption", xMngr);
                // The caption is overwritten whenever the element exists, and bChanged is set even
                // when the text was already the same.
                if (valueNode != null)
                {
                    valueNode.InnerText = value_title;
                    bChanged = true;
                }

                // set maximal
                XmlNode maximalNode = categoryNode.SelectSingleNode("def:Maximum", xMngr);
                if (maximalNode != null)
                {
                    // A null limit is written as "NaN". The element is rewritten, and bChanged is
                    // set, only when its text differs, so repeated calls with the same values
                    // report no change.
                    string max = maxValue == null ? "NaN" : maxValue.Value.ToString();
                    if (maximalNode.InnerText != max)
                    {
                        maximalNode.InnerText = max;
                        bChanged = true;
                    }
                }
                XmlNode minimalNode = categoryNode.SelectSingleNode("def:Minimum", xMngr);
                if (minimalNode != null)
                {
                    string min = minValue == null ? "NaN" : minValue.Value.ToString();
                    if (minimalNode.InnerText != min)
                    {
                        minimalNode.InnerText = min;
                        bChanged = true;
                    }
                }

                // set format depending on value
                if (maxValue != null && minValue != null)
                {
                    XmlNode valueFormatNode = categoryNode.SelectSingleNode("def:Style/def:Format", xMngr);
                    if (valueFormatNode != null)
                    {
                        string v;
                        // A span of 100 or more uses whole numbers, for example max 150 and min 20
                        // giving 130. A narrower span, such as 50 - 0, uses two decimals.
                        // Negatives appear in parentheses in both cases.
                        if (maxValue.Value - minValue.Value >= 100)
                            v = "#,0;(#,0)";
                        else
                            v = "#,0.00;(#,0.00)";
                        if (valueFormatNode.InnerText != v)
                        {
                            valueFormatNode.InnerText = v;
                            bChanged = true;
                        }
                    }
                }
            }
        }
    }

    public static class RDLExtension
    {        
        /// <summary>
        /// Converts an RDL size string to inches. "2.5in" gives 2.5 and "21cm" gives 21 / 2.54 ≈
        /// 8.268. The number is parsed in the invariant culture, so it must use '.' as the decimal
        /// separator.
        /// </summary>
        public static double? ParseMeasurement(this XmlNode x)
        {
            string m = x.InnerText;
            // https://docs.microsoft.com/en-gb/sql/reporting-services/report-design/report-definition-language-rdl-measurements
            if (m.EndsWith("in"))
                return double.Parse(m.Substring(0, m.Length - 2), System.Globalization.CultureInfo.InvariantCulture);
            if (m.EndsWith("cm"))
                return double.Parse(m.Substring(0, m.Length - 2), System.Globalization.CultureInfo.InvariantCulture) / 2.54;
            // Any other unit, such as "pt" or "mm", and unit-less text raise a user-facing
            // exception naming the value. Bad digits before the unit fail in double.Parse instead.
            throw new MyUserException("Unknown measurement '{0}'", m);
        }
    }
}
