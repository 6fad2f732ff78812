/*
 * Serves as the shared view model for the screens where the user picks saved images and lays them
 * out for printing. The constructor builds its own collection of XpsFileManagement objects, one
 * made from each item the configuration holds. It also starts the thumbnail panel at the medium
 * size. Setting ScaleUnitType routes through PanelScalingChange, which pushes a width and height
 * to the bound view. Each time the screen is entered, OnNavigatePage clears every check mark and
 * then checks one thumbnail from the selected files: the remembered SelectedThumbnail if it is
 * present, or else the first one.
 */
using Elp;

using Elp.Config;
using Elp.Defines;
using Elp.Util;
using EasyLayoutPrint.ViewModels.BarViewModels;
using EasyLayoutPrint.ViewModels.Defines;
using EasyLayoutPrint.ViewModels.OperationAreaViewModels;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace EasyLayoutPrint.ViewModels.PageViewModels
{
    /// <summary>
    /// 写真と画像（方式・レイアウト）を選択する画面の共用ビューモデル
    /// </summary>
    public abstract class ImageSelectPageViewModelBase : MainPageViewModelBase
    {
        public ImageSelectPageViewModelBase(MainModel model,
            PageNavigateAreaViewModel pageNavi,
            StatusBarViewModel statusBarVM)
            : base(model, pageNavi, statusBarVM)
        {
            // The medium size matches the scaleUnitType field's initial Medium value, so the panel
            // and the chosen scale agree before any setter runs.
            selectImagePanelHeight = MediumPanelSize.Height;
            selectImagePanelWidth = MediumPanelSize.Width;
            // Each configured item is passed to a new XpsFileManagement instance, so this
            // collection holds objects separate from those in the configuration list.
            fileManageCollection = new ObservableCollection<XpsFileManagement>();
            MainModel.ConfigManagement.FileManageCollection.ForEach(item =>
            {
                fileManageCollection.Add(new XpsFileManagement(item));
            });
        }
        #region "定数"

        //サムネイルをラジオボタン形式にしたことにより編集しました。
        private static readonly int RadioButtonPadding = 5;
        /// <summary>
        /// サムネイル列のサイズ
        /// </summary>
        private static readonly Size SmallPanelSize = new Size((double)(120 + RadioButtonPadding), (double)(126 + RadioButtonPadding));
        /// <summary>
        /// Each size is its base dimensions plus RadioButtonPadding on both axes; for example,
        /// medium gives 182+5 by 192+5, which is 187 by 197.
        /// </summary>
        private static readonly Size MediumPanelSize = new Size((double)(182 + RadioButtonPadding), (double)(192 + RadioButtonPadding));
        private static readonly Size LargePanelSize = new Size((double)(274 + RadioButtonPadding), (double)(288 + RadioButtonPadding));
        #endregion //"定数"

        #region "メンバ変数"

        /// <summary>
        /// ファイル保存情報一覧
        /// </summary>
        private ObservableCollection<XpsFileManagement> fileManageCollection;

        /// <summary>
        /// サムネイルサイズの編集パターン
        /// </summary>
        private ScaleUnitTypes scaleUnitType = ScaleUnitTypes.Medium;

        /// <summary>
        /// サムネイルパネルの縦幅
        /// </summary>
        private double selectImagePanelHeight;

        /// <summary>
        /// サムネイルパネルの横幅
        /// </summary>
        private double selectImagePanelWidth;

        #endregion //"メンバ変数"
        #region "プロパティ"
        /// <summary>
        /// ガイドバー情報インスタンス
        /// </summary>
        public abstract List<GuideBarItem> GuideBarItemList { get; }

        /// <summary>
        /// 写真と画像の選択ページ番号
        /// </summary>
        public abstract int ImageSelectPageIndex { get; }

        /// <summary>
        /// ファイル保存情報一覧
        /// </summary>
        public ObservableCollection<XpsFileManagement> FileManageCollection
        {
            get { return this.fileManageCollection; }
        }

        /// <summary>
        /// 選択状態のファイルマネージャ一覧
        /// </summary>
        public IEnumerable<XpsFileManagement> SelectedFileManageCollection
        {
            // Built fresh on every read, so the result follows the current IsSelected flags rather
            // than a snapshot.
            get { return GetSelectedFileManageCollection(); }
        }

        /// <summary>
        /// レイアウト編集パターン
        /// <remarks>
        /// ジョブ（base work）、写真、描画、コピー枚数
        /// </remarks>
        /// </summary>
        public EnumModeType EditMode
        {
            get
            {
                return MainModel.EnumModeType;
            }
        }

        /// <summary>
        /// サムネイルパネルの縦幅
        /// </summary>
        public double SelectImagePanelHeight
        {
            get
            {
                return this.selectImagePanelHeight;
            }

            set
            {
                this.selectImagePanelHeight = value;
                // Raising change notification here lets PanelScalingChange update the bound panel
                // just by assigning this property.
                NotifyPropertyChanged("SelectImagePanelHeight");
            }
        }

        /// <summary>
        /// サムネイルパネルの横幅
        /// </summary>
        public double SelectImagePanelWidth
        {
            get
            {
                return this.selectImagePanelWidth;
            }

            set
            {
                this.selectImagePanelWidth = value;
                NotifyPropertyChanged("SelectImagePanelWidth");
            }
        }

        /// <summary>
        /// サムネイルサイズ一覧
        /// </summary>
        public ObservableCollection<GuideBarItem> ScaleUnitDic
        {
            get { return GuideBarDefine.ViewScalingList; }
        }

        /// <summary>
        /// サムネイルサイズ選択肢
        /// </summary>
        public virtual ScaleUnitTypes ScaleUnitType
        {
            // The setter stores the value before resizing, so PanelScalingChange and any handler
            // of the later ScaleUnitType notification both see the new value.
            get { return this.scaleUnitType; }
            set
            {
                this.scaleUnitType = value;
                // The resize raises SelectImagePanelHeight and SelectImagePanelWidth change
                // notifications first, and ScaleUnitType's own notification comes after them.
                PanelScalingChange(value);
                NotifyPropertyChanged("ScaleUnitType");
            }
        }

        /// <summary>
        /// 選択済みサムネイル
        /// </summary>
        public Thumbnail SelectedThumbnail { get; set; }
        #endregion //"プロパティ"

        /// <summary>
        /// サムネイルパネルサイズ変更
        /// </summary>
        /// <param name="selectedValue"></param>
        public void PanelScalingChange(ScaleUnitTypes selectedValue)
        {
            // Any value other than Large or Small, including Medium and unknown enum values, keeps
            // the medium size.
            Size unit = MediumPanelSize;
            switch (selectedValue)
            {
                case ScaleUnitTypes.Large: unit = LargePanelSize; break;
                case ScaleUnitTypes.Small: unit = SmallPanelSize; break;
                case ScaleUnitTypes.Medium:
                default: break;
            }
            SelectImagePanelHeight = unit.Height;
            SelectImagePanelWidth = unit.Width;
        }

        /// <summary>
        /// 本画面に遷移
        /// </summary>
        public override void OnNavigatePage()
        {
            base.OnNavigatePage();

            // The predicate below assigns false and returns that false, so no item ever matches
            // and FirstOrDefault walks the whole collection. This clears IsChecked on every
            // thumbnail of every file that had at least one thumbnail checked.
            FileManageCollection.ToList().ForEach(xfm =>
            {
                //中身が存在していれば
                if (xfm.ThumbnailCollection.Any(fm => fm.IsChecked))
                {
                    //フレームを存在しないにしてから格納

                    xfm.ThumbnailCollection.FirstOrDefault(t => t.IsChecked = false);
                }

            });

            // Thumbnails are gathered only from files whose IsSelected is set, in collection
            // order. If no file is selected, the list stays empty and nothing is checked.
            List<Thumbnail> thumbnailCollection = new List<Thumbnail>();
            SelectedFileManageCollection.ToList().ForEach(fm =>
            {
                fm.ThumbnailCollection.ToList().ForEach(t =>
                {
                    thumbnailCollection.Add(t);
                });
            });
            //前の画面で選んだサムネイルを表示してくれているのか
            if (SelectedThumbnail != null && thumbnailCollection.Any(thumbnail => thumbnail.ImageFileName.Equals(SelectedThumbnail.ImageFileName)))
            {
                // The preceding Any check guarantees a match, so FirstOrDefault cannot return null
                // here. Matching is by ImageFileName, so an equivalent thumbnail object with the
                // same file name also counts.
                thumbnailCollection.FirstOrDefault(thumbnail => thumbnail.ImageFileName.Equals(SelectedThumbnail.ImageFileName)).IsChecked = true;
            }
            else
            {
                //どれもチェックになってないなら最初の一個に入れておく
                Thumbnail firstThumbnail = thumbnailCollection.FirstOrDefault();
                // Null here means no selected file has any thumbnails, and then the screen is left
                // with nothing checked.
                if (firstThumbnail != null)
                {
                    firstThumbnail.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// 次回起動時どの画面から開始するか
        /// </summary>
        public virtual void SkipImageSelectPage()
        {

        }

        /// <summary>
        /// 後処理
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Returns early once disposed, so a repeated Dispose call never reaches the base
            // cleanup a second time.
            if (Disposed) return;
            base.Dispose(disposing);

        }

        /// <summary>
        /// 写真のパスをXPSファイルのパスに変換する
        /// </summary>
        /// <param name="imagePath">写真のパス</param>
        /// <returns>XPSファイル<see cref="XpsFileManagement"/></returns>
        protected IEnumerable<XpsFileManagement> GetXpsPathFromImagePath(string imagePath)
        {
            // Searches MainModel.FileManageItemsSource rather than this class's own
            // FileManageCollection. It yields null when MainModel or the source is null. The query
            // is deferred and runs only when enumerated, keeping the selected managers that
            // contain a thumbnail whose ImageFileName equals imagePath.
            return this.MainModel?
                .FileManageItemsSource?
                .Where(mgr => mgr.IsSelected && mgr.ThumbnailCollection.Any(thumbnail => thumbnail.ImageFileName.Equals(imagePath)));
        }

        /// <summary>
        /// 選択状態のファイルマネージャ一覧
        /// </summary>
        /// <returns>選択中のファイル管理一覧</returns>
        private IEnumerable<XpsFileManagement> GetSelectedFileManageCollection()
        {
            // Starts as an empty list so callers always receive a non-null sequence.
            IEnumerable<XpsFileManagement> selectedData = new List<XpsFileManagement>();
            if (FileManageCollection.Any(fm => fm.IsSelected))
            {
                // The Where result is deferred, so later changes to IsSelected show up when the
                // caller enumerates it.
                selectedData = FileManageCollection.Where(fm => fm.IsSelected);
            }
            return selectedData;
        }
    }
}
