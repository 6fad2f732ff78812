/*
 * Flattens a PageInfo's print pages into one collection of physical pages and then into one
 * collection of logical pages. Both collections are rebuilt from scratch on every property access.
 * Adding to or removing from a returned collection therefore leaves the pages themselves
 * unchanged. It also finds which logical page holds a given image.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Elp.Pages;

namespace Elp.Command.PageCollectionInfo
{
    /// <summary>
    /// Multi用PageInfoからPagesを取得
    /// </summary>
    public class PageCollectionInfo
    {
        public PageInfo PageInfo { get; set; }

        /// <summary>
        /// Null whenever PageInfo is null. The guard in GetPhysicalPageCollection then returns an
        /// empty collection.
        /// </summary>
        public ObservableCollection<PrintPage> PrintPageCollection => PageInfo?.PrintPageCollection;

        #region PhysicalPageCollection
        public ObservableCollection<PhysicalPage> GetPhysicalPageCollection()
        {
            var res = new ObservableCollection<PhysicalPage>();
            if (PrintPageCollection != null && PrintPageCollection.Count > 0)
            {
                // Print pages that are null, or whose PhysicalPageCollection is null, are skipped.
                // The rest are appended in order into the single result through Aggregate.
                PrintPageCollection.Where(i => i?.PhysicalPageCollection != null)
                                   .Select(i => i.PhysicalPageCollection)
                                   .Aggregate(res, (coll, i) =>
                                              {
                                                  i?.ToList().ForEach(j => { coll.Add(j); });
                                                  return coll;
                                              });
            }
            return res;
        }

        public ObservableCollection<PhysicalPage> PhysicalPageCollection => GetPhysicalPageCollection();
        #endregion

        #region LogicalPageCollection
        private ObservableCollection<LogicalPage> GetLogicalPageCollection()
        {
            var res = new ObservableCollection<LogicalPage>();
            // Needs no null check on the source, because GetPhysicalPageCollection always returns
            // a collection, empty at worst. Physical pages without an element collection are
            // skipped.
            PhysicalPageCollection.Where(i => i?.PageElementCollection != null)
                                  .Select(i => i.PageElementCollection)
                                  .Aggregate(res, (coll, i) =>
                                             {
                                                 i.ToList().ForEach(j =>
                                                                    {
                                                                        // Only elements that are LogicalPage are kept. Other
                                                                        // page elements are passed over.
                                                                        if (j is LogicalPage)
                                                                        {
                                                                            var logicalPage = (LogicalPage)j;
                                                                            coll.Add(logicalPage);
                                                                        }
                                                                    });
                                                 return coll;
                                             });
            return res;
        }

        public ObservableCollection<LogicalPage> LogicalPageCollection => GetLogicalPageCollection();
        #endregion

        #region Method
        public LogicalPage GetLogicalPageFromImageInfo(ImageInfo imageInfo)
        {
            // Rebuilds both flattened collections on each call. It returns the first logical page
            // whose ObjectCollection contains the image, or null when none does.
            return LogicalPageCollection.Where(lp => lp.ObjectCollection.Contains(imageInfo)).FirstOrDefault();
        }
        #endregion
    }
}
