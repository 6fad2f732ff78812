/*
 * Collects the current session's usage counts in an ALMInfo and folds them into a record file on
 * disk. The constructor loads the external module from a path found in the registry, and the
 * module's CanCallFunc decides whether recording is enabled. When it is not, CountUp,
 * SetPropertiesValue and Save return false and change nothing. Save reads the file, merges the
 * session counts into it, fills the application fields, writes it back, hands it to the module
 * when withSend is set and starts an empty session, so each count reaches the file once.
 * GetPropertiesValue reads the saved file, not the session.
 */
using System;
using System.IO;
using System.Reflection;
using EasyLayoutPrint.Utils;

using Elp.Config.FileIO;
using Elp.Defines;

namespace Elp.ALM{
  /// <summary>
  /// ALM送信クラス
  /// </summary>
  public class ALMManager: IDisposable {
    /// <summary>ALM記録ファイルパス</summary>
    public static readonly string ALM_TMP_FILE_PATH = Path.Combine(DirectoryDefine.ROOT_DIRECTORY, Elp.ALM.ALMManager.ALM_TMP_FILE_NAME);

    /// <summary>アプリケーション名</summary>
    public const string APPLICATION_NAME = "Easy-Layout Editor";
    /// <summary>ALM記録ファイル名</summary>
    public const string ALM_TMP_FILE_NAME = "ELEALM";
    /// <summary>SINGLE_JOB値1</summary>
    public const int SINGLE_JOB = 1;
    /// <summary>SINGLE_COPY値1</summary>
    public const int SINGLE_COPY = 1;
    /// <summary>Split Two</summary>
    public const int SPLIT_TWO = 2;
    /// <summary>Split Five</summary>
    public const int SPLIT_FIVE = 5;
    /// <summary>Split Six</summary>
    public const int SPLIT_SIX = 6;
    /// <summary>Split Ten</summary>
    public const int SPLIT_TEN = 10;
    /// <summary>Split Eleven</summary>
    public const int SPLIT_ELEVEN = 11;
    /// <summary>Split Twelve</summary>
    public const int SPLIT_TWELVE = 20;
    /// <summary>指定余白(mm)で指定した場合、指定値を戻す</summary>
    public const double DEFAULT_GLUE_WIDTH = 15;
    /// <summary>PosterArtist起動元アプリ</summary>
    public const string POSTER_ARTIST = "PA";
    /// <summary>ポスター印刷起動元アプリ</summary>
    public const string EPPE = "EP";
    /// <summary>用紙選択時起動元アプリ</summary>
    public const string PORTAL_APP = "PO";
    /// <summary>PosterPrintDialog起動元アプリ</summary>
    public const string DPS = "DP";
    /// <summary>Office起動元アプリ</summary>
    public const string OFFICE_PLUGIN = "PI";
    /// <summary>簡易印刷対象拡張子</summary>
    public const string DIRECT_IMAGE = "IM";

    /// <summary>簡易印刷対象拡張子</summary>
    public const string DIRECT_OFFICE = "OF";

    /// <summary>簡易印刷対象拡張子</summary>
    public const string DIRECT_PDF = "PD";

    #region enum
    /// <summary>ALMプロパティの一覧 値は倉庫システムでのインデックスと合わせてある</summary>
    public enum ALMTag {
      /// <summary>アプリケーション名</summary>
      Application,
      /// <summary>ログバージョン</summary>
      LogVer,
      /// <summary>初回起動日時</summary>
      FirstTime,
      /// <summary>ツールバージョン</summary>
      Version,
      /// <summary>自動設定割付プレビュー出力数</summary>
      PRINT_TOTAL, 
      /// <summary>標準モード出力回数</summary>
      PRINT_STANDARD, 
      /// <summary>フリーレイアウトモード出力回数</summary>
      PRINT_FL, 
      /// <summary>タイル配置モード出力回数</summary>
      PRINT_TILE, 
      /// <summary>ポスター印刷経由</summary>
      PRINT_FROM_EP, 
      /// <summary>ポスター用紙起動経由</summary>
      LAUNCH_FROM_PO, 
      /// <summary>ポスター用紙経由</summary>
      PRINT_FROM_PO, 
      /// <summary>ダイレクト印刷経由</summary>
      PRINT_DIRECT, 
      /// <summary>簡易印刷経由（Image除く）</summary>
      PRINT_DIRECT_IMAGE, 
      /// <summary>簡易印刷経由（Office）</summary>
      PRINT_DIRECT_OFFICE, 
      /// <summary>簡易印刷経由（PDF）</summary>
      PRINT_DIRECT_PDF, 
      /// <summary>カスタムサイズ使用回数</summary>
      STA_CUSTOMSIZE, 
      /// <summary>標準モードで横レイアウト出力回数</summary>
      STA_LANDSCAPE, 
      /// <summary>標準モードでの両面印刷ON回数</summary>
      STA_DUPLEX, 
      /// <summary>標準モードでの余白-ON回数</summary>
      STA_BINDING_MARGIN, 
      /// <summary>標準モードでの面付け-ON回数</summary>
      STA_PAGELAYOUT, 
      /// <summary>標準モードでのページ枠-ON回数</summary>
      STA_PAGEBORDER, 
      /// <summary>標準モードで複数ジョブ回数</summary>
      STA_MULTIJOB, 
      /// <summary>標準モードでの左/右回転回数</summary>
      STA_ROTATE, 
      /// <summary>画像ファイル印刷時に空白ページ-ON回数</summary>
      STA_ADD_WHITEPAGE, 
      /// <summary>標準モードでのプレビュー-一行回数</summary>
      STA_PREVIEW_1LINE, 
      /// <summary>標準モードでのプレビュー-二行回数</summary>
      STA_PREVIEW_2LINE, 
      /// <summary>FLモードでのカスタムサイズON回数</summary>
      FL_CUSTOMSIZE, 
      /// <summary>FLモードで横レイアウト出力回数</summary>
      FL_LANDSCAPE, 
      /// <summary>FLモードで実線枠-ON回数</summary>
      FL_FRAME_SOLID, 
      /// <summary>FLモードで点線枠-ON回数</summary>
      FL_FRAME_DOT, 
      /// <summary>FLモードで裁ち落としON回数</summary>
      FL_FRAME_CUTMARK, 
      /// <summary>FLモードで両面印刷ON回数</summary>
      FL_DUPLEX, 
      /// <summary>FLモードで複数ジョブ回数</summary>
      FL_MULTIJOB, 
      /// <summary>FLモードで仕上り線表示ON回数</summary>
      FL_TRIMMING, 
      /// <summary>FLモードでカットマージンON回数</summary>
      FL_CUTMARGIN, 
      /// <summary>FLモードで定型フィットON回数</summary>
      FL_FIT, 
      /// <summary>FLモードでグリッド表示モードON回数</summary>
      FL_GRID, 
      /// <summary>FLモードで左/右回転回数</summary>
      FL_ROTATE, 
      /// <summary>FLモードでページ送り-一行回数</summary>
      FL_PREVIEW_1LINE, 
      /// <summary>FLモードでページ送り-二行回数</summary>
      FL_PREVIEW_2LINE, 
      /// <summary>FLモードで空白ページの「印刷ページを追加」回数</summary>
      FL_ADD_PAGE, 
      /// <summary>FLモードで「選択ページの印刷を取消し」回数</summary>
      FL_DELETE_PAGE, 
      /// <summary>タイルモードで原寸・拡大/縮小印刷-カスタムON回数</summary>
      TILE_CUSTOMSIZE, 
      /// <summary>タイルモードで余白付き重複印刷ON回数</summary>
      TILE_OVERLAPPED, 
      /// <summary>タイルモードで重複なし印刷ON回数</summary>
      TILE_SEPERATED, 
      /// <summary>タイルモードで仕上り用紙ON回数</summary>
      TILE_NOMARGIN, 
      /// <summary>タイルモードで6〜10分割ON回数</summary>
      TILE_DIV_6TO10, 
      /// <summary>タイルモードで連続印刷切替ON回数</summary>
      TILE_PASTEPRINT, 
      /// <summary>タイルモードで連続印刷切替-選択ON回数</summary>
      TILE_SELECTED, 
      /// <summary>タイルモードでトリミング表示ON回数</summary>
      TILE_TRIMMING, 
      /// <summary>タイルモードでカットマージンON回数</summary>
      TILE_CUTMARGIN, 
      /// <summary>タイルモードで定型ならばフィットON回数</summary>
      TILE_FIT, 
      /// <summary>タイルモードで複数JOB回数</summary>
      TILE_MOVED, 
      /// <summary>共通設定でモノクロモードON回数</summary>
      SET_MONO, 
      /// <summary>共通設定で複数ジョブON回数</summary>
      SET_MULTICOPY, 
      /// <summary>共通設定でドラッグドロップ無効-ON回数</summary>
      TOP_DATAOFF, 
      /// <summary>共通設定でかんたん用紙選択-よく使う設定ON回数</summary>
      TOP_FAVORITES, 
      /// <summary>共通設定で単位-ON回数</summary>
      OPT_UNIT, 
      /// <summary>共通設定でグリッド線ON回数</summary>
      OPT_GRID, 
      /// <summary>共通設定で間隔（mm)ON回数</summary>
      OPT_ARRAY_SPACE, 
      /// <summary>共通設定で割り付け順序4種回数</summary>
      OPT_ARRAY_ORDER, 
      /// <summary>共通設定で「使い方」ボタン押下回数</summary>
      PUSH_HELP, 
      /// <summary>共通設定で「案内ガイド」ボタン押下回数</summary>
      PUSH_GUIDE, 
      /// <summary>共通設定で「入力ガイド」ボタン押下回数</summary>
      PUSH_INPUT_GUIDE, 
      /// <summary>共通設定で「よく使う設定の確認・読込」ボタン押下回数</summary>
      PUSH_FAVORITES, 
      /// <summary>共通設定で「よく使う設定の保存」ボタン押下回数</summary>
      PUSH_FAVO_CHANGE, 
      /// <summary>共通設定で最新バージョンチェックをしない選択-ON回数</summary>
      UPDATE_YES, 
      /// <summary>共通設定で最新バージョンチェックをする選択-ON回数</summary>
      UPDATE_NO, 
      /// <summary>プロジェクトファイルでの保存回数</summary>
      SAVE, 
      /// <summary>プロジェクトファイルでの読み込み回数</summary>
      LOAD, 
      /// <summary>プロジェクトファイルからの印刷回数</summary>
      PRINT_FROM_PROJECT,
      /// <summary>取得時のみ - 印刷ダイアログ起動時のよく使う設定名</summary>
      FAVOITES_NUM,
      /// <summary>取得時のみ - 印刷履歴の設定値</summary>
      OPT_HISTORY_SETTING,
      /// <summary>履歴読込</summary>
      LOAD_HISTORY,
      /// <summary>履歴から印刷</summary>
      PRINT_FROM_HISTORY,
      /// <summary>よく使う設定削除</summary>
      DELETE_HISTORY
    };
    #endregion

    /// <summary>Almカウントアップフラグ</summary>
    private bool enable = false;

    /// <summary>Alm情報(有効時のみ)</summary>
    private ALMInfo info;

    /// <summary>Almモジュール(有効時のみ)</summary>
    private IJPLMLIBDLL almModule = null;

    /// <summary>
    /// ALM情報クラスを初期化する
    /// </summary>
    public ALMManager() {
      this.info = new ALMInfo();
      this.enable = false;
      this.almModule = null;

      //レジストリからALMパスを取得
      string almPath = RegistryUtility.GetALMModulePath();
      //パスがnullなら、空文字（nullは不可）
      this.almModule = new IJPLMLIBDLL(almPath ?? string.Empty);
      //呼び出し可能ならフラグを上げる
      this.enable = this.almModule.CanCallFunc;
      // Disposed starts false so that the first Dispose call releases the module.
      this.Disposed = false;
    }
    ///<summary>デストラクタ Disposeされていないインスタンスを処理する</summary>
    ~ALMManager() {
      // The finalizer passes false, so only Dispose() releases the module, and the Disposed flag
      // lets the module be released at most once.
      this.Dispose(false);
    }
    
    /// <summary>破棄済みならtrue、まだならfalse</summary>
    protected bool Disposed {get; set;}

    /// <summary> 情報を増やす</summary>
    /// <param name="tag">タグ</param>
    public bool CountUp(ALMTag tag) {
      // A manager whose module could not be called gathers no counts at all.
      if(this.enable == false) {
        return false;
      }
      // tag.ToString() gives the enum member name, which matches the ALMInfo property name. False
      // also comes back when the stored value is not hex.
      return this.info.CountUp(tag.ToString());
    }

    /// <summary> フラグを立てる</summary>
    /// <param name="tag">タグ</param>
    /// <param name="tagValue">タグ持たか値</param>
    public bool SetPropertiesValue(ALMTag tag, String tagValue = null) {
      if(this.enable == false) {
        return false;
      }
      // Only FAVOITES_NUM and OPT_HISTORY_SETTING succeed; ALMInfo returns false for any other
      // tag.
      return this.info.SetPropertiesValue(tag.ToString(), tagValue);
    }

    /// <summary>指定プロパティ値を取得</summary>
    /// <param name="tag">プロパティを取得するプロパティ</param>
    /// <returns>プロパティ値</returns>
    public string GetPropertiesValue(ALMTag tag){
      // Reads the record file rather than this.info, so counts gathered since the last Save are
      // not included, and the enable flag is not checked.
      ALMInfo tmpInfo = this.LoadTmpFile();

      
      // The enum member name selects the ALMInfo property, as in CountUp.
      PropertyInfo info = typeof(ALMInfo).GetProperty(tag.ToString());

      //戻り値
      Int32 num = 0;

      //指定要素値取得
      Int32.TryParse(tmpInfo == null ? null : (string)info.GetValue(tmpInfo), System.Globalization.NumberStyles.HexNumber, null, out num);

      // The stored hex string is returned as decimal text, e.g. "1a" yields "26". A null or
      // non-hex value leaves num at 0 and gives "0".
      return num.ToString();
    }
    
    /// <summary>一時保存ファイルを読んで、情報をマージして記録ファイルに保存する</summary>
    /// <param name="withSend">送信も行うか</param>
    public bool Save(bool withSend = true) {
      // A disabled manager neither reads nor writes the record file.
      if(this.enable == false) {
        return false;
      }
      //戻り値
      bool isOK = true;
      //記録ファイルのインスタンス取得
      ALMInfo tmpInfo = this.LoadTmpFile();
      //取得した記録ファイルに情報をマージ
      this.info.Merge(tmpInfo ?? new ALMInfo());

      //プロパティ編集
      this.UpdateAppTags();
      //記録ファイル出力
      this.SaveTmpFile();
      if(withSend) {
        this.SendALMInfo();
      }

      //新規登録に備えて、新規インスタンス作成
      this.info = new ALMInfo();
      // isOK is never set to false, so an enabled Save returns true. Example: session PRINT_FL "2"
      // and file "5" give "7" in the file, and the new session starts at "0"; without that new
      // instance the same 2 would be added again on the next Save.
      return isOK;
    }
    
    public void Dispose() {
      this.Dispose(true);
      // SuppressFinalize stops the finalizer from running after an explicit Dispose.
      GC.SuppressFinalize(this);
    }
    
    /// <summary>ALMManager クラスのインスタンスが占有するリソースを解放します。</summary>
    /// <param name="disposing">現在マネージ状態にあれば true、強制廃棄状態にあれば false </param>
    protected virtual void Dispose(bool disposing) {
      // Repeated calls stop here, so the module is disposed only once.
      if(this.Disposed) {
        return;
      }
      //メソッド呼び出しがdisposingが true の場合は、マネージとアンマネージ両方の全てのリソースを解放
      if(disposing) {
        //デフォルト作成のdll参照インスタンスを破棄
        almModule.Dispose();
      }
      this.Disposed = true;
    }

    /// <summary>一時記録用のファイルを復元</summary>
    /// <returns>ALM情報(ファイルがない場合は新規作成 破損の場合はnullが返る)</returns>
    private ALMInfo LoadTmpFile() {
      // With no record file yet, the result is a fresh instance with every counter at "0" and the
      // string tags null.
      ALMInfo logInfo = new ALMInfo();
      
      BinaryFileReader<ALMInfo> fileReader = new BinaryFileReader<ALMInfo>();
      if(File.Exists(ALM_TMP_FILE_PATH)) {
        // When the file exists, whatever the reader returns replaces the fresh instance.
        logInfo = fileReader.ReadData(ALM_TMP_FILE_PATH);
      }
      return logInfo;
    }
    
    /// <summary>一時記録ファイルを保存する</summary>
    private void SaveTmpFile() {
      // The file at ALM_TMP_FILE_PATH receives this.info, which after Merge holds the earlier file
      // counts plus the session counts.
      BinaryFileWriter<ALMInfo> writer = new BinaryFileWriter<ALMInfo>(ALM_TMP_FILE_PATH);
      writer.WriteData(this.info);
    }

    /// <summary>アプリケーション関連の項目設定</summary>
    private void UpdateAppTags() {
      if(this.info.Application == null || this.info.Application.Length == 0) {
        // A name already set, either by the session or taken from the file during Merge, is kept.
        this.info.Application = APPLICATION_NAME;
      }
      // LogVer is always replaced with the current format version, whatever the file held.
      this.info.LogVer = ALMInfo.GetCurrentLogVerString();
      if(this.info.FirstTime == null || this.info.FirstTime.Length == 0) {
        // Merge copies FirstTime from the file when the session has none, so this date is written
        // only on the first Save and kept after that.
        this.info.FirstTime = DateTime.Now.ToString("yyyy-MM-dd");
      }
      Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
      // Major.minor.build of the assembly containing this code; the revision number is left out.
      this.info.Version = string.Format("{0}.{1}.{2}", ver.Major, ver.Minor, ver.Build); 
    }
    
    /// <summary>ALM多機能センター側にログファイルを送る</summary>
    private void SendALMInfo() {
      // The module receives the monthly file name, an empty string and the compact XML from
      // ToWriteAppInfoFormat.
      this.almModule.WriteAppInfo(this.GetFileNameALM(), string.Empty, this.info.ToWriteAppInfoFormat());
    }
    
    /// <summary>ファイル名</summary>
    /// <returns>ファイル名</returns>
    private string GetFileNameALM() {
      //年月の文字列
      DateTime now = DateTime.Today;
      // The name ends with a two-digit year and two-digit month, so every send within one month
      // uses the same name.
      return string.Format("Easy-LayoutEditor{0}", now.ToString("yyMM"));
    }
  }
}
