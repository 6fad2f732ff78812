/*
 * Models one physical page placed on a print page: an observable list of page elements (logical
 * pages or images), the size and number of its source page, a four-corner placement rectangle
 * whose first corner gives Left and Top, a clip polygon, transforms, margin and orientation. Every
 * change to the element list, and every object-collection change inside a logical page added
 * through the list's change handler, ends up as the single PageElementCollectionChanged event.
 * Setting Left, Top, OrgWidth or OrgHeight always rebuilds Points through CreatePoints, so the
 * rectangle keeps the source page size. A page can be deep-copied with the copy constructor, or
 * saved with GetRestoreInfo and rebuilt by the RestoreInfo constructor, which reads back the same
 * keys. Dispose detaches the list handler, disposes the logical pages and drops all subscribers.
 */
using Elp.Common;
using Elp.Config;
using Elp.Defines;
using Elp.OperationModels;
using Elp.Pages.Interfaces;
using Elp.Properties;
using Elp.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Elp.Pages
{
    /// <summary>
    /// 物理ページのクラス
    /// </summary>
    public class PhysicalPage : BindableBase, IOperationInfo, IPageElementContainer, IRestorable
    {
        /// <summary>
        /// 用紙方向：縦
        /// </summary>
        private static readonly int PAGE_ORIENTATION_PORTRAIT = 1;

        /// <summary>
        /// 用紙方向
        /// </summary>
        private int pageOrientation = 0;

        #region new 親クラスから継承したメンバ変数

        /// <summary>
        /// 切り抜き領域座標
        /// </summary>
        private Point[] clip;

        /// <summary>
        /// マトリクス
        /// </summary>
        private Transform matrix;

        /// <summary>
        /// 元ページ高さ
        /// </summary>
        private double orgHeight;

        /// <summary>
        /// 元ページページ番号
        /// </summary>
        private int orgPageNum;

        /// <summary>
        /// 元ページ幅
        /// </summary>
        private double orgWidth;

        /// <summary>
        /// 貼り付け対象額縁の四角形用の座標データ
        /// </summary>
        private Point[] points;

        #endregion new 親クラスから継承したメンバ変数

        /// <summary>
        /// マージン
        /// </summary>
        private Thickness margin;

        /// <summary>
        /// レンダートランスフォーム
        /// </summary>
        private Transform renderTransform;

        /// <summary>
        /// Z-Order
        /// </summary>
        private int zOrderIndex;

        /// <summary>
        /// 選択フラグ
        /// </summary>
        private bool isSelected;

        /// <summary>
        /// PageElementCollection変更イベント
        /// </summary>
        public event EventHandler PageElementCollectionChanged;

        /// <summary>
        /// PageElement格納リストのプロパティ
        /// </summary>
        public ObservableCollection<PageElement> PageElementCollection
        { get; private set; }

        /// <summary>
        /// Z-Order
        /// </summary>
        public int ZOrderIndex
        {
            get { return this.zOrderIndex; }
            set
            {
                // Notifies only on a real change, so assigning the same index again raises
                // nothing.
                if (this.zOrderIndex != value)
                {
                    this.zOrderIndex = value;
                    NotifyPropertyChanged("ZOrderIndex");
                }
            }
        }

        /// <summary>
        /// 用紙方向
        /// </summary>
        public int PageOrientation
        {
            get { return this.pageOrientation; }
            set
            {
                // Only a different value raises notifications; the portrait flag is derived and
                // has no field of its own.
                if (this.pageOrientation != value)
                {
                    this.pageOrientation = value;
                    NotifyPropertyChanged("PageOrientation");
                    NotifyPropertyChanged("IsPageOrientationPortrait"); // 縦向きの判定も変わるので、併せて通知する。
                }
            }
        }

        /// <summary>
        /// 用紙方向が縦か
        /// </summary>
        public bool IsPageOrientationPortrait
        {
            // Only the value 1 counts as portrait; the default 0 and every other value read as not
            // portrait.
            get { return this.pageOrientation == PAGE_ORIENTATION_PORTRAIT; }
        }

        #region new 親クラスから継承したプロパティ

        /// <summary>
        /// 切り抜き領域座標
        /// </summary>
        public Point[] Clip
        {
            get
            {
                return this.clip;
            }
            set
            {
                // Arrays compare by reference, so editing a corner of the current array in place
                // raises no notification; assign a new array, as InitClip does.
                if (this.clip != value)
                {
                    this.clip = value;
                    NotifyPropertyChanged("Clip");
                }
            }
        }

        /// <summary>
        /// マトリクス
        /// </summary>
        public Transform Matrix
        {
            get
            {
                return this.matrix;
            }
            set
            {
                // Transforms compare by reference here, so only assigning another instance
                // notifies.
                if (this.matrix != value)
                {
                    this.matrix = value;
                    NotifyPropertyChanged("Matrix");
                }
            }
        }

        /// <summary>
        /// 元ページ高さ
        /// </summary>
        public double OrgHeight
        {
            get
            {
                return this.orgHeight;
            }
            set
            {
                // Doubles compare exactly, so any tiny difference counts as a change and rebuilds
                // Points.
                if (this.orgHeight != value)
                {
                    // The field is set before Points is rebuilt so that CreatePoints reads the new
                    // height; CreatePoints also reads Left and Top from the current Points, so
                    // Points must not be null here.
                    this.orgHeight = value;
                    NotifyPropertyChanged("OrgHeight");
                    // OrgWidthかOrgHeight変らないと描画が更新されないので、OrgHeightかOrgWidthを更新した
                    // ときは、必ずPointsを更新する。
                    this.Points = CreatePoints(this.Left, this.Top);
                }
            }
        }

        /// <summary>
        /// 元ページページ番号
        /// </summary>
        public int OrgPageNum
        {
            get
            {
                return this.orgPageNum;
            }
            set
            {
                if (this.orgPageNum != value)
                {
                    this.orgPageNum = value;
                    NotifyPropertyChanged("OrgPageNum");
                }
            }
        }

        /// <summary>
        /// 元ページ幅
        /// </summary>
        public double OrgWidth
        {
            get
            {
                return this.orgWidth;
            }
            set
            {
                if (this.orgWidth != value)
                {
                    // Same order as OrgHeight: with the page at Left 10, Top 20, a height of 50
                    // and a new width of 100, the corners become (10,20), (110,20), (110,70),
                    // (10,70).
                    this.orgWidth = value;
                    NotifyPropertyChanged("OrgWidth");
                    // OrgWidthかOrgHeight変らないと描画が更新されないので、OrgHeightかOrgWidthを更新した
                    // ときは、必ずPointsを更新する。
                    this.Points = CreatePoints(this.Left, this.Top);
                }
            }
        }

        /// <summary>
        /// 貼り付け対象額縁の四角形用の座標データ
        /// </summary>
        public Point[] Points
        {
            get
            {
                return this.points;
            }
            set
            {
                // Left and Top are read from this array, so their change is announced together
                // with Points; reference comparison applies as for Clip.
                if (this.points != value)
                {
                    this.points = value;
                    NotifyPropertyChanged("Points");
                    NotifyPropertyChanged("Left");
                    NotifyPropertyChanged("Top");
                }
            }
        }

        /// <summary>
        /// 貼り付け領域の左上座標X
        /// </summary>
        public double Left
        {
            get
            {
                // Reads the top-left corner straight from Points, so it needs a non-null Points
                // array with at least POINT_COUNT entries.
                return this.Points[PointDefine.LEFT_TOP_INDEX].X;
            }
            set
            {
                // Keeps Top and the source size and replaces the whole corner array, which makes
                // the Points setter notify.
                this.Points = CreatePoints(value, this.Top);
            }
        }

        /// <summary>
        /// 貼り付け領域の左上座標Y
        /// </summary>
        public double Top
        {
            get
            {
                return this.Points[PointDefine.LEFT_TOP_INDEX].Y;
            }
            set
            {
                // Keeps Left and the source size and replaces the whole corner array.
                this.Points = CreatePoints(this.Left, value);
            }
        }
        #endregion new 親クラスから継承したプロパティ

        /// <summary>
        /// 余白
        /// </summary>
        public Thickness Margin
        {
            get
            {
                return this.margin;
            }
            set
            {
                // Thickness is a struct, so this compares all four sides by value.
                if (value != this.margin)
                {
                    this.margin = value;
                    NotifyPropertyChanged("Margin");
                }
            }
        }

        /// <summary>
        /// レンダートランスフォーム
        /// </summary>
        public Transform RenderTransform
        {
            get
            {
                return this.renderTransform;
            }
            set
            {
                if (this.renderTransform != value)
                {
                    this.renderTransform = value;
                    NotifyPropertyChanged("RenderTransform");
                }
            }
        }

        /// <summary>
        /// 選択フラグ
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
            }
        }

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PhysicalPage()
            : base()
        {
            // The handler is attached once here; constructors that replace the collection must
            // attach it again.
            this.PageElementCollection = new ObservableCollection<PageElement>();
            this.PageElementCollection.CollectionChanged += OnPageElementCollectionChanged;
            // Both corner arrays start as POINT_COUNT default points, all at the origin, until
            // real coordinates are set.
            this.points = new Point[PointDefine.POINT_COUNT];
            this.clip = new Point[PointDefine.POINT_COUNT];
            // New pages start selected.
            this.isSelected = true;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="physicalPage">PhysicalPageのインスタンス</param>
        public PhysicalPage(PhysicalPage physicalPage)
            : this()
        {
            // A null source leaves the defaults from the parameterless constructor: an empty list
            // and corners at the origin.
            if (physicalPage == null)
            {
                return;
            }

            if (physicalPage.Matrix != null)
            {
                // Cloned so that changing the copy's transform does not affect the source.
                this.matrix = physicalPage.Matrix.Clone();
            }

            if (physicalPage.Points != null)
            {
                // Point is a struct, so the corners are copied by value into the array created by
                // this(); the source array must not be longer than POINT_COUNT.
                physicalPage.Points.CopyTo(this.points, 0);
            }
            else
            {
                // Without source corners the rectangle is placed at the origin with the source
                // page size, listed clockwise from the top-left corner.
                this.points = new[]
                {
                    new Point(0, 0),
                    new Point(physicalPage.OrgWidth, 0),
                    new Point(physicalPage.OrgWidth, physicalPage.OrgHeight),
                    new Point(0, physicalPage.OrgHeight),
                };
            }

            if (physicalPage.Clip != null)
            {
                physicalPage.Clip.CopyTo(this.clip, 0);
            }
            else
            {
                // The clip gets the same full-page fallback as the corners.
                this.clip = new[]
                {
                    new Point(0, 0),
                    new Point(physicalPage.OrgWidth, 0),
                    new Point(physicalPage.OrgWidth, physicalPage.OrgHeight),
                    new Point(0, physicalPage.OrgHeight),
                };
            }

            // ZOrderIndex and RenderTransform are not copied, and IsSelected stays true from the
            // default constructor.
            this.margin = physicalPage.margin;
            this.orgHeight = physicalPage.OrgHeight;
            this.orgPageNum = physicalPage.OrgPageNum;
            this.orgWidth = physicalPage.OrgWidth;
            this.pageOrientation = physicalPage.PageOrientation;

            // Each element is rebuilt through its own copy constructor; an element whose exact
            // type is not LogicalPage is cast to ImageInfo, and that cast throws
            // InvalidCastException for any other type.
            var newList = physicalPage.PageElementCollection.Select(i =>
            {
                PageElement newPageContent = null;

                if (i.GetType().Equals(typeof(LogicalPage)))
                {
                    newPageContent = new LogicalPage((LogicalPage)i);
                }
                else
                {
                    newPageContent = new ImageInfo((ImageInfo)i);
                }
                return newPageContent;
            });

            // The lazy Select runs here, once; the new collection replaces the empty one from
            // this(), so the change handler has to be attached to it on the next line.
            this.PageElementCollection = new ObservableCollection<PageElement>(newList);
            this.PageElementCollection.CollectionChanged += OnPageElementCollectionChanged;
        }

        /// <summary>
        /// Restores a page saved by GetRestoreInfo; a missing key gives its default, so Clip,
        /// Matrix, Points and RenderTransform can come back null.
        /// </summary>
        public PhysicalPage(RestoreInfo info)
            : this()
        {
            this.zOrderIndex = info.GetValue("ZOrderIndex", 0);
            this.pageOrientation = info.GetValue("PageOrientation", 0);
            this.clip = info.GetValue<Point[]>("Clip", null);
            this.matrix = info.GetValue<Transform>("Matrix", null);
            this.orgHeight = info.GetValue<double>("OrgHeight", 0);
            this.orgPageNum = info.GetValue<int>("OrgPageNum", 0);
            this.orgWidth = info.GetValue<double>("OrgWidth", 0);
            this.points = info.GetValue<Point[]>("Points", null);
            this.margin = info.GetValue<Thickness>("Margin", default(Thickness));
            this.renderTransform = info.GetValue<Transform>("RenderTransform", null);
            this.isSelected = info.GetValue<bool>("IsSelected", false);
            IEnumerable<IRestorable> children;
            // Children are added one by one through the collection, so the change handler runs for
            // each one and hooks the logical pages; restored objects that are not PageElement are
            // skipped.
            if(info.TryGetValue("PageElementCollection",out children))
            {
                foreach(IRestorable restorable in children )
                {
                    PageElement element = restorable as PageElement;
                    if(element!=null )
                    {
                        this.PageElementCollection.Add(element);
                    }
                }       
            }
        }

        #endregion コンストラクタ

        #region デストラクタ
        /// <summary>
        /// リソースの開放処理
        /// </summary>
        /// <param name="disposing">True:Disposeの呼び出し</param>
        protected override void Dispose(bool disposing)
        {
            // Repeated calls are no-ops once the base class has marked the object disposed.
            if (this.Disposed)
            {
                return;
            }

            // 追加リソースあれば設定
            if (disposing)
            {
                // イベントハンドラの削除
                this.PageElementCollection.CollectionChanged -= OnPageElementCollectionChanged;

                // PageElementCollection格納クラスのDispose処理
                this.PageElementCollection.Where(i => i is LogicalPage)
                                          .ToList()
                                          .ForEach(i =>
                                          {
                                              // Only the LogicalPage elements are disposed; other
                                              // elements are removed by Clear below without being
                                              // disposed.
                                              i?.Dispose();
                                          });
                // The handler was detached first, so clearing raises no
                // PageElementCollectionChanged.
                this.PageElementCollection.Clear();

                // After this, LoadContent and UnloadContent do nothing because of their null
                // checks, while Add, InsertAt, Remove and RemoveAt throw NullReferenceException.
                this.PageElementCollection = null;
                if (this.PageElementCollectionChanged != null)
                {
                    // GetInvocationList returns a snapshot array, so removing subscribers while
                    // looping over it is allowed.
                    foreach (var subscriber in this.PageElementCollectionChanged?.GetInvocationList())
                    {
                        this.PageElementCollectionChanged -= subscriber as EventHandler;
                    }
                }
            }
            // The base cleanup runs last, after this class has released its own members.
            base.Dispose(disposing);
        }
        #endregion デストラクタ

        /// <summary>
        /// 縦横変更の通知イベント
        /// </summary>
        protected void InvokePageElementCollectionChanged()
        {
            // Subscribers get empty EventArgs and cannot tell what changed, only that something in
            // this page did.
            this.PageElementCollectionChanged?.Invoke(this, new EventArgs());
        }

        #region メソッド

        /// <summary>
        /// コンテンツ情報を読み込む
        /// </summary>
        /// <param name="useThumbnail">サムネイルの使用(true:使用)</param>
        /// <param name="refresh">イメージの再読み込みの有無</param>
        /// <param name="viewScaleRate">画面表示用の拡大率</param>
        public void LoadContent(bool useThumbnail = false, bool refresh = false, double viewScaleRate = 0)
        {
            // ToList takes a snapshot, so an element that changes the collection while loading
            // does not break the loop; default arguments load full images with no forced refresh.
            this.PageElementCollection?.ToList().ForEach(pe =>
            {
                pe.LoadContent(useThumbnail, refresh, viewScaleRate);
            });
        }

        /// <summary>
        /// コンテンツ情報を解放する
        /// </summary>
        public void UnloadContent()
        {
            this.PageElementCollection?.ToList().ForEach(pe =>
            {
                // Null entries are skipped when content is released.
                pe?.UnloadContent();
            });
        }

        /// <summary>
        /// 追加処理
        /// </summary>
        /// <param name="pageElement">添付画像章IF</param>
        public void Add(PageElement pageElement)
        {
            // Goes through the collection, so the change handler hooks a logical page and the
            // page-level event fires.
            this.PageElementCollection.Add(pageElement);
        }

        /// <summary>
        /// 指定された場所に挿入する
        /// </summary>
        /// <param name="pageElement">パーツインスタンス</param>
        /// <param name="index">挿入位置のインデックス</param>
        public void InsertAt(PageElement pageElement, int index)
        {
            // Index must be between 0 and Count inclusive, otherwise ArgumentOutOfRangeException
            // is thrown.
            this.PageElementCollection.Insert(index, pageElement);
        }

        /// <summary>
        /// 削除処理
        /// </summary>
        /// <param name="pageElement">添付画像章IF</param>
        public void Remove(PageElement pageElement)
        {
            // An element that is not in the list is ignored and raises no event.
            this.PageElementCollection.Remove(pageElement);
        }

        /// <summary>
        /// 指定したインデックスを削除し、削除後、後続の要素を
        /// 先頭方向にコピーして埋める。
        /// </summary>
        /// <param name="index">インデックス</param>
        public void RemoveAt(int index)
        {
            // Later elements shift down by one; an index outside 0 to Count-1 throws
            // ArgumentOutOfRangeException.
            this.PageElementCollection.RemoveAt(index);
        }

        /// <summary>
        /// 切り抜き領域の初期化
        /// </summary>
        public void InitClip()
        {
            // Resets the clip to the whole source page in its own coordinates; the new array makes
            // the Clip setter notify.
            this.Clip = new Point[]
            {
                new Point(0, 0),
                new Point(this.OrgWidth , 0),
                new Point(this.OrgWidth , this.OrgHeight),
                new Point(0, this.OrgHeight)
            };
        }

        /// <summary>
        /// PageElementCollencionChanged イベントの登録解除
        /// </summary>
        public void PageElementCollencionChangedClear()
        {
            // Handlers this page attached to its logical pages stay in place; after this they fire
            // an event with no listeners.
            if (this.PageElementCollectionChanged != null)
            {
                // PageElementCollectionChanged 登録・解除のタイミング調整のため、
                // 登録されているイベントの一括解除処理を明示的に用意しておく。
                // Delegate.RemoveAllは .NET Framework 4 では使えないので、代替方法を検討する。
                // http://stackoverflow.com/a/6211562
                foreach (var subscriber in this.PageElementCollectionChanged.GetInvocationList())
                {
                    this.PageElementCollectionChanged -= subscriber as EventHandler;
                }
            }
        }

        /// <summary>
        /// 保存された情報を取得する
        /// </summary>
        /// <returns>保存情報</returns>
        public RestoreInfo GetRestoreInfo()
        {
            // Keys come from nameof, so they must match the string keys read by the RestoreInfo
            // constructor; renaming a property breaks loading of saved data.
            RestoreInfo info = new RestoreInfo(nameof(PhysicalPage), 1, 0);
            info.AddValue(nameof(this.ZOrderIndex), this.ZOrderIndex);
            info.AddValue(nameof(this.PageOrientation), this.PageOrientation);
            info.AddValue(nameof(this.Clip), this.Clip);
            info.AddValue(nameof(this.Matrix), this.Matrix);
            info.AddValue(nameof(this.OrgHeight), this.OrgHeight);
            info.AddValue(nameof(this.OrgPageNum), this.OrgPageNum);
            info.AddValue(nameof(this.OrgWidth), this.OrgWidth);
            info.AddValue(nameof(this.Points), this.Points);
            info.AddValue(nameof(this.Margin), this.Margin);
            info.AddValue(nameof(this.RenderTransform), this.RenderTransform);
            info.AddValue(nameof(this.IsSelected), this.IsSelected);
            // Only elements that implement IRestorable are saved; all others are lost on restore.
            info.AddValue(nameof(this.PageElementCollection), this.PageElementCollection.OfType<IRestorable>());
            return info;
        }

        #endregion メソッド

        #region コールバック
        /// <summary>
        /// PageElementCollection のコレクション変更発生時コールバック
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベント発生時の引数</param>
        private void OnPageElementCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The lambda hooks a logical page's object collection so that edits inside a logical
            // page also raise this page's event.
            e.NewItemsAction<PageElement>(pe =>
            {
                // Logical page element has object collection.
                if (pe is LogicalPage)
                {
                    // Fire property changed when object collection changed.
                    (pe as LogicalPage).ObjectCollectionChanged += (os, oe) =>
                    {
                        // The handler is an anonymous lambda and is never removed.
                        this.InvokePageElementCollectionChanged(); // Fire PageElementCollectionChanged
                    };
                }
            });

            // Fire PageElementCollectionChanged.
            this.InvokePageElementCollectionChanged();
        }
        #endregion コールバック

        #region プライベートメソッド

        /// <summary>
        /// 周囲座標を作成する
        /// </summary>
        /// <param name="left">左座標</param>
        /// <param name="top">上座標</param>
        /// <returns>時計回りの区間座標</returns>
        private Point[] CreatePoints(double left, double top)
        {
            // Uses the current source size, so the rectangle always keeps the page's own width and
            // height.
            return this.CreatePoints(left, top, this.OrgWidth, this.OrgHeight);
        }

        /// <summary>
        /// 周囲座標を作成する
        /// </summary>
        /// <param name="left">左座標</param>
        /// <param name="top">上座標</param>
        /// <param name="width">横幅</param>
        /// <param name="height">縦幅</param>
        /// <returns>時計回りの区間座標</returns>
        private Point[] CreatePoints(double left, double top, double width, double height)
        {
            // For left 10, top 20, width 100 and height 50, right is 110 and bottom is 70, giving
            // corners (10,20), (110,20), (110,70), (10,70).
            Point[] retPoints = new Point[PointDefine.POINT_COUNT];
            double right = width + left;
            double bottom = height + top;

            retPoints[PointDefine.LEFT_TOP_INDEX] = new Point(left, top);
            retPoints[PointDefine.RIGHT_TOP_INDEX] = new Point(right, top);
            retPoints[PointDefine.RIGHT_BOTTOM_INDEX] = new Point(right, bottom);
            retPoints[PointDefine.LEFT_BOTTOM_INDEX] = new Point(left, bottom);
            return retPoints;
        }
        #endregion プライベートメソッド
    }
}
