/*
 * Represents one saved favourite: its name, printer and model, mode, the tool's ELPSettingInfo,
 * the driver print ticket as XML, and a set of driver options kept as strings. It controls its own
 * binary serialization through ISerializable. It writes named values together with a version
 * number, encrypts the ticket XML with Cipher, and reads the version back to decide which
 * later-added values exist. The live ticket object is never persisted; TryChangeCppt rebuilds it
 * from a print queue and reapplies the stored XML. The copy constructor makes a new ELPSettingInfo
 * but shares the ticket object.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using Elp.Util;
using Elp.Common;
using Elp.Defines;
using System.Xml.Serialization;
using Canon.IJ.PrinterExtensionLibrary;
using Elp.Config.FileIO;

namespace Elp.Config
{
    [Serializable()]
    public class FavoriteInfo : BindableBase, ISerializable
    {
        //シリアライズバージョン管理
        static readonly int FAVORITE_CURRENT_VERSION = 2;
        /// <summary>
        /// New objects carry the current version, while a loaded object keeps the version it was
        /// saved with.
        /// </summary>
        public int CreateVersion { get; private set; } = FAVORITE_CURRENT_VERSION;
        
        private string favoriteSettingName;
        public string FavoriteSettingName
        {
            get { return this.favoriteSettingName; }
            set 
            {
                this.favoriteSettingName = value;
                this.NotifyPropertyChanged("FavoriteSettingName");
            }
        }

        private EnumModeType enumModeType;
        public EnumModeType EnumModeType
        {
            get { return this.enumModeType; }
            set 
            {
                this.enumModeType = value;
                this.NotifyPropertyChanged("EnumModeType");
            }
        }

        private string printerName;
        public string PrinterName
        {
            get { return printerName; }
            set
            {
                printerName = value;
                this.NotifyPropertyChanged("PrinterName");
            }
        }

        private string printerModelName; // 2.0追加
        public string PrinterModelName
        {
            get { return printerModelName; }
            set
            {
                this.printerModelName = value;
                this.NotifyPropertyChanged("PrinterModelName");
            }
        }

        public string ModeName { get; set; } = string.Empty;

        private ELPSettingInfo elpSettingInfo;
        public ELPSettingInfo ELPSettingInfo
        {
            get { return elpSettingInfo; }
            set
            {
                this.elpSettingInfo = value;
                this.NotifyPropertyChanged("ELPSettingInfo");
            }
        }

        public string CpptXml { get; set; }

        /// <summary>
        /// The ticket is excluded from XML serialization and never written by GetObjectData, so
        /// after any load it is null until TryChangeCppt creates it.
        /// </summary>
        [XmlIgnore]
        [CLSCompliant(false)]
        public CanonPrintingPrintTicket Cppt { get; private set; }

        /// <summary>
        /// If there is no ticket, this looks up the queue whose Name equals printerName exactly
        /// (ordinal, case-sensitive) and builds a ticket from that queue's default ticket. When no
        /// queue matches, it returns false and Cppt stays null. When a ticket already exists,
        /// printerName is ignored. An existing ticket then gets CpptXml applied, validated and, if
        /// validation returned a ticket, committed.
        /// </summary>
        public bool TryChangeCppt(string printerName)
        {
            bool isSuccess = true;
            if (null == this.Cppt)
            {
                var queue = PrintSettingInfo.GetPrintQueues().FirstOrDefault(q => q.Name.Equals(printerName));
                if (null == queue)
                {
                    isSuccess = false;
                }
                else
                {
                    this.Cppt = new CanonPrintingPrintTicket(queue.DefaultPrintTicket, queue);
                }
            }

            if (null != Cppt)
            {
                Cppt.CurrentPrintTicketXml = this.CpptXml;

                System.Printing.PrintTicket returnTicket = Cppt.Validate();

                // Validate may return null; then nothing is committed, but the method still
                // reports success.
                if (null != returnTicket)
                {
                    Cppt.Commit(returnTicket);
                }
            }

            return isSuccess;
        }

        readonly string cipherKey = "Favorite";

        /// <summary>
        /// Writes every value under a name that must match the name read in the protected
        /// constructor, because GetString throws on a missing name. A null info returns without
        /// writing anything.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null) return;

            info.AddValue("CreateVersion", CreateVersion);
            info.AddValue("PrinterName", PrinterName);
            info.AddValue("FavoriteSettingName", FavoriteSettingName);
            info.AddValue("EnumModeType", EnumModeType);
            info.AddValue("ModeName", ModeName);
            info.AddValue("ELPSettingInfo", this.ELPSettingInfo, typeof(ELPSettingInfo));

            // Only the encrypted form of CpptXml goes into the stream; the deserialization
            // constructor decrypts it using the same key field.
            info.AddValue("CpptXml", Cipher.Encryption(CpptXml ?? string.Empty, cipherKey));

            // Serialのための置き換え
            info.AddValue("PageMediaType", PageMediaType);
            info.AddValue("PageSize", PageSize);
            info.AddValue("Orientation", Orientation);
            info.AddValue("PageBorderless", PageBorderless);
            info.AddValue("PosterSplitRowCount", PosterSplitRowCount);
            info.AddValue("PosterSplitColumnCount", PosterSplitColumnCount);
            info.AddValue("GlueWidth", GlueWidth);
            info.AddValue("GapQuantity", GapQuantity);
            info.AddValue("Duplex", Duplex);
            info.AddValue("GutterEdge", this.GutterEdge);
            info.AddValue("Gutter", Gutter);
            info.AddValue("FrameBorder", FrameBorder);
            info.AddValue("Nin1Mode", Nin1Mode);
            info.AddValue("Nin1PageOrder", Nin1PageOrder);
            info.AddValue("Nin1FrameBorder", Nin1FrameBorder);
            info.AddValue("ColorMode", ColorMode);
            info.AddValue("Quality", Quality);
            info.AddValue("JobInputBin", JobInputBin);
            info.AddValue("PrintGuide", PrintGuide);
            info.AddValue("Collate", Collate);
            info.AddValue("CopyCount", CopyCount);

            // The model name is always written, but it is read back only when the stored
            // CreateVersion is 2 or higher.
            info.AddValue("PrinterModelName", PrinterModelName);
        }

        /// <summary>
        /// Field initializers run before this body, so cipherKey is set for decryption and unread
        /// string options start empty. Every name except PrinterModelName must be present, or the
        /// read throws. Values pass through the property setters, so notifications fire as the
        /// favourite loads.
        /// </summary>
        protected FavoriteInfo(SerializationInfo info, StreamingContext context)
        {
            CreateVersion = info.GetInt32("CreateVersion");
            var enInfo = info.GetString("CpptXml");
            CpptXml = Cipher.Decryption(enInfo, cipherKey);
            this.ELPSettingInfo = (ELPSettingInfo)info.GetValue(
                    "ELPSettingInfo", typeof(ELPSettingInfo));
            // EnumModeType was written as the enum and is read back as an int, then cast.
            this.EnumModeType = (EnumModeType)info.GetInt32("EnumModeType");
            this.FavoriteSettingName = info.GetString("FavoriteSettingName");
            this.ModeName = info.GetString("ModeName");
            this.PrinterName = info.GetString("PrinterName");
            this.PageMediaType = info.GetString("PageMediaType");
            this.PageSize = info.GetString("PageSize"); 
            this.Orientation = info.GetString("Orientation"); 
            this.PageBorderless = info.GetString("PageBorderless"); 
            this.PosterSplitRowCount = info.GetString("PosterSplitRowCount");
            this.PosterSplitColumnCount = info.GetString("PosterSplitColumnCount");
            this.GlueWidth = info.GetString("GlueWidth");
            this.GapQuantity = info.GetString("GapQuantity");
            this.Duplex = info.GetString("Duplex");
            this.GutterEdge = info.GetString("GutterEdge");
            this.Gutter = info.GetString("Gutter");
            this.FrameBorder = info.GetString("FrameBorder");
            this.Nin1Mode = info.GetString("Nin1Mode");
            this.Nin1PageOrder = info.GetString("Nin1PageOrder");
            this.Nin1FrameBorder = info.GetString("Nin1FrameBorder");
            this.ColorMode = info.GetString("ColorMode");
            this.Quality = info.GetString("Quality");
            this.JobInputBin = info.GetString("JobInputBin");
            this.PrintGuide = info.GetString("PrintGuide");
            this.Collate = info.GetString("Collate");
            this.CopyCount = info.GetString("CopyCount");

            // Data saved at version 1 has no model name, so the model name stays null for those
            // favourites.
            if (CreateVersion >= 2)
            {
                this.PrinterModelName = info.GetString("PrinterModelName");
            }
        }

        /// <summary>
        /// A new favourite gets a default ELPSettingInfo; the ticket object and its XML stay null,
        /// and the driver options stay empty.
        /// </summary>
        public FavoriteInfo()
        {
            this.ELPSettingInfo = new ELPSettingInfo();
        }

        /// <summary>
        /// ELPSettingInfo is copied into a new instance, but Cppt is assigned by reference. Both
        /// favourites then share one ticket object, and TryChangeCppt on either one changes it for
        /// both.
        /// </summary>
        public FavoriteInfo(FavoriteInfo source)
        {
            CreateVersion = source.CreateVersion;
            this.Cppt = source.Cppt;
            this.CpptXml = source.CpptXml;
            this.ELPSettingInfo = new ELPSettingInfo(source.ELPSettingInfo);
            this.EnumModeType = source.EnumModeType;
            this.FavoriteSettingName = source.FavoriteSettingName;
            this.ModeName = source.ModeName;
            this.PrinterName = source.printerName;
            this.PageMediaType = source.PageMediaType;
            this.PageSize = source.PageSize;
            this.Orientation = source.Orientation;
            this.PageBorderless = source.PageBorderless;
            this.PosterSplitRowCount = source.PosterSplitRowCount;
            this.PosterSplitColumnCount = source.PosterSplitColumnCount;
            this.GlueWidth = source.GlueWidth;
            this.GapQuantity = source.GapQuantity;
            this.Duplex = source.Duplex;
            this.GutterEdge = source.GutterEdge;
            this.Gutter = source.Gutter;
            this.FrameBorder = source.FrameBorder;
            this.Nin1Mode = source.Nin1Mode;
            this.Nin1PageOrder = source.Nin1PageOrder;
            this.Nin1FrameBorder = source.Nin1FrameBorder;
            this.ColorMode = source.ColorMode;
            this.Quality = source.Quality;
            this.JobInputBin = source.JobInputBin;
            this.PrintGuide = source.PrintGuide;
            this.Collate = source.Collate;
            this.CopyCount = source.CopyCount;
            this.Center = source.Center;
            this.WhiteSpace = source.WhiteSpace;
            this.BorderLineType = source.BorderLineType;
            this.PaperSaving = source.PaperSaving;
            this.Glue = source.Glue;

            this.PrinterModelName = source.printerModelName;
        }

        #region ドライバ設定項目

        /// <summary>
        /// Driver options are held as strings and are copied and serialized as they are, with no
        /// parsing in this class.
        /// </summary>
        public string PageBorderless { get; set; } = string.Empty;

        public string Center { get; set; } = string.Empty;

        public string WhiteSpace { get; set; } = string.Empty;

        public string FrameBorder { get; set; } = string.Empty;

        public string GutterEdge { get; set; } = string.Empty;

        public string Duplex { get; set; } = string.Empty;

        public string BorderLineType { get; set; } = string.Empty;

        public string PaperSaving { get; set; } = string.Empty;

        public string GlueWidth { get; set; } = string.Empty;

        public string GapQuantity { get; set; } = string.Empty;

        public string Gutter { get; set; } = string.Empty;

        public string Nin1Mode { get; set; } = string.Empty;

        public string Nin1FrameBorder { get; set; } = string.Empty;

        public string Glue { get; set; } = string.Empty;

        public string PosterSplitRowCount { get; set; } = string.Empty;

        public string PosterSplitColumnCount { get; set; } = string.Empty;

        public string Nin1PageOrder { get; set; } = string.Empty;

        public string PageSize { get; set; } = string.Empty;

        public string Orientation { get; set; } = string.Empty;

        public string Collate { get; set; } = string.Empty;

        public string CopyCount { get; set; } = string.Empty;

        public string PageMediaType { get; set; } = string.Empty;

        public string ColorMode { get; set; } = string.Empty;

        public string Quality { get; set; } = string.Empty;

        public string JobInputBin { get; set; } = string.Empty;

        public string PrintGuide { get; set; } = string.Empty;

        #endregion
    }
}
