/*
 * Decides whether a newer release applies to this machine. The constructor captures the OS
 * major.minor string, the service pack, the server flag and the bitness once. hasNewVersion then
 * downloads the release list on each call until one download succeeds, parses the saved file into
 * records and walks them. A record counts only when its version is above the caller's and one
 * cover_os entry matches the OS string, the service pack floor and the bitness together. Any
 * failure along the way ends as false rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Xml;
using Elp.DL;
using Elp.Defines;

namespace Elp.Util {

	public class AppVerCheck {
		private static readonly string NODE_SELECT_RECODE = "/manage_inf/record_set/record";
		private static readonly string NODE_VER = "ver";
		private static readonly string NODE_COVER_OS = "cover_os_set/cover_os";
		private static readonly string NODE_OS_VER = "os_ver";
		private static readonly string NODE_LOWER = "lower";
		private static readonly string NODE_ARCH = "arch";

		private static readonly string NODE_NONE_LOWER_VALUE = "0.0";
		private static readonly string NODE_64BIT_ARCH_VALUE = "1";

		private static readonly string RMDS_URL = "http://updates.example/app/win/en/app.xml";
		private static readonly string SERVER_PREFIX = "s";

		private IDownloadLibrary downloadLibrary = null;

		private bool isSuccessfulDL = false;
		public bool IsSuccessfulDL {
			get { return isSuccessfulDL; }
		}

		/// <summary>
		/// Parsed records from the last LoadXML. Null means nothing was loaded or parsing failed,
		/// which CheckDownloadableAppVer reports as no update.
		/// </summary>
		private IList<AppXmlRecodeData> appDatas = null;

		/// <summary>
		/// Until a download succeeds this points at app.xml in the config directory, so a copy
		/// already there is still read when the download fails.
		/// </summary>
		private string appXmlPath = DirectoryDefine.CONFIG_DIRECTORY_PATH + "\\" + "app.xml";

		#region My OS Info

		// MyOSVersion値 と XMLのos_ver ノードの値　の対応
		//　Windows Vista (32-bit/64-bit)        v6.0
		//　Windows 7 (32-bit/64-bit)            v6.1
		//　Windows 7 Ultimate(32-bit/64-bit)    v6.1.7600
		//　Windows 8 (32-bit/64-bit)            v6.2
		//　Windows 8.1 (32-bit/64-bit)          v6.3

		//　Windows Server 2008 (32-bit/64-bit)	  s6.0
		//　Windows Server 2008 R2 (64-bit)       s6.1
		//　Windows Server 2012 (64-bit)          s6.2
		//　Windows Server 2012 R2 (64-bit)       s6.3

		//	現在のバージョン
		private string MyOSVersion {
			get;
			set;
		}

		//	現在のサービスパック
		private string MyOSServicePack {
			get;
			set;
		}

		//	現在のOSタイプ Serverの場合はTrue
		private bool IsWindowsServerOS {
			get;
			set;
		}

		//	現在のOS Archの　OSが64BitならTrue
		private bool Is64BitOS {
			get;
			set;
		}

		#endregion

		public AppVerCheck(IDownloadLibrary dl) {
			downloadLibrary = dl;

			try {
				OperatingSystem os = Environment.OSVersion;

				// Only major and minor are kept, e.g. 6.1.7601 becomes "6.1", the form compared
				// against os_ver.
				MyOSVersion = os.Version.Major + ".";
				MyOSVersion += os.Version.Minor;

				MyOSServicePack = os.ServicePack;

				// IsServerOS rethrows WMI errors. The empty catch then skips the bitness line,
				// leaving IsWindowsServerOS and Is64BitOS false, so only entries whose arch is not
				// 1 can match.
				IsWindowsServerOS = IsServerOS();

				Is64BitOS = Environment.Is64BitOperatingSystem;

			} catch {
			}

		}

		public bool hasNewVersion(string appVer) {
			try {
				if (!isSuccessfulDL) {
					DownloadXML();
				}

				if (System.IO.File.Exists(appXmlPath)) {
					appDatas = LoadXML();
				}

				return CheckDownloadableAppVer(appVer);
			} catch {
			    return false;
			}
		}

		//	Serverの場合は true
		public bool IsServerOS() {
			try {
				ManagementScope ms = new ManagementScope("root\\CIMV2");
				ObjectQuery q = new ObjectQuery("SELECT * FROM Win32_OperatingSystem");
				
				ManagementObjectSearcher searcher = new ManagementObjectSearcher(ms, q);
				ManagementObjectCollection result = null;
				uint productType;
				try {
					result = searcher.Get();
					if (result.Count != 1) throw new ManagementException();

					using (ManagementObject mo = result.OfType<ManagementObject>().First()) {
						productType = (uint)mo.Properties["ProductType"].Value;
					}
				} finally {
					if (result != null) result.Dispose();
					searcher.Dispose();
				}

				// WMI ProductType 1 is a workstation, 2 a domain controller and 3 a server, so
				// both 2 and 3 count as a server OS.
				switch (productType) {
				case 1: return false;
				case 2: return true;
				case 3: return true;
				default: throw new ManagementException();
				}
			} catch {
				throw;
			}

		}

		public static Version StrToVersion(string verStr) {

			int minor = 0;
			int build = 0;
			int revision = 0;
			Version version = null;

			try {

				int outI;
				// A trailing non-digit is dropped first, so "1.2.3a" parses like "1.2.3". Only one
				// character is ever removed.
				if (!Int32.TryParse(verStr[verStr.Length - 1].ToString(), out outI)) {
					verStr = verStr.Remove(verStr.Length - 1, 1);
				}
                var major = Convert.ToInt32(verStr.Substring(0, verStr.IndexOf(".")));
                verStr = verStr.Remove(0, verStr.IndexOf(".") + 1);

				// Minor runs up to the next dot. For example, "1.23.4" gives minor 23 and leaves
				// ".4", which becomes build 4.
				int minorLength = verStr.Contains(".") ? verStr.IndexOf(".") : verStr.Length;
				minor = Convert.ToInt32(verStr.Substring(0, minorLength));
				verStr = verStr.Remove(0, minorLength);

				if (verStr.Contains(".") && verStr.IndexOf(".") == 0) {
					//	minorがNのバージョン
					verStr = verStr.Remove(0, 1);
				}

				// Trace "1.2.3": after major and minor, "3" remains, giving 1.2.3.0. "1.2" leaves
				// an empty string, so build stays 0, giving 1.2.0.0.
				if (verStr.Contains(".")) {
					//	4つめがある場合
					build = Convert.ToInt32(verStr.Substring(0, verStr.IndexOf(".")));
					revision = Convert.ToInt32(verStr.Substring(verStr.IndexOf(".") + 1, verStr.Length - (verStr.IndexOf(".") + 1)));
				} else if (verStr.Length > 0) {
					build = Convert.ToInt32(verStr);
				}

				version = new Version(major, minor, build, revision);

			} catch {
				throw;
			}

			return version;

		}

		private void DownloadXML() {

			try {
				string fileName = null;
				bool redundancy = false;

				if (!System.IO.Directory.Exists(DirectoryDefine.CONFIG_DIRECTORY_PATH)) {
					FilePathUtil.SafeCreateUserDirectory();
					FilePathUtil.CreateDirectoryWithSecurity(DirectoryDefine.CONFIG_DIRECTORY_PATH, true);
				}
	
				isSuccessfulDL = downloadLibrary.DownloadFile(RMDS_URL, DirectoryDefine.CONFIG_DIRECTORY_PATH, 
					out fileName, ref redundancy, true);

				if (isSuccessfulDL) {
					appXmlPath = DirectoryDefine.CONFIG_DIRECTORY_PATH + "\\" + fileName;
				}

			} catch {
				return;
			}

		}

		// 更新対象が存在するか確認する
		private bool CheckDownloadableAppVer(string appVer) {

			try {
				if (appDatas == null) {
					return false;
				}

				string os_ver_value = MyOSVersion;

				// Server systems use the s-prefixed form, e.g. 6.2 becomes "s6.2", matching the
				// os_ver values in the table above.
				if (IsWindowsServerOS) {
					//	Windows Serverの場合 各バージョンにprefixをつける
					os_ver_value = SERVER_PREFIX + MyOSVersion;
				}

				foreach (AppXmlRecodeData recode in appDatas) {
					//	現在アプリケーションのバージョンとXML内のバージョンを比較する
					Version xml_version = AppVerCheck.StrToVersion(recode.AppVersion);

					// appVer is reparsed for each record. A record whose version fails to parse
					// ends the whole check as false, even if a later record would match.
					if (AppVerCheck.StrToVersion(appVer).CompareTo(xml_version) < 0 ) {

						//	XMLからのバージョンの方が大きかったとき

						//	適応対象のOSのリストを比較する
						foreach (COVER_OS_SET cos in recode.CoverOSSet) {
							// Arch "1" demands a 64-bit OS and any other value demands a 32-bit
							// one, so the equality below requires an exact bitness match.
							bool need64Bit = cos.Arch == NODE_64BIT_ARCH_VALUE;
                            
							// The service pack floor passes when lower is "0.0" or when the
							// service pack text sorts at or after lower by culture-sensitive
							// string comparison, not by numeric version.
							if (cos.OS == os_ver_value) {
								//	該当するOSバージョンが含まれていた場合
								if (cos.Lower == NODE_NONE_LOWER_VALUE || (MyOSServicePack.CompareTo(cos.Lower) >= 0)) {
									//	サービスパック下限の指定がない場合か、下限のバージョンを超えているとき

									if (need64Bit == Is64BitOS) {
										//	OSBitの条件が一致した場合
										return true;
									}

								}
							}
						}

					}
				}
				return false;
			} catch {
                return false;
			}
		}

		private IList<AppXmlRecodeData> LoadXML() {

			IList<AppXmlRecodeData> outList = null;

			try {

				if (System.IO.File.Exists(appXmlPath)) {

					outList = new List<AppXmlRecodeData>();

					XmlDocument docXml = new XmlDocument();
					// Clearing the resolver stops the loader from fetching external DTDs or
					// entities named in the file.
					docXml.XmlResolver = null;
					docXml.Load(appXmlPath);

					foreach (XmlNode nxRecode in docXml.SelectNodes(NODE_SELECT_RECODE)) {

						AppXmlRecodeData recode = new AppXmlRecodeData();

						// ノードから各値を抜き出す
						// バージョン
						String appVer = ((XmlElement)nxRecode).GetAttribute(NODE_VER);
						recode.AppVersion = appVer;

						// 対象のOS XMLファイル内に複数あったらリストとして保持
						XmlNodeList nxOsStatus = nxRecode.SelectNodes(NODE_COVER_OS);

						recode.CoverOSSet = new COVER_OS_SET[nxOsStatus.Count];
						// If a cover_os entry lacks os_ver, lower or arch, SelectSingleNode
						// returns null and the access throws, so the whole list becomes null.
						for (int i = 0; i < nxOsStatus.Count; ++i) {
							// OSのバージョン
							String os_ver = nxOsStatus[i].SelectSingleNode(NODE_OS_VER).InnerText;
							// サービスパック
							String lower = nxOsStatus[i].SelectSingleNode(NODE_LOWER).InnerText;
							// OSの64bit対応
							String arch = nxOsStatus[i].SelectSingleNode(NODE_ARCH).InnerText;

							recode.CoverOSSet[i] = new COVER_OS_SET {
								OS = os_ver,
								Lower = lower,
								Arch = arch
							};
						}
						outList.Add(recode);
					}
				}
			} catch {
				outList = null;
			}
			return outList;
		}

		/// <summary>
		/// One record of the release list: its version and the OS entries it supports.
		/// </summary>
		private class AppXmlRecodeData {
			public string AppVersion { get; set; }
			public COVER_OS_SET[] CoverOSSet { get; set; }
		}

		private class COVER_OS_SET {
			public string OS { get; set; }
			public string Lower { get; set; }
			public string Arch { get; set; }
		}
	}


}
