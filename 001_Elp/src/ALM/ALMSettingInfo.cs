/*
 * Holds per-job flags about mode actions: job deletion, pages added or removed in free layout,
 * white pages added to image documents, moved template objects, and printing from a project file
 * or from history. Only four of the seven flags are saved and restored through the IRestorable
 * pair, while the copy constructor copies all seven.
 */
using System.Linq;

namespace Elp.ALM {
  /// <summary>アプリケーション設定ファイル - ALMパート</summary>
  public class ALMSettingInfo : Config.IRestorable {

    /// <summary>ジョブ削除を行った場合はtrue</summary>
    public bool IsDeletedJob {get; set;}

    /// <summary>フリーレイアウトにページ追加を行った場合はtrue</summary>
    public bool FreeLayoutPageAdded { get; set; }

    /// <summary>フリーレイアウトにページ削除を行った場合はtrue</summary>
    public bool FreeLayoutPageDeleted { get; set; }

    /// <summary>画像ドキュメント除外機能で画像の上下左右が除外されたファイルをタイル配置/フリーレイアウトに表示して印刷を開始すれば真</summary>
    public bool PictureDocumentWhitePageAdded { get; set; }

    /// <summary>プリントテンプレートのオブジェクトを1つでも動かしたら真</summary>
    public bool PosterObjectMoved { get; set; }

    /// <summary>プロジェクトからの印刷であれば真</summary>
    public bool DatasFromProjectFile { get; set; }

    /// <summary>履歴からの印刷であれば真とする</summary>
    public bool RestorePrintHistoryFlg { get; set; }

    /// <summary>初期化</summary>
    public ALMSettingInfo() { }

    /// <summary>コピーコンストラクタ</summary>
    /// <param name="source">from</param>
    public ALMSettingInfo(ALMSettingInfo source) {
      // All seven flags are copied, including the three that GetRestoreInfo never writes.
      this.IsDeletedJob = source.IsDeletedJob;
      this.FreeLayoutPageAdded = source.FreeLayoutPageAdded;
      this.FreeLayoutPageDeleted = source.FreeLayoutPageDeleted;
      this.PictureDocumentWhitePageAdded = source.PictureDocumentWhitePageAdded;
      this.PosterObjectMoved = source.PosterObjectMoved;
      this.DatasFromProjectFile = source.DatasFromProjectFile;
      this.RestorePrintHistoryFlg = source.RestorePrintHistoryFlg;
    }
    /// <summary>リストア時の初期化</summary>
    /// <param name="info">復元情報</param>
    public ALMSettingInfo(Config.RestoreInfo info) : this() {
      // Only these four keys are read, each with false as the fallback argument; IsDeletedJob,
      // DatasFromProjectFile and RestorePrintHistoryFlg keep their default false after a restore.
      this.FreeLayoutPageAdded = info.GetValue<bool>("FreeLayoutPageAdded", false);
      this.FreeLayoutPageDeleted = info.GetValue<bool>("FreeLayoutPageDeleted", false);
      this.PictureDocumentWhitePageAdded = info.GetValue<bool>("PictureDocumentWhitePageAdded", false);
      this.PosterObjectMoved = info.GetValue<bool>("PosterObjectMoved", false);
    }

    #region IRestorable Members
    /// <summary>復元情報インスタンス作成</summary>
    /// <returns>バージョン付きの復元情報</returns>
    public Config.RestoreInfo GetRestoreInfo() {
      // The key names added below must match those read in the restore constructor exactly, or a
      // restore falls back to false for that flag.
      Config.RestoreInfo restoreInfo = new Elp.Config.RestoreInfo("ALMSettingInfo", 1, 0);
      restoreInfo.AddValue("FreeLayoutPageAdded", this.FreeLayoutPageAdded);
      restoreInfo.AddValue("FreeLayoutPageDeleted", this.FreeLayoutPageDeleted);
      restoreInfo.AddValue("PictureDocumentWhitePageAdded", this.PictureDocumentWhitePageAdded);
      restoreInfo.AddValue("PosterObjectMoved", this.PosterObjectMoved);
      return restoreInfo;
    }
    #endregion

    /// <summary>ALM行うモード選択情報のリセット</summary>
    public void ResetModeSetting() {
      // Six flags are cleared here; IsDeletedJob keeps its current value.
      this.FreeLayoutPageAdded = false;
      this.FreeLayoutPageDeleted = false;
      this.PictureDocumentWhitePageAdded = false;
      this.PosterObjectMoved = false;
      this.DatasFromProjectFile = false;
      this.RestorePrintHistoryFlg = false;
    }
  }
}
