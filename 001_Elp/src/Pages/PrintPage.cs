/*
 * Holds the physical pages laid out on one print page, together with its width and height. Changes
 * to the page list, and element changes inside each page added through the list's change handler,
 * are all raised as one PhysicalPageCollectionChanged event. The copy constructor deep-copies
 * ordinary pages but rebuilds AddPhysicalPage entries from size and orientation only, and
 * GetRestoreInfo leaves AddPhysicalPage entries out of the saved data. Dispose detaches the
 * handler, disposes every page and drops all subscribers.
 */
using Elp.Config;
using Elp.Pages.Interfaces;
using Elp.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace Elp.Pages
{
    /// <summary>
    /// 印刷ページクラス
    /// </summary>
    public class PrintPage : Common.BindableBase, IRestorable
    {
        /// <summary>
        /// PageElement変更イベント
        /// </summary>
        public event EventHandler PhysicalPageCollectionChanged;

        /// <summary>
        /// PhysicalPage格納リストのプロパティ
        /// </summary>
        public ObservableCollection<PhysicalPage> PhysicalPageCollection
        { get; private set; }

        /// <summary>
        /// 印刷ページ幅
        /// </summary>
        public Double Width { get; set; }

        /// <summary>
        /// 印刷ページ高さ
        /// </summary>
        public double Height { get; set; }

        #region コンストラクタ
        /// <summary>
        /// 印刷ページコンストラクタ
        /// </summary>
        public PrintPage()
            : base()
        {
            // The handler is attached once here; the copy constructor does not chain to this one
            // and attaches it itself.
            this.PhysicalPageCollection = new ObservableCollection<PhysicalPage>();
            this.PhysicalPageCollection.CollectionChanged += OnPhysicalPageCollectionChanged;
        }

        /// <summary>
        /// コピーコンストラクタ
        /// </summary>
        /// <param name="printPage">印刷ページクラスのインスタンス</param>
        public PrintPage(PrintPage printPage)
        {
            // A null source gives an empty page list with zero width and height.
            if (printPage == null)
            {
                this.PhysicalPageCollection = new ObservableCollection<PhysicalPage>();
                this.PhysicalPageCollection.CollectionChanged += OnPhysicalPageCollectionChanged;
                return;
            }
            this.Width = printPage.Width;
            this.Height = printPage.Height;
            var newList = printPage.PhysicalPageCollection.Select(i =>
            {
                // AddPhysicalPage entries are rebuilt from size and orientation only; their
                // elements, corners and clip are not copied.
                if (i is AddPhysicalPage)
                {
                    return new AddPhysicalPage()
                    {
                        OrgHeight = i.OrgHeight,
                        OrgWidth = i.OrgWidth,
                        PageOrientation = i.PageOrientation
                    };
                }
                else
                {
                    // Ordinary pages are deep-copied through the PhysicalPage copy constructor.
                    return new PhysicalPage(i);
                }
            });
            // The lazy Select runs here, once, so every copied page is created exactly once.
            this.PhysicalPageCollection = new ObservableCollection<PhysicalPage>(newList);
            this.PhysicalPageCollection.CollectionChanged += OnPhysicalPageCollectionChanged;
            // The copied pages did not pass through the change handler, so they are hooked here.
            foreach (var pp in this.PhysicalPageCollection)
            {
                pp.PageElementCollectionChanged += OnPageElementCollectionChanged;
            }
        }

        /// <summary>
        /// 復元コンストラクタ
        /// </summary>
        /// <param name="info">復元情報</param>
        public PrintPage(RestoreInfo info)
            : this()
        {
            // Missing keys give a zero width or height.
            this.Width = info.GetValue<double>("Width", 0);
            this.Height = info.GetValue<double>("Height", 0);
            IEnumerable<IRestorable> children;
            if (info.TryGetValue("PhysicalPageCollection", out children))
            {
                foreach (IRestorable restorable in children)
                {
                    PhysicalPage element = restorable as PhysicalPage;
                    if (element != null)
                    {
                        // Added through the collection, so the change handler subscribes to each
                        // restored page's element event.
                        this.PhysicalPageCollection.Add(element);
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
                this.PhysicalPageCollection.CollectionChanged -= OnPhysicalPageCollectionChanged;

                // PhysicalPageCollection格納クラスのDispose処理
                this.PhysicalPageCollection.ToList().ForEach(i =>
                {
                    // Every page is disposed, including AddPhysicalPage entries; the ToList
                    // snapshot keeps the loop independent of the collection.
                    i?.Dispose();
                });
                this.PhysicalPageCollection.CollectionRemoveAll();

                this.PhysicalPageCollection = null;
                if (this.PhysicalPageCollectionChanged != null)
                {
                    // GetInvocationList returns a snapshot, so removing subscribers inside the
                    // loop is allowed.
                    foreach (var subscriber in this.PhysicalPageCollectionChanged.GetInvocationList())
                    {
                        this.PhysicalPageCollectionChanged -= subscriber as EventHandler;
                    }
                }
            }
            base.Dispose(disposing);
        }
        #endregion デストラクタ

        /// <summary>
        /// ページ変更の通知イベント
        /// </summary>
        protected void InvokePhysicalPageCollectionChanged()
        {
            // Subscribers get empty EventArgs and only learn that something on this print page
            // changed.
            this.PhysicalPageCollectionChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// 追加処理
        /// </summary>
        /// <param name="physicalPage">物理ページ</param>
        public void Add(PhysicalPage physicalPage)
        {
            // Goes through the collection, so the new page's element changes are forwarded from
            // then on.
            this.PhysicalPageCollection.Add(physicalPage);
        }

        #region コールバック
        /// <summary>
        /// PhysicalPage のコレクション変更発生時コールバック
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">イベント発生時の引数</param>
        private void OnPhysicalPageCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            e.NewItemsAction<PhysicalPage>(pp =>
            {
                // Forwards each added page's element changes as a change of this print page.
                pp.PageElementCollectionChanged += OnPageElementCollectionChanged;
            });

            e.OldItemsAction<PhysicalPage>(pp =>
            {
                pp.PageElementCollectionChanged -= OnPageElementCollectionChanged;
            });

            // Fire PageElementCollectionChanged.
            this.InvokePhysicalPageCollectionChanged();
        }

        /// <summary>
        /// PhysicalPage の要素変更発生時コールバック
        /// </summary>
        private void OnPageElementCollectionChanged(object sender, EventArgs e)
        {
            this.InvokePhysicalPageCollectionChanged(); // Fire PhysicalPageCollectionChanged
        }
        #endregion コールバック

        /// <summary>
        /// 保存された情報を取得する
        /// </summary>
        /// <returns>保存された情報</returns>
        public RestoreInfo GetRestoreInfo()
        {
            RestoreInfo info = new RestoreInfo(nameof(PrintPage), 1, 0);
            info.AddValue(nameof(this.Width), this.Width);
            info.AddValue(nameof(this.Height), this.Height);
            // AddPhysicalPage entries are not saved, and ToList fixes the saved list at this
            // moment.
            info.AddValue(nameof(this.PhysicalPageCollection), this.PhysicalPageCollection.Where(p => !(p is AddPhysicalPage)).ToList<IRestorable>());
            return info;
        }
    }
}
