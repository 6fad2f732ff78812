/*
 * Holds an ELE file's metadata (versions, printer name, model and margin, mode, XPS files and
 * print pages) and converts it to and from a RestoreInfo. GetRestoreInfo writes the keys under the
 * name "ELEFileInfo" at version 1.0, and the RestoreInfo constructor reads the same keys back,
 * taking the version numbers from the record itself. Two static checks sort a version pair into an
 * incompatible newer or older format.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Elp.Config.FileIO;
using Elp.Defines;
using Elp.Pages;

namespace Elp.Config.ELEFile
{
	/// <summary>ELEファイルのバージョンで挙動分ける処理に使用している</summary>
	public class ELEFileInfo : IRestorable
	{
		/// <summary>非互換の旧バージョンのELEファイルかどうか判定する</summary>
		public bool IsIncompatibleLowerVersion { get; set; }

		/// <summary>メジャーバージョン</summary>
		public int MajorVersion { set; get; }

		/// <summary>マイナーバージョン</summary>
		public int MinorVersion { set; get; }

		/// <summary>プログラムバージョン</summary>
		public string ApplicationVersion { set; get; }

		/// <summary>プリンタ名</summary>
		public string PrinterName { set; get; }

		/// <summary>プリンタモデル名</summary>
		public string PrinterModelName { get; set; }

		/// <summary>プリンタの余白値</summary>
		public Thickness PrinterMargin { get; set; }

		/// <summary>ELEファイルのモードタイプ</summary>
		public EnumModeType EnumModeType { set; get; }
		
		/// <summary>読み込んだXPSファイルの情報を保持する</summary>
		public IList<XPSFile> FileCollection { get; set; }

		/// <summary>印刷ページ保持用</summary>
		public IList<PrintPage> PrintPageCollection { get; set; }
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ELEFileInfo()
			: base()
		{
			// Both collections are non-null after construction, so callers can add to them without
			// checking.
			this.PrintPageCollection = new List<PrintPage>();
			this.FileCollection = new List<XPSFile>();
		}

		/// <summary>
		/// コンストラクタ(復元情報から生成)
		/// </summary>
		public ELEFileInfo(RestoreInfo info)
			: this()
		{
			// The version numbers come from the record's header rather than from stored keys, so
			// they reflect the format of the data being read.
			this.MajorVersion = info.MajorVersion;
			this.MinorVersion = info.MinorVersion;

			// Each default passed here is the property's current value, which is still the type
			// default on a freshly built object: null for the strings and a default Thickness for
			// the margin.
			this.ApplicationVersion = info.GetValue("ApplicationVersion", ApplicationVersion);
			this.PrinterName = info.GetValue("PrinterName", PrinterName);
			this.PrinterModelName = info.GetValue("PrinterModelName", PrinterModelName);
			this.PrinterMargin = info.GetValue("PrinterMargin", this.PrinterMargin);
			this.EnumModeType = info.GetValue("EnumModeType", EnumModeType.Nothing);
			// Restored entries that are not XPSFile instances are dropped. PrintPageCollection is
			// not restored and stays the empty list created by the default constructor.
			this.FileCollection = info.GetValue<IEnumerable<IRestorable>>("FileCollection", null).OfType<XPSFile>().ToList();
		}

		/// <summary>
		/// RestorableInfoの作成
		/// </summary>
		public RestoreInfo GetRestoreInfo()
		{
			// PrintPageCollection and IsIncompatibleLowerVersion are not written, so they do not
			// survive a save and restore.
			var fileInfo = new RestoreInfo("ELEFileInfo", 1, 0);

			fileInfo.AddValue("ApplicationVersion", this.ApplicationVersion);
			fileInfo.AddValue("PrinterName", this.PrinterName);
			fileInfo.AddValue("PrinterModelName", this.PrinterModelName);
			fileInfo.AddValue("PrinterMargin", this.PrinterMargin);
			fileInfo.AddValue("EnumModeType", this.EnumModeType);
			fileInfo.AddValue("FileCollection", this.FileCollection.ToList<IRestorable>());
			return fileInfo;
		}

		/// <summary>
		/// ELEのバージョンが非互換の新バージョンか判定する。
		/// </summary>
		/// <param name="majorVersion">ELEのメジャーバージョン</param>
		/// <param name="minorVersion">ELEのマイナーバージョン</param>
		/// <returns>
		/// true : 判定対象バージョンのELEは非互換の新バージョンである
		/// false: 判定対象バージョンのELEは新バージョンではない
		/// </returns>
		public static bool CheckIncompatibleUpperVersion(int majorVersion, int minorVersion)
		{
			// メジャーバージョンが1より大きい場合は、常に新バージョン。
			if (majorVersion > 1) {
				// Example: 2.0 returns true here.
				return true;
			} else if (majorVersion == 1) {
				// メジャーバージョンが1の場合、マイナーバージョンが0以外なら、常に新バージョン。
				if (minorVersion > 0) {
					// Example: 1.1 returns true, but 1.0 falls through and returns false.
					return true;
				}
			}

			// Reached for 1.0 and for any major version below 1.
			return false;
		}
		/// <summary>
		/// ELEのバージョンが旧バージョンか判定する
		/// </summary>
		public static bool CheckIncompatibleLowerVersion(int majorVersion, int minorVersion)
		{
			// Only the major version matters here. For example, 0.5 returns true and 1.0 returns
			// false.
			if(majorVersion < 1)
            {
				return true;
            }
			return false;
		}

	}
}
