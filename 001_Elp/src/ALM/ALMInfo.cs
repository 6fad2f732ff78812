/*
 * Holds one set of feature-usage counters as hexadecimal strings, one public string property per
 * tag, along with a few plain string fields: application name, log version, first-run date, tool
 * version and two setting values. There are two text forms. XmlSerializer output writes elements
 * in Order sequence and leaves out counters still equal to their "0" default. The ISerializable
 * form encrypts that XML with a fixed key and stores it under the single name "ALMInfo". CountUp
 * and SetPropertiesValue change one property found by reflection, and Merge adds another
 * instance's counts into this one, capping each at 0xFFFF.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

using System.IO;   //MemoryStream
using System.Text;  //Encoding

using Elp.Config.FileIO;
using Elp.Defines;
using System.ComponentModel;

namespace Elp.ALM
{
  /// <summary>
  /// ALM情報クラス
  /// </summary>
  [Serializable()]
  [XmlRoot("Application")]
  public class ALMInfo : ISerializable {
    #region 定数
    /// <summary>最大値定数</summary>
    readonly int countMax = 0xFFFF;
    /// <summary>暗号化キー</summary>
    readonly string cipherKey = "ALMInfo";
    #endregion

    /// <summary>ログフォーマットのバージョン番号</summary>
    static readonly int ALM_CURRENT_LOGVERSION = 2;

    /// <summary>文字列として保存されるキー一覧</summary>
    readonly Dictionary<string, bool> StringALMTag = new Dictionary<string, bool>() {
      {"Application", true},
      {"LogVer", true},
      {"FirstTime", true},
      {"Version", true},
      {"OPT_HISTORY_SETTING", true},
      { "FAVOITES_NUM", true }
      };

    #region プロパティ
    /// <summary>アプリケーション名</summary>
    [XmlAttribute("Name")]
    public string Application { get; set; }
    
    /// <summary>ログフォーマットバージョン</summary>
    [XmlElement(Order=1)]
    public string LogVer { get; set; } = GetCurrentLogVerString();

    /// <summary>初回起動日時</summary>
    [XmlElement(Order=2)]
    public string FirstTime { get; set; }

    /// <summary>ツールバージョン</summary>
    [XmlElement(Order=3)]
    public string Version { get; set; }

    /// <summary>自動設定割付プレビュー出力数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=4)]
    public string PRINT_TOTAL { get; set; } = "0";

    /// <summary>標準モード出力回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=5)]
    public string PRINT_STANDARD { get; set; } = "0";

    /// <summary>フリーレイアウトモード出力回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=6)]
    public string PRINT_FL { get; set; } = "0";

    /// <summary>タイル配置モード出力回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=7)]
    public string PRINT_TILE { get; set; } = "0";

    /// <summary>ポスターアーチスト起動経由</summary>
    [DefaultValue("0")]
    [XmlElement(Order=8)]
    public string PRINT_FROM_EP { get; set; } = "0";

    /// <summary>ポスター用紙起動経由</summary>
    [DefaultValue("0")]
    [XmlElement(Order=9)]
    public string LAUNCH_FROM_PO { get; set; } = "0";

    /// <summary>ポスター用紙経由</summary>
    [DefaultValue("0")]
    [XmlElement(Order=10)]
    public string PRINT_FROM_PO { get; set; } = "0";

    /// <summary>ダイレクト印刷経由</summary>
    [DefaultValue("0")]
    [XmlElement(Order=11)]
    public string PRINT_DIRECT { get; set; } = "0";

    /// <summary>簡易印刷経由（PDF以外）</summary>
    [DefaultValue("0")]
    [XmlElement(Order=12)]
    public string PRINT_DIRECT_IMAGE { get; set; } = "0";

    /// <summary>簡易印刷経由（Office）</summary>
    [DefaultValue("0")]
    [XmlElement(Order=13)]
    public string PRINT_DIRECT_OFFICE { get; set; } = "0";

    /// <summary>簡易印刷経由（PDF）</summary>
    [DefaultValue("0")]
    [XmlElement(Order=14)]
    public string PRINT_DIRECT_PDF { get; set; } = "0";

    /// <summary>カスタムサイズ使用回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=15)]
    public string STA_CUSTOMSIZE { get; set; } = "0";
  
    /// <summary>標準モードで横レイアウト出力回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=16)]
    public string STA_LANDSCAPE { get; set; } = "0";

    /// <summary>標準モードでの両面印刷ON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=17)]
    public string STA_DUPLEX { get; set; } = "0";

    /// <summary>標準モードでの余白-ON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=18)]
    public string STA_BINDING_MARGIN { get; set; } = "0";

    /// <summary>標準モードでの面付け-ON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=19)]
    public string STA_PAGELAYOUT { get; set; } = "0";

    /// <summary>標準モードでのページ枠-ON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=20)]
    public string STA_PAGEBORDER { get; set; } = "0";

    /// <summary>標準モードで複数ジョブ</summary>
    [DefaultValue("0")]
    [XmlElement(Order=21)]
    public string STA_MULTIJOB { get; set; } = "0";

    /// <summary>標準モードでの左/右回転回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=22)]
    public string STA_ROTATE { get; set; } = "0";

    /// <summary>画像ファイル印刷時に空白ページ-ON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=23)]
    public string STA_ADD_WHITEPAGE { get; set; } = "0";

    /// <summary>標準モードでのプレビュー-一行回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=24)]
    public string STA_PREVIEW_1LINE { get; set; } = "0";

    /// <summary>標準モードでのプレビュー-二行回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=25)]
    public string STA_PREVIEW_2LINE { get; set; } = "0";

    /// <summary>FLモードでのカスタムサイズON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=26)]
    public string FL_CUSTOMSIZE { get; set; } = "0";

    /// <summary>FLモードで横レイアウト出力回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=27)]
    public string FL_LANDSCAPE { get; set; } = "0";

    /// <summary>FLモードで実線枠-ON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=28)]
    public string FL_FRAME_SOLID { get; set; } = "0";

    /// <summary>FLモードで点線枠-ON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=29)]
    public string FL_FRAME_DOT { get; set; } = "0";

    /// <summary>FLモードで裁ち落としON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=30)]
    public string FL_FRAME_CUTMARK { get; set; } = "0";

    /// <summary>FLモードで両面印刷ON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=31)]
    public string FL_DUPLEX { get; set; } = "0";

    /// <summary>FLモードで複数ジョブ</summary>
    [DefaultValue("0")]
    [XmlElement(Order=32)]
    public string FL_MULTIJOB { get; set; } = "0";

    /// <summary>FLモードで仕上り線表示ON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=33)]
    public string FL_TRIMMING { get; set; } = "0";

    /// <summary>FLモードでカットマージンON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=34)]
    public string FL_CUTMARGIN { get; set; } = "0";

    /// <summary>FLモードで定型フィットON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=35)]
    public string FL_FIT { get; set; } = "0";

    /// <summary>FLモードでグリッド表示モードON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=36)]
    public string FL_GRID { get; set; } = "0";

    /// <summary>FLモードで左/右回転回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=37)]
    public string FL_ROTATE { get; set; } = "0";

    /// <summary>FLモードでページ送り-一行回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=38)]
    public string FL_PREVIEW_1LINE { get; set; } = "0";

    /// <summary>FLモードでページ送り-二行回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=39)]
    public string FL_PREVIEW_2LINE { get; set; } = "0";

    /// <summary>FLモードで空白ページの「印刷ページを追加」回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=40)]
    public string FL_ADD_PAGE { get; set; } = "0";

    /// <summary> FLモードで「選択ページの印刷を取消し」回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=41)]
    public string FL_DELETE_PAGE { get; set; } = "0";

    /// <summary> タイルモードで原寸・拡大/縮小印刷-カスタムON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=42)]
    public string TILE_CUSTOMSIZE { get; set; } = "0";

    /// <summary> タイルモードで余白付き重複印刷ON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=43)]
    public string TILE_OVERLAPPED { get; set; } = "0";

    /// <summary>タイルモードで重複なし印刷ON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=44)]
    public string TILE_SEPERATED { get; set; } = "0";

    /// <summary>タイルモードで仕上り用紙ON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=45)]
    public string TILE_NOMARGIN { get; set; } = "0";

    /// <summary>タイルモードで6〜10分割ON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=46)]
    public string TILE_DIV_6TO10 { get; set; } = "0";

    /// <summary>タイルモードで連続印刷切替ON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=47)]
    public string TILE_PASTEPRINT { get; set; } = "0";

    /// <summary>タイルモードで連続印刷切替-選択ON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=48)]
    public string TILE_SELECTED { get; set; } = "0";

    /// <summary>タイルモードでトリミング表示ON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=49)]
    public string TILE_TRIMMING { get; set; } = "0";

    /// <summary>タイルモードでカットマージンON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=50)]
    public string TILE_CUTMARGIN { get; set; } = "0";

    /// <summary>タイルモードで定型ならばフィットON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=51)]
    public string TILE_FIT { get; set; } = "0";

    /// <summary>タイルモードで複数JOB</summary>
    [DefaultValue("0")]
    [XmlElement(Order=52)]
    public string TILE_MOVED { get; set; } = "0";

    /// <summary>共通設定でモノクロモードON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=53)]
    public string SET_MONO { get; set; } = "0";

    /// <summary>共通設定で複数ジョブONON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=54)]
    public string SET_MULTICOPY { get; set; } = "0";

    /// <summary>共通設定でドラッグドロップ無効-ON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=55)]
    public string TOP_DATAOFF { get; set; } = "0";

    /// <summary>共通設定でかんたん用紙選択-よく使う設定ON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=56)]
    public string TOP_FAVORITES { get; set; } = "0";

    /// <summary>共通設定で単位-ON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=57)]
    public string OPT_UNIT { get; set; } = "0";

    /// <summary>共通設定でグリッド線ON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=58)]
    public string OPT_GRID { get; set; } = "0";

    /// <summary>共通設定で間隔（mm)ON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=59)]
    public string OPT_ARRAY_SPACE { get; set; } = "0";

    /// <summary>共通設定で割り付け順序4種回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=60)]
    public string OPT_ARRAY_ORDER { get; set; } = "0";

    /// <summary>共通設定で「使い方」ボタン押下回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=61)]
    public string PUSH_HELP { get; set; } = "0";

    /// <summary>共通設定で「案内ガイド」ボタン押下回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=62)]
    public string PUSH_GUIDE { get; set; } = "0";

    /// <summary>共通設定で「入力ガイド」ボタン押下回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=63)]
    public string PUSH_INPUT_GUIDE { get; set; } = "0";

    /// <summary>共通設定で「よく使う設定の確認・読込」ボタン押下回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=64)]
    public string PUSH_FAVORITES { get; set; } = "0";

    /// <summary>共通設定で「よく使う設定の保存」ボタン押下回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=65)]
    public string PUSH_FAVO_CHANGE { get; set; } = "0";

    /// <summary>共通設定で最新バージョンチェックをしない選択-ON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=66)]
    public string UPDATE_YES { get; set; } = "0";

    /// <summary>共通設定で最新バージョンチェックをする選択-ON回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=67)]
    public string UPDATE_NO { get; set; } = "0";

    /// <summary>プロジェクトファイルでの保存回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=68)]
    public string SAVE { get; set; } = "0";

    /// <summary>プロジェクトファイルでの読み込み回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=69)]
    public string LOAD { get; set; } = "0";

    /// <summary>プロジェクトファイルからの印刷回数</summary>
    [DefaultValue("0")]
    [XmlElement(Order=70)]
    public string PRINT_FROM_PROJECT { get; set; } = "0";

    /// <summary>よく使う設定名キー</summary>
    [XmlElement(Order=71)]
    public string FAVOITES_NUM { get; set; }

    /// <summary>印刷履歴設定値キー</summary>
    [XmlElement(Order=72)]
    public string OPT_HISTORY_SETTING { get; set; }

    /// <summary>読込--履歴読込</summary>
    [DefaultValue("0")]
    [XmlElement(Order=73)]
    public string LOAD_HISTORY { get; set; } = "0";

    /// <summary>読込--履歴から印刷</summary>
    [DefaultValue("0")]
    [XmlElement(Order=74)]
    public string PRINT_FROM_HISTORY { get; set; } = "0";

    /// <summary>よく使う設定--削除</summary>
    [DefaultValue("0")]
    [XmlElement(Order=75)]
    public string DELETE_HISTORY { get; set; } = "0";

    #endregion
    /// <summary>コンストラクター</summary>
    public ALMInfo() {}

    /// <summary>シリアライズ</summary>
    /// <param name="info">シリアライズ先</param>
    /// <param name="context">コンテキスト</param>
    protected ALMInfo(SerializationInfo info, StreamingContext context) {
      //暗号化文字列取得
      string cryptStr = info.GetString("ALMInfo");
      //文字列を復号して取得（破損してたら何もしない） 
      string xml = Config.FileIO.Cipher.Decryption(cryptStr, this.cipherKey);
      //情報を復元
      ALMInfo instance = this.CreateFromXML(xml);
      //メンバ変数に上書き
      if (instance != null) {
        // Field initializers have already run for this constructor, so cipherKey is set before
        // decryption and every counter starts at "0". The decoded instance then replaces every
        // public property, string tags included.
        this.OverWrite(instance);
      }
    }
    
    /// <summary>
    /// [ISerializable]シリアライズ情報取得
    /// </summary>
    /// <param name="info">シリアライズ先</param>
    /// <param name="context">コンテキスト</param>
    public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
      // This and the protected constructor form a pair: the XML is encrypted with cipherKey and
      // added under the name "ALMInfo", which is the only name the constructor reads back.
      if(info == null) {
        // A null info returns without adding anything.
        return;
      }
      //XML文字列取得
      string xml = this.ToStringXML();
      //指定キーで暗号化し登録
      info.AddValue("ALMInfo", Config.FileIO.Cipher.Encryption(xml, this.cipherKey));
    }
    

    /// <summary>差分データを上書き</summary>
    /// <param name="deltaInfo">差分データ</param>
    public void Merge(ALMInfo deltaInfo) {
      //プロパティ一覧取得
      Array properties = typeof(ALMInfo).GetProperties();

      // Each public property takes one of two paths: string tags listed in StringALMTag are only
      // filled when empty, and every other property is treated as a hex counter and summed.
      foreach(PropertyInfo info in properties) {
        #region 文字列カウント(本処理では使用しないが便宜的に)
        Int32 num = 0;
        // A string tag keeps this instance's value when it is set and otherwise takes deltaInfo's
        // value. A fresh session instance therefore picks up FirstTime and Application from the
        // file instance passed in by ALMManager.Save.
        if(this.StringALMTag.ContainsKey(info.Name)) {
          string val = (string)info.GetValue(this);
          if(val == null || val.Length == 0) {
            info.SetValue(this, info.GetValue(deltaInfo));
          }
          // continue skips the numeric branch, which would otherwise try to read these non-hex
          // strings as base-16 numbers.
          continue;
        }
        #endregion

        #region 数値
        // deltaInfo's counter is parsed as hex. Null or non-hex text makes TryParse return false
        // and leads to the else branch, so that source adds nothing.
        if(Int32.TryParse((string)info.GetValue(deltaInfo), System.Globalization.NumberStyles.HexNumber, null, out num)) { 
          // Convert.ToInt32 with base 16 returns 0 for a null string and throws FormatException
          // for non-hex text, so this instance's value must be valid hex or null.
          num += Convert.ToInt32((string)info.GetValue(this), 16);
          // Example: own "3" plus delta "fffe" gives 3 + 65534 = 65537, which is above countMax
          // 65535, so the stored value becomes "ffff".
          if(num > this.countMax) {
            num = this.countMax;
          }
          // Convert.ToString(num, 16) writes lowercase hex without padding, e.g. 26 becomes "1a".
          info.SetValue(this, Convert.ToString(num, 16));
        } else {
          // Without a usable delta, the own value is only round-tripped through base 16, which
          // normalises it, e.g. "0A" becomes "a".
          num = Convert.ToInt32((string)info.GetValue(this), 16);
          info.SetValue(this, Convert.ToString(num, 16));
        }
        #endregion
      }
    }
    
    /// <summary>
    /// ALMInfoインスタンスの指定プロパティの値をカウントアップする
    /// </summary>
    /// <param name="propertyName">プロパティ名</param>
    public bool CountUp(string propertyName) {
      //Propertiiesから指定引数の文字列を基に、プロパティ情報を取得
      PropertyInfo info = typeof(ALMInfo).GetProperty(propertyName);
      // propertyName must be an exact public property name. GetProperty returns null for anything
      // else, and the GetValue call below would then throw NullReferenceException.
      Int32 num = 0;
      //指定要素値取得
      if(Int32.TryParse((string)info.GetValue(this), System.Globalization.NumberStyles.HexNumber, null, out num)) {
        //カウントアップ
        num++;
        // No cap is applied here; a count above 0xFFFF is only limited when Merge next runs.
        // Example: "9" parses to 9, becomes 10 and is written as "a".
        info.SetValue(this, Convert.ToString(num, 16));
        // Only a successful parse reaches this line. A null or non-hex value, like those the
        // string tags hold, skips the block, and the method returns false with nothing changed.
        return true;
      }
      //失敗したらfalseを戻す
      return false;
    }
    
    /// <summary>
    /// ALMInfoインスタンスの指定プロパティに値をセットする
    /// </summary>
    /// <param name="propertyName">プロパティ名</param>
    /// <param name="tagValue">プロパティ値</param>
    public bool SetPropertiesValue(string propertyName, string tagValue = null) {
      //Propertiiesから指定引数の文字列を基に、プロパティ情報を取得
      PropertyInfo info = typeof(ALMInfo).GetProperty(propertyName);

      //カウントでないタグで値を指定する場合、値セット
      if(info.Name == Elp.ALM.ALMManager.ALMTag.FAVOITES_NUM.ToString() || info.Name == Elp.ALM.ALMManager.ALMTag.OPT_HISTORY_SETTING.ToString()) {
        //加えて16進数に変換しセット
        info.SetValue(this, Convert.ToString(Int32.Parse(tagValue), 16));
        // Only FAVOITES_NUM and OPT_HISTORY_SETTING accept a value. tagValue must be a decimal
        // integer string and is stored as hex, e.g. "12" becomes "c". Int32.Parse throws on null
        // or non-numeric text, including the null default.
        return true;
      }
      // Any other tag is left unchanged and reported as false; counters change through CountUp
      // instead.
      return false;
    }
    
    /// <summary>書込み用のフォーマットに整えた文字列を返す</summary>
    /// <returns>文字列表現</returns>
    public string ToWriteAppInfoFormat() {
      //名前空間
      XmlSerializerNamespaces nameSpace = new XmlSerializerNamespaces();
      // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding the xsi
      // and xsd namespace declarations to the root element.
      nameSpace.Add(string.Empty, string.Empty);
      //シリアライザ作成
      XmlSerializer xmlSerializer = new XmlSerializer(typeof(ALMInfo));
      //XML文字列作成
      MemoryStream memoryStream = new MemoryStream();
      //XML情報取得
      xmlSerializer.Serialize(memoryStream, this, nameSpace);
      //シークをListの最初に戻す
      memoryStream.Position = 0;
      //メモリストリームからデータをロード
      XmlDocument xmlDocument = new XmlDocument {PreserveWhitespace = false};
      // Loading into XmlDocument with PreserveWhitespace false drops the indentation the
      // serializer wrote, so the returned text is compact.
      xmlDocument.Load(memoryStream);
      //XML宣言を削除
      return xmlDocument.ToStringXmlWithOutXmlDeclaration();
    }
    
    /// <summary>ALM情報のデバッグ出力</summary>
    public void SaveForDebug() {
      //デバッグ出力先
      string dirPath = @"C:\temp";
      // The debug copy always goes to this fixed path, and FileMode.Create replaces any earlier
      // file there.
      string filePath = @"C:\temp\test.xml";
      //保存先がなければ作る
      System.IO.Directory.CreateDirectory(dirPath);
      //名前空間
      XmlSerializerNamespaces nameSpace = new XmlSerializerNamespaces();
      nameSpace.Add(string.Empty, string.Empty);
      //シリアライザ作成と作成
      XmlSerializer serializer = new XmlSerializer(typeof(ALMInfo));
      FileStream stream = new FileStream(filePath, System.IO.FileMode.Create);
      // This writes the plain XML form, not the encrypted form that GetObjectData produces.
      serializer.Serialize(stream, this, nameSpace);
      stream.Close();
    }
    
    /// <summary>ログバージョンフォーマットを文字列の16進数で返す</summary>
    /// <returns>文字列表現</returns>
    public static string GetCurrentLogVerString() {
      // The version is formatted as uppercase hex padded to width 4 with leading spaces and then
      // trimmed: version 2 gives "   2" and then "2".
      return string.Format("{0,4:X}", ALM_CURRENT_LOGVERSION).Trim();
    }
    
    /// <summary>ログファイル保存用の文字列</summary>
    /// <returns>XML文字列</returns>
    private string ToStringXML() {
      //名前空間
      XmlSerializerNamespaces nameSpace = new XmlSerializerNamespaces();
      nameSpace.Add(string.Empty, string.Empty);
      //シリアライザ作成
      XmlSerializer xmlSerializer = new XmlSerializer(typeof(ALMInfo));
      //XML文字列作成
      MemoryStream memoryStream = new MemoryStream();
      //XML情報取得
      xmlSerializer.Serialize(memoryStream, this, nameSpace);
      //シークをListの最初に戻す
      memoryStream.Position = 0;
      //メモリストリームからデータをロード
      XmlDocument xmlDocument = new XmlDocument {PreserveWhitespace = false};
      // InnerXml returns the whole document as one string. CreateFromXML turns this text back into
      // an instance, so both sides rely on the same XmlSerializer type and element layout.
      xmlDocument.Load(memoryStream);
      //XML文字列を返す
      return xmlDocument.InnerXml;
    }
    
    /// <summary>上書き処理</summary>
    /// <param name="newInfo">上書きデータ</param>
    private void OverWrite(ALMInfo newInfo) {
      //プロパティ一覧取得
      Array properties = typeof(ALMInfo).GetProperties();
      // Every public property is copied from newInfo, string tags and counters alike, so this
      // instance ends up with newInfo's values and nothing is summed.
      foreach(PropertyInfo info in properties) {
        // A property newInfo left out of its XML still holds that instance's initializer value,
        // "0" for counters and null for the string tags.
        info.SetValue(this, info.GetValue(newInfo));
      }
    }
    
    /// <summary>XMLからのリストア</summary>
    /// <param name="xml">ログファイルのXML</param>
    /// <returns>ALM情報インスタンス（破損していたらnull）</returns>
    private ALMInfo CreateFromXML(string xml) {
      XmlSerializer serializer = new XmlSerializer(typeof(ALMInfo));
      // The text is encoded as UTF-8 bytes to feed the serializer.
      MemoryStream memStream = new MemoryStream(Encoding.UTF8.GetBytes(xml));
      // Deserialize throws InvalidOperationException when the text is not valid XML for this type.
      try {
        return (ALMInfo)serializer.Deserialize(memStream);
      } catch (InvalidOperationException) {
        return null;
      }
    }
  }
}
