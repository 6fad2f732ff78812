/*
 * Holds the parameters of one edit as a mutable set of properties, mostly in Src and Dst pairs
 * that record the state before and after the edit. An instance is filled in before an edit and
 * carried inside an EditSnapShot, and the commands read it back both to apply the edit and to
 * reverse it. EditSnapShot exposes Target, Index, SrcCpptElementName, SrcCpptOptionName,
 * DstCpptOptionName, SrcIsAuto and DstIsAuto, so the undo and redo queries in OperationManager
 * depend on these being set. Every member is an auto-property with no checks, so any value,
 * including null, is stored as given.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using Elp.Config;
using Elp.Pages;
using Elp.Pages.Interfaces;

namespace Elp.Command
{
	/// <summary>
	/// 編集用パラメータ構造体
	/// </summary>
	public class EditInfoContainer
    {
        #region ObjectProperty

        /// <summary>
        /// 編集対象オブジェクトの回転度
        /// </summary>
        public int Degree { get; set; }

        /// <summary>
        /// 編集対象オブジェクトの拡大率
        /// </summary>
        public double Scale { get; set; }

        /// <summary>
        /// 枠なし印刷オフセット
        /// </summary>
        public Size BorderlessArea { get; set; }

        /// <summary>
        /// 編集対象オブジェクトのページ数
        /// </summary>
        public int PageCount { get; set; }

        /// <summary>
        /// 編集対象オブジェクトの移動前ページ数
        /// </summary>
        public int SrcPage { get; set; }

        /// <summary>
        /// 編集対象オブジェクトの移動後ページ数
        /// </summary>
        public int DstPage { get; set; }

        /// <summary>
        /// 編集対象オブジェクトのオブジェクトの幅
        /// </summary>
        public double SrcObjectWidth { get; set; }

        /// <summary>
        /// 編集対象オブジェクトのオブジェクトの高さ
        /// </summary>
        public double SrcObjectHeight { get; set; }

        /// <summary>
        /// 編集対象オブジェクトの移動前クリッピング情報
        /// </summary>
        public Point[] SrcClip { get; set; }

        /// <summary>
        /// 編集対象オブジェクトの移動後クリッピング情報
        /// </summary>
        public Point[] DstClip { get; set; }

        /// <summary>
        /// 座標変換行列
        /// </summary>
        public GeneralTransform Gt { get; set; }

        /// <summary>
        /// 編集対象オブジェクトのオブジェクトの所属論理ページ
        /// </summary>
        public LogicalPage OwnerLogicalPage { get; set; }

        /// <summary>
        /// 編集対象オブジェクトのオブジェクトの所属物理ページ
        /// </summary>
        public PhysicalPage OwnerPhysicalPage { get; set; }

        /// <summary>
        /// 編集対象オブジェクトのオブジェクト
        /// </summary>
		public ImageInfo OwnerImageInfo { get; set; }

        /// <summary>
        /// 編集対象オブジェクトの位置
        /// </summary>
        public Point SrcPos { get; set; }
        #endregion

        #region Other

        /// <summary>
        /// 編集対象オブジェクトが移動する場合の移動前コンテナID
        /// </summary>
        public IPageElementContainer SrcContainer { get; set; }

		/// <summary>
        /// 編集対象オブジェクトが移動する場合の移動後コンテナID
        /// </summary>
        public IPageElementContainer DstContainer { get; set; }

        /// <summary>
        /// ドラッグ開始座標
        /// </summary>
        public Point DragStartPos { get; set; }

        /// <summary>
        /// ドラッグ終了座標
        /// </summary>
        public Point DragEndPos { get; set; }

        /// <summary>
        /// 操作対象
        /// </summary>
        public IOperationInfo Target { get; set; }

        /// <summary>
        /// 編集対象オブジェクトコレクション
        /// </summary>
        public ObservableCollection<ImageInfo> EditObjectCollention { get; set; }

        /// <summary>
        /// 配置領域情報のインデックス
        /// </summary>
        public int Index { get; set; } = -1;

        /// <summary>
        /// 移動前順序(物理ページ単位)
        /// </summary>
        public int IndexofPP { get; set; } = -1;

        /// <summary>
        /// 移動前の物理ページのインデックス
        /// </summary>
        public int SrcIndexofPP { get; set; } = -1;

        /// <summary>
        /// 移動前の論理ページのインデックス
        /// </summary>
        public int SrcIndexofLP { get; set; } = -1;

        /// <summary>
        /// 移動後の物理ページのインデックス
        /// </summary>
        public int DstIndexofPP { get; set; } = -1;

        /// <summary>
        /// 移動後の論理ページのインデックス
        /// </summary>
        public int DstIndexofLP { get; set; } = -1;

        /// <summary>
        /// 編集対象オブジェクトの編集対象オブジェクトの位置インデックス
        /// </summary>
        public int EditObjectIndex { get; set; }

        /// <summary>
        /// 編集 配置・サイズ計算結果 配置領域。ギャップを含まないイメージ領域。一部のCommand(ImageMoveSelectObjectCommand)でしか使われていない。
        /// </summary>
        public Rect PostRect { get; set; }

        /// <summary>
        /// 編集 配置・サイズ計算結果 配置領域がギャップを含むかどうか。一部のCommand(ImageMoveCommand, LogicalPageResizeExecutor(主にDefault実装))でしか使われていない。
        /// </summary>
        public bool IsPostRectIncludeGap { get; set; }

        /// <summary>
        /// 論理ページの枠領域
        /// </summary>
        public Rect PageRect { get; set; }

        /// <summary>
        /// 移動後位置
        /// </summary>
        public Point DstPos { get; set; }

        /// <summary>
        /// 印刷用紙の幅(単位:pixel)
        /// </summary>
        public double PaperWidth { get; set; }

        /// <summary>
        /// 印刷用紙の長さ(単位:pixel)
        /// </summary>
        public double PaperLength { get; set; }

        /// <summary>
        /// 印刷用紙の余白(pixel)
        /// </summary>
        public double MarginX { get; set; }

        /// <summary>
        /// 印刷用紙の幅
        /// </summary>
        public double DstPaperWidth { get; set; }

        /// <summary>
        /// 印刷用紙の高さ
        /// </summary>
        public double DstPaperHeight { get; set; }

        /// <summary>
        /// 移動前印刷用紙の幅
        /// </summary>
        public double SrcPaperWidth { get; set; }

        /// <summary>
        /// 移動前印刷用紙の高さ
        /// </summary>
        public double SrcPaperHeight { get; set; }

        /// <summary>
        /// フィット用紙の幅
        /// </summary>
        public double FitPaperWidth { get; set; }

        /// <summary>
        /// フィット用紙の高さ
        /// </summary>
        public double FitPaperHeight { get; set; }

        /// <summary>
        /// 移動前回転角度
        /// </summary>
        public int SrcRotateAngle { get; set; }

        /// <summary>
        /// 移動後回転角度
        /// </summary>
        public int DstRotateAngle { get; set; }

        /// <summary>
        /// 拡大率
        /// </summary>
        public double SrcScale { get; set; }

        /// <summary>
        /// 印刷用紙に対してのフィット方向
        /// </summary>
        public bool IsFitVertical { get; set; }

        /// <summary>
        /// CPPT要素名
        /// </summary>
        public string SrcCpptElementName { get; set; }

        /// <summary>
        /// CPPT表示名
        /// </summary>
		public string SrcCpptOptionName { get; set; }

		/// <summary>
		/// DST CPPT表示名
		/// </summary>
		public string DstCpptOptionName { get; set; }

        /// <summary>
        /// オートの値(どうやら disp_name の値が Auto になっているものはオートのようだ)
        /// </summary>
        public bool SrcIsAuto { get; set; }

        /// <summary>
        /// Dst側がオートの値(どうやら dispname の値が Auto になっているものはオートのようだ)
        /// </summary>
        public bool DstIsAuto { get; set; }

        /// <summary>
        /// 移動後が余白設定かどうか
        /// </summary>
        public bool DstIsWhiteSpace { get; set; }

        /// <summary>
        /// 移動前が余白設定かどうか
        /// </summary>
        public bool SrcIsWhiteSpace { get; set; }

        /// <summary>
        /// CPPTサイズ
        /// </summary>
        public Size SrcSize { get; set; }

        /// <summary>
        /// 移動後CPPTサイズ
        /// </summary>
        public Size DstSize { get; set; }

        /// <summary>
        /// 外部ドライバライブラリ CanonPrintingPrintTicket
        /// </summary>
        [CLSCompliant(false)]
        public Canon.IJ.PrinterExtensionLibrary.CanonPrintingPrintTicket CPPT { get; set; }

        /// <summary>
        /// プリンター余白
        /// </summary>
        public Thickness PrinterMargin { get; set; }

        /// <summary>
        /// 元用紙論理ページ枠情報
        /// </summary>
        public Rect SrcLogicalPageRect { get; set; }

        /// <summary>
        /// 先用紙論理ページ枠情報
        /// </summary>
        public Rect DstLogicalPageRect { get; set; }

        /// <summary>
        /// 元用紙論理ページ枠情報
        /// </summary>
        public Rect? SrcLogicalPageFrameRect { get; set; }

        /// <summary>
        /// 先用紙論理ページ枠情報
        /// </summary>
        public Rect? DstLogicalPageFrameRect { get; set; }

        /// <summary>
        /// CPPT対比情報
        /// </summary>
		public ELPSettingInfo ElpSettingInfo { get; set; }

		/// <summary>
		/// Elpエレメント名
		/// </summary>
		public string ElpElementName { get; set; }

		/// <summary>
		/// Typed as object, so whatever option value was stored comes back unchanged and must be
		/// cast to the type that was put in. It is null until assigned.
		/// </summary>
		public object DstOption { get; set; }

		/// <summary>
		/// Paired with DstOption as the before value of the same option. It is likewise untyped and
		/// null until set.
		/// </summary>
		public object SrcOption { get; set; }

        /// <summary>
        /// 編集対象オブジェクトの元が枠なし設定かどうか
        /// </summary>
        public bool SrcIsBorderless { get; set; }

        /// <summary>
        /// 編集対象オブジェクトの編集後が枠なし設定かどうか
        /// </summary>
        public bool DstIsBorderless { get; set; }

        /// <summary>
        /// Z順序
        /// </summary>
        public int ZOrderIndex { get; set;}

        /// <summary>
        /// Z順序
        /// </summary>
        public int AfterZOrderIndex { get; set; }

        /// <summary>
        /// 編集対象オブジェクトが移動する場合の移動前の変換行列
        /// </summary>
        public Transform SrcTransformMatrix {get;set;}

        /// <summary>
        /// シートを構成するオブジェクト数
        /// </summary>
        public int SrcObjectNum { get; set; }

        /// <summary>
        /// シートを構成するオブジェクト数
        /// </summary>
        public int DstObjectNum { get; set; }

        /// <summary>
        /// 用紙向き(移動前)
        /// </summary>
        public string SrcOrientation { get; set; }

        /// <summary>
        /// 用紙向き(移動後)
        /// </summary>
        public string DstOrientation { get; set; }

        /// <summary>
        /// 用紙サイズ（移動前）
        /// </summary>
        public string SrcMediaSize { get; set; }

        /// <summary>
        /// 用紙サイズ（移動後）
        /// </summary>
        public string DstMediaSize { get; set; }

        /// <summary>
        /// ユーザー定義サイズの幅（移動前）
        /// </summary>
        public int SrcCustomMediaSizeWidth { get; set; }

        /// <summary>
        /// ユーザー定義サイズの長さ（移動前）
        /// </summary>
        public int SrcCustomMediaSizeLength { get; set; }

        /// <summary>
        /// ユーザー定義サイズの幅（移動後）
        /// </summary>
        public int DstCustomMediaSizeWidth { get; set; }

        /// <summary>
        /// ユーザー定義サイズの長さ（移動後）
        /// </summary>
        public int DstCustomMediaSizeLength { get; set; }

        /// <summary>
        /// 隣接するオブジェクトとの距離（移動前)（LandscapeGutter/PageGutter)
        /// </summary>
        public double SrcPixelGutter { get; set; }

        /// <summary>
        /// 隣接するオブジェクトとの距離（移動後)（LandscapeGutter/PageGutter)
        /// </summary>
        public double DstPixelGutter { get; set; }

        /// <summary>
		/// オブジェクトの順番入れ替え実施済み情報
        /// </summary>
        public bool IsUserObjectChanged { get; set; }
        /// <summary>
        /// Cpptエレメント情報のリスト
        /// </summary>
        public List<CpptElement> CpptElementList { get; set; }

		#endregion

	}

	/// <summary>
	/// Records one element's option change as text: its name plus the values before and after the
	/// edit. Instances are gathered in EditInfoContainer.CpptElementList.
	/// </summary>
	public class CpptElement
	{
		/// <summary>
		/// These are public fields rather than properties, and all three start as null until
		/// assigned.
		/// </summary>
		public string ElementName;
		public string SrcOptionValue;
		public string DstOptionValue;
	}
}
