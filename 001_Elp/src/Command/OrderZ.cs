/*
 * Supplies the position rules that AutoArrangeBase calls to lay objects out in rows. Objects run
 * left to right along a line whose Y value is fixed. The first candidate spot sits just right of
 * the previous object, and the second sits at the page's left edge on the same line. A partial
 * rearrangement resumes to the right of the last placed object, and its next line starts below the
 * lowest object plus that object's scaled gaps. For numbering, a judge line is taken from the
 * mid-height of the upper-left unnumbered element, and items are ordered by their left X with the
 * file path breaking ties.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Elp.Defines;
using Elp.Pages;
using Elp.Util;

namespace Elp.Command
{
	/// <summary>
	/// [Za用]
	/// </summary>
    public class OrderZ : AutoArrangeBase
	{
		public override Point GetPaperTopPos(Rect logicalPageRect, Size objSize)
        {
			return new Point(0,0);
		}

		/// <summary>
		/// Finds the last placed object using its bottom Y as the key and keeps its top Y as the
		/// row. It then looks at the band from that object's right edge to the page's right edge.
		/// If items cross that band, the furthest right edge among them becomes X. If the line
		/// comes back NaN, X falls back to the last object's own right edge.
		/// </summary>
		public override Point GetPartialReArrangeTopPos(LogicalPage lp, Size objSize)
        {
			ImageInfo lastPlacedItem = GetLastObject(lp, (PageElement pageElement) => { return pageElement.Points[PointDefine.RIGHT_BOTTOM_INDEX].Y; });
			
			double posY = lastPlacedItem.Points[PointDefine.RIGHT_TOP_INDEX].Y;

            Rect intersectRightRect = new Rect(lastPlacedItem.Points[PointDefine.RIGHT_TOP_INDEX],
			            		new Point(lp.Points[PointDefine.RIGHT_TOP_INDEX].X, lastPlacedItem.Points[PointDefine.RIGHT_BOTTOM_INDEX].Y));
			
			double posX = GetIntersectItemsLine(lp, intersectRightRect, list => list.Cast<PageElement>()?.Max(imageinfo => imageinfo.Points[PointDefine.RIGHT_BOTTOM_INDEX].X));
			return new Point(!double.IsNaN(posX) ? posX : lastPlacedItem.Points[PointDefine.RIGHT_BOTTOM_INDEX].X, posY);
		}

		public override double GetPartialReArrangeLine(Point candidatePos)
		{
			return candidatePos.Y;
		}

		/// <summary>
		/// Expects a non-empty collection made only of ImageInfo. The new line is the lowest bottom
		/// plus GapCount * GapLength * ScaleRate. For example, a bottom at 200 with 2 gaps of 5 at
		/// scale 1.5 gives 215.
		/// </summary>
		public override double GetPartialReArrangeNextLine(LogicalPage lp)
		{
			return lp.ObjectCollection.Cast<ImageInfo>().Max(obj =>
			                                                 obj.Points[PointDefine.RIGHT_BOTTOM_INDEX].Y +
			                                                 obj.GapCount * obj.GapLength * obj.ScaleRate);
		}
		
		public override Point GetFirstCandidatePoint(Rect preObjArea, Size objSize, double objLine)
		{
			return new Point(preObjArea.Right, objLine);
		}

		public override Point GetSecondCandidatePoint(Rect logicalPageRect, Size objSize, double objLine)
		{
			return new Point(logicalPageRect.Left, objLine);
		}
		
		/// <summary>
		/// Steps back a 100 mm square, converted to pixels, from the page's right and bottom edges.
		/// </summary>
		public override Point GetPaperLastPos(Rect logicalPageRect, double objWidth = 0)
		{
			double inAreaWidth = SizeUnitConvertUtil.ConvertToPixel(100, SizeUnitTypes.Millimeter);
			return (new Point(logicalPageRect.Right - inAreaWidth, logicalPageRect.Bottom - inAreaWidth));
		}

		public override Point CalcInterval(double arrangeMargin, Point targetPos, Rect logicalPageRect, Size objSize)
		{
			// The margin is added only when X is not exactly the page's left edge. With Left 0 and
			// margin 10, X = 120 becomes 130, while X = 0 stays 0, so the first object in a row
			// keeps its place against the edge.
			targetPos.X = targetPos.X + (targetPos.X == logicalPageRect.Left ? 0 : arrangeMargin);
			return targetPos;
		}


        public override double GetObjectNumJudgeLine(ObservableCollection<PageElement> collection)
        {
			double judgeLine = 0;
			// Only elements whose ObjectNum is 0 count, so items that already have a number never
			// move the line. If there are none, the result stays 0.
			var noIndexedCollection = collection.Where(ii => ii.ObjectNum == 0);
			var leftMostPageElement = noIndexedCollection
				.Where(ii => ii.Top == noIndexedCollection.Min(i => i.Top))
				.FirstOrDefault();

			if (leftMostPageElement != null)
			{
				// Mid Y of the topmost unnumbered element's left edge. An edge spanning Y 10 to 50
				// gives 30.
				double edgeObjMidLine = (leftMostPageElement.Points[PointDefine.LEFT_BOTTOM_INDEX].Y + leftMostPageElement.Points[PointDefine.LEFT_TOP_INDEX].Y) / 2;

				// Among unnumbered elements whose Top lies at or above that mid line, takes the
				// smallest Left, then the first element with that Left. Its own edge mid-height
				// becomes the judge line.
				var leftTopPageElement = noIndexedCollection
					.Where(ii =>
					       ii.Left == noIndexedCollection
					       .Where(i => i.Top <= edgeObjMidLine)
					       .Min(i => i.Left))
					.FirstOrDefault();

				if (leftTopPageElement != null)
				{
					judgeLine = (leftTopPageElement.Points[PointDefine.LEFT_TOP_INDEX].Y + leftTopPageElement.Points[PointDefine.LEFT_BOTTOM_INDEX].Y) / 2;
				}
			}

			return judgeLine;
        }

		/// <summary>
		/// Elements that are not ImageInfo are dropped. Equal left-bottom X values are ordered by
		/// PngFilePath, which keeps the numbering order stable.
		/// </summary>
		public override IEnumerable<PageElement> IndexingItemsReorder(IEnumerable<PageElement> targetCollection)
		{
			var collection = targetCollection.OfType<ImageInfo>();
			return collection.OrderBy(ii => ii.Points[PointDefine.LEFT_BOTTOM_INDEX].X).ThenBy(ii => ii.PngFilePath);
		}
	}
}
