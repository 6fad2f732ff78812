/*
 * Converts the application's saved state to and from XML files. Settings objects and print ticket
 * options are first flattened into RestoreInfo name/value tables. RestoreInfoToXElement turns each
 * table into elements tagged with a Type attribute. Reading runs the other way through
 * XmlNodeToRestoreInfo, which parses each tagged value back and, for nested collections, rebuilds
 * page and file objects through RestoreObject. Only the root element carries MajorVersion and
 * MinorVersion, and nested records take those numbers from it. Object construction and reads of
 * WPF transforms go through the dispatcher helper, and every long walk checks a cancellation token
 * between elements.
 */
using Canon.IJ.PrinterExtensionLibrary;
using Elp.Config;
using Elp.Defines;
using Elp.Pages;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using System.Xml.Linq;

namespace Elp.Util
{
	/// <summary>
	/// Holds no state: every member is static and works only on its arguments, so the same
	/// conversion pairs serve every caller.
	/// </summary>
	static class ELEXmlUtil
    {
        /// <summary>
        /// Values for the XML declaration that WriteXmlFile places ahead of the root element.
        /// </summary>
        private const string XML_VERSION = "1.0";
        private const string XML_ENCODING = "utf-8";
        private const string XML_STANDALONE_YES = "yes";

        /// <summary>
        /// Attribute names. The version pair appears only on the root element, while Type appears
        /// on every value element, and TypeDetail appears on enum elements as well.
        /// </summary>
        private const string ATT_MAJOR_VERSION = "MajorVersion";
        private const string ATT_MINOR_VERSION = "MinorVersion";
        private const string ATT_TYPE = "Type";
        private const string ATT_TYPE_DETAIL = "TypeDetail";

        /// <summary>
        /// Type tags written into the Type attribute of each value element and switched on when
        /// reading. Both sides compare these exact strings, so if one tag changes, previously saved
        /// values with the old tag load as null.
        /// </summary>
        private const string TYPE_STRING = "string";
        private const string TYPE_DOUBLE = "double";
        private const string TYPE_INT = "int";
        private const string TYPE_TIME = "Time";
        private const string TYPE_BOOL = "bool";
        private const string TYPE_ENUM = "enum";
        private const string TYPE_RESTOREBLE_COLLECTION = "RestorableCollection";
        private const string TYPE_TRANSFORM = "Transform";
        private const string TYPE_RECT = "Rect";
        private const string TYPE_POINT_ARRAY = "PointArray";
        private const string TYPE_THICKNESS = "Thickness";
        private const string TYPE_DIRECTION_VALUE_DOUBLE = "DirectionValueDouble";

        /// <summary>
        /// Separator for multi-number values such as Rect or Transform. Numbers are written with
        /// the invariant culture, whose decimal mark is a period, so commas inside a value only
        /// ever separate numbers.
        /// </summary>
        private const char VALUE_SEPARATOR_CHAR = ',';

        /// <summary>
        /// Positions of the six matrix members inside a serialized Transform, in the order
        /// TransformToString writes them. For example, an identity matrix translated by 5,7 is
        /// stored as "1,0,0,1,5,7".
        /// </summary>
        private const int TRANSFORM_MATRIX_VALUES_COUNT = 6;
        private const int TRANSFORM_MATRIX_INDEX_M11 = 0;
        private const int TRANSFORM_MATRIX_INDEX_M12 = 1;
        private const int TRANSFORM_MATRIX_INDEX_M21 = 2;
        private const int TRANSFORM_MATRIX_INDEX_M22 = 3;
        private const int TRANSFORM_MATRIX_INDEX_OFFSET_X = 4;
        private const int TRANSFORM_MATRIX_INDEX_OFFSET_Y = 5;

        /// <summary>
        /// Order of the Rect fields in the text. A Rect at 10,20 with size 30.5 by 40 is written as
        /// "10,20,30.5,40" and read back by these indexes.
        /// </summary>
        private const int RECT_VALUES_COUNT = 4;
        private const int RECT_INDEX_X = 0;
        private const int RECT_INDEX_Y = 1;
        private const int RECT_INDEX_WIDTH = 2;
        private const int RECT_INDEX_HEIGHT = 3;

        /// <summary>
        /// Order of the Thickness sides in the text: left, top, right, bottom, matching
        /// ThicknessToString.
        /// </summary>
        private const int THICKNESS_VALUES_COUNT = 4;
        private const int THICKNESS_INDEX_LEFT = 0;
        private const int THICKNESS_INDEX_TOP = 1;
        private const int THICKNESS_INDEX_RIGHT = 2;
        private const int THICKNESS_INDEX_BOTTOM = 3;

        /// <summary>
        /// Order of the two components of a DirectionValue&lt;double&gt;: the X value comes first,
        /// then the Y value.
        /// </summary>
        private const int DIRECTION_VALUES_COUNT = 2;
        private const int DIRECTION_INDEX_X = 0;
        private const int DIRECTION_INDEX_Y = 1;

        /// <summary>
        /// バージョン読み込み
        /// </summary>
        /// <param name="xmlFilePath"></param>
        /// <returns></returns>
        public static Version ReadFileVersion(string xmlFilePath)
        {
            // Returns the root element's MajorVersion and MinorVersion as a Version, or null when
            // either attribute is absent. Load and parse failures reach the caller unchanged.
            Version ver = null;

            try
            {
                XmlDocument xDoc = new XmlDocument();
                // With no resolver set, the loader does not fetch external DTDs or entities that
                // the file refers to.
                xDoc.XmlResolver = null;
                xDoc.Load(xmlFilePath);
                var root = xDoc.DocumentElement;
                if (root.HasAttribute(ATT_MAJOR_VERSION)
                    && root.HasAttribute(ATT_MINOR_VERSION))
                {
                    // Convert.ToInt32 throws FormatException for non-numeric text, and that
                    // exception reaches the caller through the rethrow.
                    int major = StringToInt(root.Attributes[ATT_MAJOR_VERSION].Value);
                    int minor = StringToInt(root.Attributes[ATT_MINOR_VERSION].Value);
                    ver = new Version(major, minor);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return ver;
        }

        /// <summary>
        /// アプリケーションバージョン文字列の読み込み
        /// </summary>
        /// <param name="xmlFilePath"></param>
        /// <returns></returns>
        public static string ReadApplicationVersion(string xmlFilePath)
        {
            // Starts empty, so a file without an ApplicationVersion element yields an empty string
            // rather than null.
            string applicationVersion = string.Empty;

            try
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(xmlFilePath);
                var root = xDoc.DocumentElement;

                if (root.HasChildNodes)
                {
                    // Only the root's direct children are searched, and the first element named
                    // exactly ApplicationVersion wins. Deeper elements with that name are ignored.
                    for (int i = 0; i < root.ChildNodes.Count; i++)
                    {
                        if (string.Equals(root.ChildNodes[i].Name, "ApplicationVersion"))
                        {
                            applicationVersion = root.ChildNodes[i].InnerText;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return applicationVersion;
        }

        /// <summary>
        /// xmlファイル読み込み
        /// </summary>
        /// <param name="xmlFilePath"></param>
        public static RestoreInfo ReadXmlFile(
            string xmlFilePath, CancellationToken cancellationToken,
            CorrectRestoreInfoDelegate correctRestoreInfo)
        {
            // Cancellation before any work returns null. Cancellation later, during parsing, only
            // stops the loops early, so a partly filled RestoreInfo may still be returned.
            if (cancellationToken.IsCancellationRequested == true)
            {
                return null;
            }

            RestoreInfo info = null;

            try
            {
                XmlDocument xDoc = new XmlDocument();
                xDoc.XmlResolver = null;
                xDoc.Load(xmlFilePath);
                // Both version numbers are passed as null so that the root's own attributes are
                // read. From there, nested records receive the numbers from their parent.
                info = XmlNodeToRestoreInfo(xDoc.DocumentElement, cancellationToken, null, null, correctRestoreInfo);
            }
            catch (Exception)
            {
                // On failure, any info already built is disposed before the exception is rethrown,
                // so no half-built result is returned.
                if (info != null)
                {
                    info.Dispose();
                    info = null;
                }

                throw;
            }

            return info;
        }

        /// <summary>
        /// xmlファイルの書き込み
        /// </summary>
        /// <param name="info"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="xmlPath"></param>
        public static void WriteXmlFile(RestoreInfo info, CancellationToken cancellationToken, string xmlPath)
        {
            if (cancellationToken.IsCancellationRequested == true)
            {
                return;
            }

            // The root call passes isRoot as true, so only this element gets the version
            // attributes.
            XElement xe = RestoreInfoToXElement(info, cancellationToken, true);

            // Checked again after building, because the tree walk stops silently on cancellation.
            // Returning here means a truncated tree is never saved to the target path.
            if (cancellationToken.IsCancellationRequested == true)
            {
                return;
            }

            // XDocument.Save creates the file or overwrites an existing file at xmlPath.
            XDocument xd = new XDocument(
                new XDeclaration(XML_VERSION, XML_ENCODING, XML_STANDALONE_YES), xe);
            xd.Save(xmlPath);
        }

        /// <summary>
        /// IRestorableの復元
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static IRestorable RestoreObject(RestoreInfo info)
        {
            // Maps a record's element name to the type whose constructor accepts a RestoreInfo. A
            // name not listed leaves obj null, and XmlNodeToRestorableCollection then drops it.
            // Each constructor runs through CreateObjectOnMainThread. A new restorable type needs
            // a case whose string equals the Name of the RestoreInfo it returns from
            // GetRestoreInfo, because that name becomes the element name read back here.
            IRestorable obj = null;

            switch (info.Name)
            {
                case "XPSFile":
                    obj = CreateObjectOnMainThread<XPSFile>(delegate { return new XPSFile(info); }); break;
                case "PrintPage":
                    obj = CreateObjectOnMainThread<Elp.Pages.PrintPage>(delegate { return new Elp.Pages.PrintPage(info); }); break;
                case "PhysicalPage":
                    obj = CreateObjectOnMainThread<Elp.Pages.PhysicalPage>(delegate { return new Elp.Pages.PhysicalPage(info); }); break;
                case "LogicalPage":
                    obj = CreateObjectOnMainThread<Elp.Pages.LogicalPage>(delegate { return new Elp.Pages.LogicalPage(info); }); break;
                case "ImageInfo":
                    obj = CreateObjectOnMainThread<Elp.Pages.ImageInfo>(delegate { return new Elp.Pages.ImageInfo(info); }); break;
                case "LineInfo":
                    obj = CreateObjectOnMainThread<Elp.Pages.LineInfo>(delegate { return new Elp.Pages.LineInfo(info); }); break;
                case "PrintHistory":
                    obj = CreateObjectOnMainThread<PrintHistory>(delegate { return new PrintHistory(info); }); break;
            }

            return obj;
        }

        /// <summary>
        /// ELPSettingInfoを保存情報に変換する
        /// </summary>
        /// <param name="elpSettingInfo"></param>
        /// <returns></returns>
        public static RestoreInfo ELPSettingInfoToRestoreInfo(ELPSettingInfo elpSettingInfo)
        {
            // Record named ELESettingInfo at version 1.0. Each key below must match the key read
            // in RestoreELPSettingInfo; otherwise, on load, that property gets the second argument
            // given there.
            RestoreInfo info = new RestoreInfo("ELESettingInfo", 1, 0);

            // Values keep their runtime types. Enum-typed settings go through the enum branch of
            // RestoreInfoToXElement and are saved with their full type name, while ints, doubles,
            // bools and strings take the plain typed branches.
            info.AddValue("SelectedPreviewOrder", elpSettingInfo.SelectedPreviewOrder);
            info.AddValue("SelectedDuplex", elpSettingInfo.SelectedDuplex);
            info.AddValue("SelectedGutterEdge", elpSettingInfo.SelectedGutterEdge);
            info.AddValue("PixelGutter", elpSettingInfo.PixelGutter);
            info.AddValue("PosterSplitRowCount", elpSettingInfo.PosterSplitRowCount);
            info.AddValue("PosterSplitColumnCount", elpSettingInfo.PosterSplitColumnCount);
            info.AddValue("PosterTotalSizeWidth", elpSettingInfo.PosterTotalSizeWidth);
            info.AddValue("PosterTotalSizeHeight", elpSettingInfo.PosterTotalSizeHeight);
            info.AddValue("SelectedGlue", elpSettingInfo.SelectedGlue);
            info.AddValue("UseGapQuantity", elpSettingInfo.UseGapQuantity);
            info.AddValue("PixelGlueWidth", elpSettingInfo.PixelGlueWidth);
            info.AddValue("PixelGapQuantity", elpSettingInfo.PixelGapQuantity);
            info.AddValue("MicrometerCustomWidth", elpSettingInfo.MicrometerCustomWidth);
            info.AddValue("MicrometerCustomLength", elpSettingInfo.MicrometerCustomLength);
            info.AddValue("SelectedNin1Mode", elpSettingInfo.SelectedNin1Mode);
            info.AddValue("SelectedNin1PageOrder", elpSettingInfo.SelectedNin1PageOrder);
            info.AddValue("SelectedNin1FrameBorder", elpSettingInfo.SelectedNin1FrameBorder);
            info.AddValue("SelectedFrameBorder", elpSettingInfo.SelectedFrameBorder);
            info.AddValue("SelectedPrintGuide", elpSettingInfo.SelectedPrintGuide);
            info.AddValue("PrintRange", elpSettingInfo.PrintRange);
            info.AddValue("PrintRangeText", elpSettingInfo.PrintRangeText);
            info.AddValue("IsPrintEmptyPage", elpSettingInfo.IsPrintEmptyPage);

            return info;
        }

        /// <summary>
        /// ALMSettingInfoを保存情報に変換する
        /// </summary>
        /// <param name="almSettingInfo"></param>
        /// <returns></returns>
        public static RestoreInfo ALMSettingInfoToRestoreInfo(ALM.ALMSettingInfo almSettingInfo)
        {
            // Record named ELEALMSettingInfo at version 1.0, holding four flags. Its keys must
            // mirror those read in RestoreALMSettingInfo.
            RestoreInfo info = new RestoreInfo("ELEALMSettingInfo", 1, 0);
            
            info.AddValue("FreeLayoutPageAdded", almSettingInfo.FreeLayoutPageAdded);
            info.AddValue("FreeLayoutPageDeleted", almSettingInfo.FreeLayoutPageDeleted);
            info.AddValue("PictureDocumentWhitePageAdded", almSettingInfo.PictureDocumentWhitePageAdded);
            info.AddValue("PosterObjectMoved", almSettingInfo.PosterObjectMoved);

            return info;
        }

        /// <summary>
        /// ELPSettingInfoを保存情報から復元する
        /// </summary>
        /// <param name="info"></param>
        /// <param name="elpSettingInfo"></param>
        public static void RestoreELPSettingInfo(RestoreInfo info, ref ELPSettingInfo elpSettingInfo)
        {
            // Every property is assigned here. A key missing from an older file therefore sets its
            // property to the literal given in that call, rather than keeping the property's
            // previous value.
            elpSettingInfo.SelectedPreviewOrder = info.GetValue<PreviewOrderType>("SelectedPreviewOrder", PreviewOrderType.ZOrder);
            elpSettingInfo.SelectedDuplex = info.GetValue<Duplex>("SelectedDuplex", Duplex.CobOn);
            elpSettingInfo.SelectedGutterEdge = info.GetValue<GutterEdge>("SelectedGutterEdge", GutterEdge.CobTop);
            elpSettingInfo.PixelGutter = info.GetValue<double>("PixelGutter", 0);
            elpSettingInfo.PosterSplitRowCount = info.GetValue<int>("PosterSplitRowCount", 0);
            elpSettingInfo.PosterSplitColumnCount = info.GetValue<int>("PosterSplitColumnCount", 0);
            elpSettingInfo.PosterTotalSizeWidth = info.GetValue<double>("PosterTotalSizeWidth", 0);
            elpSettingInfo.PosterTotalSizeHeight = info.GetValue<double>("PosterTotalSizeHeight", 0);
            elpSettingInfo.SelectedGlue = info.GetValue<Glue>("SelectedGlue", Glue.CobOff);
            elpSettingInfo.UseGapQuantity = info.GetValue<bool>("UseGapQuantity", false);
            elpSettingInfo.PixelGlueWidth = info.GetValue<double>("PixelGlueWidth", 0);
            elpSettingInfo.PixelGapQuantity = info.GetValue<double>("PixelGapQuantity", 0);
            elpSettingInfo.MicrometerCustomWidth = info.GetValue<double>("MicrometerCustomWidth", 0);
            elpSettingInfo.MicrometerCustomLength = info.GetValue<double>("MicrometerCustomLength", 0);
            elpSettingInfo.SelectedNin1Mode = info.GetValue<Nin1Mode>("SelectedNin1Mode", Nin1Mode.CobOff);
            elpSettingInfo.SelectedNin1PageOrder = info.GetValue<Nin1PageOrder>("SelectedNin1PageOrder", Nin1PageOrder.CobL2R);
            elpSettingInfo.SelectedNin1FrameBorder = info.GetValue<Nin1FrameBorder>("SelectedNin1FrameBorder", Nin1FrameBorder.CobOff);
            elpSettingInfo.SelectedFrameBorder = info.GetValue<FrameBorder>("SelectedFrameBorder", FrameBorder.CobNo);
            elpSettingInfo.SelectedPrintGuide = info.GetValue<PrintGuide>("SelectedPrintGuide", PrintGuide.CobOn);
            elpSettingInfo.PrintRange = info.GetValue<PrintRangeTypes>("PrintRange", PrintRangeTypes.PrintAll);
            elpSettingInfo.PrintRangeText = info.GetValue<string>("PrintRangeText", null);
            elpSettingInfo.IsPrintEmptyPage = info.GetValue<bool>("IsPrintEmptyPage", false);
        }

        /// <summary>
        /// ALMSettingInfoを保存情報から復元する
        /// </summary>
        /// <param name="info"></param>
        /// <param name="almSettingInfo"></param>
        public static void RestoreALMSettingInfo(RestoreInfo info, ref ALM.ALMSettingInfo almSettingInfo)
        {
            // As with the ELP settings, each flag whose key is missing becomes false rather than
            // keeping its current value.
            almSettingInfo.FreeLayoutPageAdded = info.GetValue<bool>("FreeLayoutPageAdded", false);
            almSettingInfo.FreeLayoutPageDeleted = info.GetValue<bool>("FreeLayoutPageDeleted", false);
            almSettingInfo.PictureDocumentWhitePageAdded = info.GetValue<bool>("PictureDocumentWhitePageAdded", false);
            almSettingInfo.PosterObjectMoved = info.GetValue<bool>("PosterObjectMoved", false);
        }

        /// <summary>
        /// cppt情報を保存情報に変換する
        /// </summary>
        /// <param name="cppt"></param>
        /// <returns></returns>
        public static RestoreInfo CpptToRestoreInfo(CanonPrintingPrintTicket cppt)
        {
            // Snapshots thirteen print ticket features. Selected option names come from
            // GetCurrentName; media width, media height and copy count come from
            // GetParameterValue. The keys are the CPPTDefine constants themselves, so RestoreCppt
            // must read with the same constants.
            RestoreInfo info = new RestoreInfo("ELECpptInfo", 1, 0);
            info.AddValue(CPPTDefine.PAGE_MEDIA_TYPE, CpptOperations.GetCurrentName(cppt, CPPTDefine.PAGE_MEDIA_TYPE));
            info.AddValue(CPPTDefine.PAGE_MEDIA_SIZE, CpptOperations.GetCurrentName(cppt, CPPTDefine.PAGE_MEDIA_SIZE));
            info.AddValue(CPPTDefine.PAGE_MEDIA_SIZE_WIDTH, CpptOperations.GetParameterValue(cppt, CPPTDefine.PAGE_MEDIA_SIZE_WIDTH));
            info.AddValue(CPPTDefine.PAGE_MEDIA_SIZE_HEIGHT, CpptOperations.GetParameterValue(cppt, CPPTDefine.PAGE_MEDIA_SIZE_HEIGHT));
            info.AddValue(CPPTDefine.PAGE_ORIENTATION, CpptOperations.GetCurrentName(cppt, CPPTDefine.PAGE_ORIENTATION));
            info.AddValue(CPPTDefine.PAGE_BORDERLESS, CpptOperations.GetCurrentName(cppt, CPPTDefine.PAGE_BORDERLESS));
            info.AddValue(CPPTDefine.PAGE_OUTPUT_COLOR, CpptOperations.GetCurrentName(cppt, CPPTDefine.PAGE_OUTPUT_COLOR));
            info.AddValue(CPPTDefine.PAGE_OUTPUT_QUALITY, CpptOperations.GetCurrentName(cppt, CPPTDefine.PAGE_OUTPUT_QUALITY));
            info.AddValue(CPPTDefine.JOB_INPUT_BIN, CpptOperations.GetCurrentName(cppt, CPPTDefine.JOB_INPUT_BIN));
            info.AddValue(CPPTDefine.DOCUMENT_COLLATE, CpptOperations.GetCurrentName(cppt, CPPTDefine.DOCUMENT_COLLATE));
            info.AddValue(CPPTDefine.JOB_COPIES_ALL_DOCUMENTS, CpptOperations.GetParameterValue(cppt, CPPTDefine.JOB_COPIES_ALL_DOCUMENTS));
            info.AddValue(CPPTDefine.DUPLEX_ALL_DOCUMENTS, CpptOperations.GetCurrentName(cppt, CPPTDefine.DUPLEX_ALL_DOCUMENTS));
            info.AddValue(CPPTDefine.BIND_ALL_DOCUMENTS, CpptOperations.GetCurrentName(cppt, CPPTDefine.BIND_ALL_DOCUMENTS));

            return info;
        }

        /// <summary>
        /// cpptへの情報適用
        /// </summary>
        /// <param name="info"></param>
        /// <param name="cppt"></param>
        public static void RestoreCppt(RestoreInfo info, ref CanonPrintingPrintTicket cppt)
        {
            // Applies the options in the same order they were saved. Select options are read back
            // as strings, and the width, height and copy parameters as ints, with null or 0 when a
            // key is missing. Only the final call passes true as its last argument; all earlier
            // calls pass false.
            CpptOperations.SetElementSelectOption(cppt, CPPTDefine.PAGE_MEDIA_TYPE, null, info.GetValue<string>(CPPTDefine.PAGE_MEDIA_TYPE, null), false);
            CpptOperations.SetElementSelectOption(cppt, CPPTDefine.PAGE_MEDIA_SIZE, null, info.GetValue<string>(CPPTDefine.PAGE_MEDIA_SIZE, null), false);
            CpptOperations.SetElementProperty(cppt, CPPTDefine.PAGE_MEDIA_SIZE_WIDTH, info.GetValue<int>(CPPTDefine.PAGE_MEDIA_SIZE_WIDTH, 0), false);
            CpptOperations.SetElementProperty(cppt, CPPTDefine.PAGE_MEDIA_SIZE_HEIGHT, info.GetValue<int>(CPPTDefine.PAGE_MEDIA_SIZE_HEIGHT, 0), false);
            CpptOperations.SetElementSelectOption(cppt, CPPTDefine.PAGE_ORIENTATION, null, info.GetValue<string>(CPPTDefine.PAGE_ORIENTATION, null), false);
            CpptOperations.SetElementSelectOption(cppt, CPPTDefine.PAGE_BORDERLESS, null, info.GetValue<string>(CPPTDefine.PAGE_BORDERLESS, null), false);
            CpptOperations.SetElementSelectOption(cppt, CPPTDefine.PAGE_OUTPUT_COLOR, null, info.GetValue<string>(CPPTDefine.PAGE_OUTPUT_COLOR, null), false);
            CpptOperations.SetElementSelectOption(cppt, CPPTDefine.PAGE_OUTPUT_QUALITY, null, info.GetValue<string>(CPPTDefine.PAGE_OUTPUT_QUALITY, null), false);
            CpptOperations.SetElementSelectOption(cppt, CPPTDefine.JOB_INPUT_BIN, null, info.GetValue<string>(CPPTDefine.JOB_INPUT_BIN, null), false);
            CpptOperations.SetElementSelectOption(cppt, CPPTDefine.DOCUMENT_COLLATE, null, info.GetValue<string>(CPPTDefine.DOCUMENT_COLLATE, null), false);
            CpptOperations.SetElementProperty(cppt, CPPTDefine.JOB_COPIES_ALL_DOCUMENTS, info.GetValue<int>(CPPTDefine.JOB_COPIES_ALL_DOCUMENTS, 0), false);
            CpptOperations.SetElementSelectOption(cppt, CPPTDefine.DUPLEX_ALL_DOCUMENTS, null, info.GetValue<string>(CPPTDefine.DUPLEX_ALL_DOCUMENTS, null), false);
            CpptOperations.SetElementSelectOption(cppt, CPPTDefine.BIND_ALL_DOCUMENTS, null, info.GetValue<string>(CPPTDefine.BIND_ALL_DOCUMENTS, null), true);
        }

        /// <summary>
        /// XmlNodeをRestoreInfoに変換する
        /// </summary>
        /// <param name="node"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="majorVersion"></param>
        /// <param name="minorVersion"></param>
        /// <param name="correctRestoreInfo"></param>
        /// <returns></returns>
        private static RestoreInfo XmlNodeToRestoreInfo(
            XmlNode node, CancellationToken cancellationToken,
            int? majorVersion, int? minorVersion,
            CorrectRestoreInfoDelegate correctRestoreInfo)
        {
            // Explicit version numbers take precedence. When they are null, the node's own
            // MajorVersion and MinorVersion attributes are parsed, and only the root element is
            // written with those attributes.
            int major = (majorVersion != null ? (int)majorVersion : StringToInt(
                node.Attributes[ATT_MAJOR_VERSION].Value));
            int minor = (minorVersion != null ? (int)minorVersion : StringToInt(
                node.Attributes[ATT_MINOR_VERSION].Value));
            RestoreInfo info = new RestoreInfo(node.Name, major, minor);

            // Each child element is one key/value pair, named by the element and typed by its Type
            // attribute.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                // On cancellation the loop stops, and the partly filled info still goes through
                // correction and is returned.
                if (cancellationToken.IsCancellationRequested == true)
                {
                    break;
                }

                object value = null;
                // A Type value that matches no case leaves value null, and the key is still added
                // with null.
                switch (childNode.Attributes[ATT_TYPE].Value)
                {
                    case TYPE_TIME:
                        // The commas that DateTimeToString places between fields are removed. The
                        // remaining digits are parsed with DirectoryDefine.FORMAT_DATETIME under
                        // the invariant culture, so the written layout and that format must agree,
                        // or ParseExact throws.
                        value = DateTime.ParseExact(childNode.InnerText.ToString().Replace(",", ""),
                            DirectoryDefine.FORMAT_DATETIME, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None);
                        break;
                    case TYPE_STRING:
                        value = childNode.InnerText;
                        break;
                    case TYPE_BOOL:
                        value = StringToBool(childNode.InnerText);
                        break;
                    case TYPE_INT:
                        value = StringToInt(childNode.InnerText);
                        break;
                    case TYPE_DOUBLE:
                        value = StringToDouble(childNode.InnerText);
                        break;
                    case TYPE_TRANSFORM:
                        value = StringToTransform(childNode.InnerText);
                        break;
                    case TYPE_RECT:
                        value = StringToRect(childNode.InnerText);
                        break;
                    case TYPE_THICKNESS:
                        value = StringToThickness(childNode.InnerText);
                        break;
                    case TYPE_DIRECTION_VALUE_DOUBLE:
                        value = StringToDirectionDouble(childNode.InnerText);
                        break;
                    case TYPE_POINT_ARRAY:
                        value = StringToPointArray(childNode.InnerText);
                        break;
                    case TYPE_ENUM:
                        // TypeDetail holds the enum's full type name as written by EnumToXElement.
                        // A type that cannot be resolved, or a member name that cannot be parsed,
                        // yields null rather than an error.
                        value = StringToEnum(childNode.InnerText, childNode.Attributes[ATT_TYPE_DETAIL].Value);
                        break;
                    case TYPE_RESTOREBLE_COLLECTION:
                        // Child records of a collection inherit this record's version numbers,
                        // because non-root elements are written without version attributes.
                        value = XmlNodeToRestorableCollection(childNode, info.MajorVersion, info.MinorVersion, cancellationToken, correctRestoreInfo);
                        break;
                }

                // Every child element adds an entry, including those whose value ended up null
                // because of an unknown Type or an unresolvable enum.
                info.AddValue(childNode.Name, value);
            }

            // The correction callback runs on every record, nested ones included, after that
            // record's values are loaded. Trace for root, then collection, then page: the page
            // record is corrected, then the page object is built, and only after all children does
            // the root get corrected.
            if (correctRestoreInfo != null)
            {
                correctRestoreInfo(ref info);
            }

            return info;
        }

        /// <summary>
        /// RestoreInfo->XElement変換処理
        /// </summary>
        /// <param name="info"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="isRoot"></param>
        /// <returns></returns>
        private static XElement RestoreInfoToXElement(RestoreInfo info, CancellationToken cancellationToken, bool isRoot = false)
        {
            // Only the root carries version attributes. Nested records omit them and receive the
            // root's numbers when read.
            XElement xNode = null;
            if (isRoot == true)
            {
                xNode = new XElement(info.Name, new object[] {
                    new XAttribute(ATT_MAJOR_VERSION, info.MajorVersion),
                    new XAttribute(ATT_MINOR_VERSION, info.MinorVersion)});
            }
            else
            {
                xNode = new XElement(info.Name);
            }

            // Each value becomes a child element whose text is the converted value and whose Type
            // attribute names the converter that reads it back.
            foreach (var pair in info.GetValuesTable())
            {
                if (cancellationToken.IsCancellationRequested == true)
                {
                    break;
                }

                string type = null;
                string value = null;
                var infoValue = pair.Value;
                // A null value writes no element at all, so on load that key is absent rather than
                // present with null.
                if (infoValue != null)
                {
                    switch (infoValue)
                    {
                        case string v2:
                            {
                                type = TYPE_STRING;
                                value = v2;
                                break;
                            }
                        case int v0:
                            {
                                type = TYPE_INT;
                                value = IntToString(v0);
                                break;
                            }
                        case double v1:
                            {
                                type = TYPE_DOUBLE;
                                value = DoubleToString(v1);
                                break;
                            }
                        case bool v3:
                            {
                                type = TYPE_BOOL;
                                value = BoolToString(v3);
                                break;
                            }

                        case DateTime v4:
                            {
                                type = TYPE_TIME;
                                value = DateTimeToString(v4);
                                break;
                            }
                        case Transform v5:
                            {
                                type = TYPE_TRANSFORM;
                                value = TransformToString(v5);
                                break;
                            }
                        case Rect v6:
                            {
                                type = TYPE_RECT;
                                value = RectToString(v6);
                                break;
                            }
                        case Thickness v7:
                            {
                                type = TYPE_THICKNESS;
                                value = ThicknessToString(v7);
                                break;
                            }
                        case DirectionValue<double> v8:
                            {
                                type = TYPE_DIRECTION_VALUE_DOUBLE;
                                value = DirectionDoubleToString(v8);
                                break;
                            }
                        case System.Windows.Point[] v9:
                            {
                                type = TYPE_POINT_ARRAY;
                                value = PointArrayToString(v9);
                                break;
                            }
                        case Enum v10:
                            {
                                // Enum values need an extra TypeDetail attribute, so a finished
                                // element is added here. The type and value locals stay null, so
                                // the generic add below is skipped.
                                xNode.Add(EnumToXElement(pair.Key, v10));
                                break;
                            }
                        case IEnumerable<IRestorable> v11:
                            {
                                // A collection becomes a container element whose children are the
                                // items' own records, written recursively.
                                xNode.Add(RestorableCollectionToXElement(
                                    pair.Key, v11, cancellationToken));
                                break;
                            }
                        default:
                            {
                                // Any other value type stops the whole save with an exception
                                // naming the record, key, value and runtime type. Nothing is
                                // written, because WriteXmlFile saves only after the tree has been
                                // built.
                                throw new Exception(string.Format(
                                    "undefined type {0} > {1}:{2}({3})", info.Name, pair.Key, pair.Value,
                                    pair.Value.GetType().FullName));
                            }
                    }
                }

                if (value != null && type != null)
                {
                    // For example, an int setting PosterSplitRowCount holding 2 becomes an element
                    // of that name with text 2 and Type int. Entries already added inside the
                    // switch, and null values, reach here with type or value still null and add
                    // nothing.
                    xNode.Add(new XElement(pair.Key, value, new XAttribute(ATT_TYPE, type)));
                }
            }

            return xNode;
        }

        /// <summary>
        /// string->bool
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static bool StringToBool(string value)
        {
            // Convert.ToBoolean accepts True and False in any letter case and throws for other
            // text. A null string gives false.
            return Convert.ToBoolean(value);
        }

        /// <summary>
        /// bool->string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string BoolToString(bool value)
        {
            // Writes True or False, which StringToBool reads back.
            return value.ToString();
        }

        /// <summary>
        /// string->int
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static int StringToInt(string value)
        {
            // Parses with the current culture. A null string gives 0, and non-numeric text throws
            // FormatException.
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// int->string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string IntToString(int value)
        {
            // Formats with the current culture, the same culture StringToInt parses with.
            return value.ToString();
        }

        /// <summary>
        /// DateTime->string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string DateTimeToString(DateTime value)
        {
            // Writes the fields separated by commas, so a time of 14:05:09 ends in ",14,05,09". On
            // load, XmlNodeToRestoreInfo removes the commas before parsing.
            return Convert.ToString(value.ToString("yyyy,MM,dd,HH,mm,ss", DateTimeFormatInfo.InvariantInfo));
        }

        /// <summary>
        /// string->double
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static double StringToDouble(string value)
        {
            // Uses the invariant culture, so a file written on a machine with a comma decimal mark
            // still reads back: "30.5" parses as 30.5 everywhere.
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// double->string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string DoubleToString(double value)
        {
            // Invariant formatting keeps the period as the decimal mark, so it never collides with
            // VALUE_SEPARATOR_CHAR.
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// string[]->double Enumerable
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static IEnumerable<double> StringToDoubleEnumerable(string value)
        {
            return value.Split(VALUE_SEPARATOR_CHAR).Select(v => StringToDouble(v));
        }

        /// <summary>
        /// doubleEnumerable->string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string DoubleEnumerableToString(IEnumerable<double> value)
        {
            // Joins the invariant-culture texts with commas. An empty sequence gives an empty
            // string.
            return string.Join(VALUE_SEPARATOR_CHAR.ToString(), value.Select(v => DoubleToString(v)));
        }

        /// <summary>
        /// string->Transform
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static Transform StringToTransform(string value)
        {
            // Empty text stands for a null transform, matching what TransformToString writes for
            // null.
            if (string.IsNullOrEmpty(value) == true)
            {
                return null;
            }

            // Parsing runs on the calling thread, and only construction of the MatrixTransform
            // goes through the dispatcher helper. Fewer than six numbers make the indexing throw,
            // and extra numbers are ignored.
            var values = StringToDoubleEnumerable(value).ToArray();
            return CreateObjectOnMainThread(() =>
            {
                return new MatrixTransform(values[TRANSFORM_MATRIX_INDEX_M11],
                    values[TRANSFORM_MATRIX_INDEX_M12], values[TRANSFORM_MATRIX_INDEX_M21],
                    values[TRANSFORM_MATRIX_INDEX_M22], values[TRANSFORM_MATRIX_INDEX_OFFSET_X],
                     values[TRANSFORM_MATRIX_INDEX_OFFSET_Y]);
            });
        }

        /// <summary>
        /// Transform->string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string TransformToString(Transform value)
        {
            // Null is written as empty text, which StringToTransform reads back as null.
            if (value == null)
            {
                return string.Empty;
            }

            // Transform.Value is read through the dispatcher helper because a WPF Transform
            // belongs to the thread that created it. Only the six plain doubles come back, in the
            // order of the TRANSFORM_MATRIX_INDEX constants.
            return DoubleEnumerableToString(CreateObjectOnMainThread(() =>
            {
                return new double[]{ value.Value.M11, value.Value.M12,
                    value.Value.M21, value.Value.M22, value.Value.OffsetX, value.Value.OffsetY };
            }));
        }

        /// <summary>
        /// string->Rect
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static System.Windows.Rect StringToRect(string value)
        {
            // Empty text gives a default Rect, which has zero size at the origin.
            if (string.IsNullOrEmpty(value) == true)
            {
                return new System.Windows.Rect();
            }

            // Needs at least four numbers, and extra numbers are ignored. A negative width or
            // height makes the Rect constructor throw ArgumentException.
            var values = StringToDoubleEnumerable(value).ToArray();
            return new System.Windows.Rect(values[RECT_INDEX_X], values[RECT_INDEX_Y],
                values[RECT_INDEX_WIDTH], values[RECT_INDEX_HEIGHT]);
        }

        /// <summary>
        /// Rect->string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static String RectToString(System.Windows.Rect value)
        {
            // Writes X, Y, Width and Height in the index order that StringToRect reads.
            return DoubleEnumerableToString(
                new double[] { value.X, value.Y, value.Width, value.Height });
        }

        /// <summary>
        /// string->System.Windows.Thickness
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static System.Windows.Thickness StringToThickness(string value)
        {
            // Empty text gives a Thickness of zero on every side.
            if (string.IsNullOrEmpty(value) == true)
            {
                return new System.Windows.Thickness();
            }

            // The first four numbers map to left, top, right and bottom. Fewer than four make the
            // indexing throw.
            var values = StringToDoubleEnumerable(value).ToArray();
            return new System.Windows.Thickness(values[THICKNESS_INDEX_LEFT], values[THICKNESS_INDEX_TOP],
                values[THICKNESS_INDEX_RIGHT], values[THICKNESS_INDEX_BOTTOM]);
        }

        /// <summary>
        /// System.Windows.Thickness->string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static String ThicknessToString(System.Windows.Thickness value)
        {
            // Writes the sides in the same left, top, right, bottom order that StringToThickness
            // reads.
            return DoubleEnumerableToString(
                new double[] { value.Left, value.Top, value.Right, value.Bottom });
        }

        /// <summary>
        /// string->DirectionValue
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static DirectionValue<double> StringToDirectionDouble(string value)
        {
            // Empty text gives null, mirroring the empty output DirectionDoubleToString produces
            // for null.
            if (string.IsNullOrEmpty(value) == true)
            {
                return null;
            }

            // Expects two numbers: the first becomes the X value and the second the Y value.
            var values = StringToDoubleEnumerable(value).ToArray();
            return new DirectionValue<double>(values[DIRECTION_INDEX_X], values[DIRECTION_INDEX_Y]);
        }

        /// <summary>
        /// DirectionValue->string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static String DirectionDoubleToString(DirectionValue<double> value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // An X of 2.5 and a Y of 4 are written as "2.5,4".
            return DoubleEnumerableToString(new double[] { value.XDirValue, value.YDirValue });
        }

        /// <summary>
        /// string->Point[]
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static System.Windows.Point[] StringToPointArray(string value)
        {
            // Empty text gives an empty array, not null, so a null array saved as empty text comes
            // back with zero length.
            if (string.IsNullOrEmpty(value) == true)
            {
                return new System.Windows.Point[0];
            }

            var values = StringToDoubleEnumerable(value).ToArray();
            // Numbers are consumed as X,Y pairs, and with an odd count the last number is dropped.
            // Trace for "1,2,3,4,5": five numbers give an array of 5/2 = 2 points. The loop runs
            // for i = 0 and i = 1, since indexes 1 and 3 are below 5, and stops at i = 2, leaving
            // (1,2) and (3,4).
            var arr = new System.Windows.Point[values.Length / 2];
            for (int i = 0; ((2 * i) + 1) < values.Length; i++)
            {
                arr[i] = new System.Windows.Point(values[(2 * i) + 0], values[(2 * i) + 1]);
            }

            return arr;
        }

        /// <summary>
        /// Point[]->string
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static String PointArrayToString(System.Windows.Point[] value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // Flattens the points as X then Y, so {(1,2),(3,4)} becomes "1,2,3,4".
            List<double> vList = new List<double>();
            foreach (var val in value)
            {
                vList.Add(val.X);
                vList.Add(val.Y);
            }

            return DoubleEnumerableToString(vList);
        }

        /// <summary>
        /// XmlNode(collection)->IRestorable[]
        /// </summary>
        /// <param name="node"></param>
        /// <param name="majorVersion"></param>
        /// <param name="minorVersion"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private static IEnumerable<IRestorable> XmlNodeToRestorableCollection(
            XmlNode node, int majorVersion, int minorVersion, CancellationToken cancellationToken,
            CorrectRestoreInfoDelegate correctRestoreInfo)
        {
            // Each child element is one nested record without its own version attributes, so the
            // parent's version numbers are passed in.
            var restorables = new List<IRestorable>();
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (cancellationToken.IsCancellationRequested == true)
                {
                    break;
                }

                RestoreInfo info = null;
                try
                {
                    // Each nested record is converted and corrected, then handed to RestoreObject.
                    // Names that RestoreObject does not know give null and are left out of the
                    // list.
                    info = XmlNodeToRestoreInfo(childNode, cancellationToken, majorVersion, minorVersion, correctRestoreInfo);
                    var restorable = RestoreObject(info);
                    if (restorable != null)
                    {
                        restorables.Add(restorable);
                    }
                }
                catch (Exception)
                {
                    // If a failure comes after the record was built, that record is disposed
                    // before rethrowing. Objects already added to restorables are left as they
                    // are.
                    if (info != null)
                    {
                        info.Dispose();
                        info = null;
                    }

                    throw;
                }
            }

            // Cancellation ends the loop early, and the items built so far are returned.
            return restorables;
        }

        /// <summary>
        /// IRestorable[]->XmlNode(Collection)
        /// </summary>
        /// <param name="name"></param>
        /// <param name="collection"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        private static XElement RestorableCollectionToXElement(
            string name, IEnumerable<IRestorable> collection, CancellationToken cancellationToken)
        {
            // The container element carries only the Type tag. Its children are the item records,
            // each named after its RestoreInfo and written without version attributes.
            XElement xNode = new XElement(
                 name, new XAttribute(ATT_TYPE, TYPE_RESTOREBLE_COLLECTION));
            foreach (var restorable in collection)
            {
                if (cancellationToken.IsCancellationRequested == true)
                {
                    break;
                }

                // GetRestoreInfo is called through CreateObjectOnMainThread, so each item's state
                // is read through the dispatcher helper, mirroring how objects are created on
                // load.
                var info = CreateObjectOnMainThread(() =>
                {
                    return restorable.GetRestoreInfo();
                });

                // Items can themselves hold collections, which produces nested elements of any
                // depth. The same cancellation token stops every level.
                xNode.Add(RestoreInfoToXElement(info, cancellationToken, false));
            }

            return xNode;
        }

        /// <summary>
        /// string->Enum
        /// </summary>
        /// <param name="value"></param>
        /// <param name="enumName"></param>
        /// <returns></returns>
        private static object StringToEnum(string value, string enumName)
        {
            // Type.GetType with a name that is not assembly-qualified finds only types in the
            // calling assembly or mscorlib, and returns null otherwise. Enum.Parse is
            // case-sensitive and also accepts numeric text; any failure returns null.
            object retObj = null;
            try
            {
                Type enumType = Type.GetType(enumName);
                if (enumType == null)
                {
                    return null;
                }
                retObj = Enum.Parse(enumType, value);
            }
            catch (Exception)
            {
                return null;
            }

            return retObj;
        }

        /// <summary>
        /// Enum->XElement
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private static XElement EnumToXElement(string name, Enum value)
        {
            // Enum.ToString writes the member name. A combination of flags is written as
            // comma-separated names, and a value with no named member is written as its number;
            // Enum.Parse accepts both forms back.
            return new XElement(name, value.ToString(),
                new XAttribute(ATT_TYPE, TYPE_ENUM), new XAttribute(ATT_TYPE_DETAIL, value.GetType().FullName));
        }

        /// <summary>
        /// メインスレッドのディスパッチャー呼出し
        /// 一般的にWPFオブジェクト生成、取得を呼出し
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="createObjectFunc"></param>
        /// <returns></returns>
        private static T CreateObjectOnMainThread<T>(Func<T> createObjectFunc)
        {
            // Starts at default(T). The delegate assigns retValue inside the dispatcher call, and
            // the value is read after InvokeCurrentDispatcher returns.
            T retValue = default(T);

            DispatcherUtil.InvokeCurrentDispatcher(() =>
            {
                retValue = createObjectFunc();
            });

            return retValue;
        }

        /// <summary>
        /// Signature of the hook passed to ReadXmlFile. It receives each loaded record by
        /// reference, so it can edit the record or replace it with another RestoreInfo before the
        /// record is used or returned.
        /// </summary>
        public delegate void CorrectRestoreInfoDelegate(ref RestoreInfo info);
	}
}
