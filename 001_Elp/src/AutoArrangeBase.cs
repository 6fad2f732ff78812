/*
 * Base for automatic arrangement orders on a logical page. The placement calculations are virtual
 * and throw NotImplementedException here, so a concrete order must override each one that gets
 * called. GetIntersectItemsLine collects the page elements whose bounding rectangles overlap a
 * candidate area with nonzero width and height, then lets the caller's delegate reduce them to a
 * line value. NaN means no line.
 */
using Elp.Common;
using Elp.Defines;
using Elp.Pages;
using Elp.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace Elp {
	namespace Command {
		public class AutoArrangeBase : AutoArrange.IArrangeOrder {
			public virtual Point GetPaperTopPos(Rect logicalPageRect, Size objSize) {
				throw new NotImplementedException();
			}

			public virtual Point GetPartialReArrangeTopPos(LogicalPage lp, Size objSize) {
				throw new NotImplementedException();
			}

			public virtual double GetPartialReArrangeLine(Point candidatePos) {
				throw new NotImplementedException();
			}

			public virtual double GetPartialReArrangeNextLine(LogicalPage lp) {
				throw new NotImplementedException();
			}
			
			public virtual Point GetFirstCandidatePoint(Rect preObjArea, Size objSize, double objLine) {
				throw new NotImplementedException();
			}

			public virtual Point GetSecondCandidatePoint(Rect logicalPageRect, Size objSize, double objLine) {
				throw new NotImplementedException();
			}

			public virtual Point GetPaperLastPos(Rect logicalPageRect, double objWidth = 0) {
				throw new NotImplementedException();
			}

			public virtual Point CalcInterval(double arrangeMargin, Point targetPos, Rect logicalPageRect, Size objSize) {
				throw new NotImplementedException();
			}

			public virtual double GetObjectNumJudgeLine(ObservableCollection<PageElement> collection) {
				throw new NotImplementedException();
			}

			public virtual IEnumerable<PageElement> IndexingItemsReorder(IEnumerable<PageElement> targetCollection) {
				throw new NotImplementedException();
			}

			/// <summary>
			/// Returns the first element whose delegate value equals the page maximum. The maximum
			/// is recomputed for each element. Elements must be ImageInfo or Cast throws, and an
			/// empty page gives null.
			/// </summary>
			protected ImageInfo GetLastObject(LogicalPage lp, Func<PageElement, double> getImageLine) {
				return lp.ObjectCollection
					.Where(obj => getImageLine(obj) == lp.ObjectCollection.Max(o => getImageLine(o)))
					.Cast<ImageInfo>().FirstOrDefault();
			}

			/// <summary>
			/// NaN is returned when nothing overlaps or the delegate yields null, so callers must
			/// test with double.IsNaN, since NaN never equals itself.
			/// </summary>
			protected double GetIntersectItemsLine(LogicalPage lp, Rect arrangeCandidateArea, Func<IList, double?> getImageLine) {
				double line = Double.NaN;

				IList intersectItems = this.GetIntersectElements(lp, arrangeCandidateArea);

				if (intersectItems != null && intersectItems.Count > 0) {
					double? imageLine = getImageLine(intersectItems);

					if (imageLine.HasValue) {
						line = imageLine.Value;
					}
				}

				return line;
			}

			private IList GetIntersectElements(LogicalPage lp, Rect area) {
				ObservableCollection<PageElement> items = lp.ObjectCollection;

				if (items == null) {
					return null;
				}

				return items.Where(imageinfo =>
				{
					// The bounding box comes from the left-top and right-bottom points. Intersect
					// turns it into its overlap with area, or Rect.Empty when they do not overlap.
					Rect enclosingRect = new Rect(imageinfo.Points[PointDefine.LEFT_TOP_INDEX], imageinfo.Points[PointDefine.RIGHT_BOTTOM_INDEX]);

					enclosingRect.Intersect(area);

					return this.GetRectPresence(enclosingRect);

				}).ToList();
			}

			private bool GetRectPresence(Rect rect) {
				bool status = true;

				// Edges that only touch give a zero-width or zero-height overlap, which does not
				// count. For example, a box from 0 to 10 and an area starting at x=10 overlap with
				// width 0.
				if (Rect.Empty == rect || DoubleExtensions.SafeEquals(rect.Width, 0.0) || DoubleExtensions.SafeEquals(rect.Height, 0.0)) {
					status = false;
				}

				return status;
			}
		}
	}
}
