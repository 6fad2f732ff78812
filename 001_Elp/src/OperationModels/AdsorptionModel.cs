/*
 * Snaps a dragged rectangle so its edges line up with the edges of other rectangles. Initialize
 * runs once per drag: it turns every target rectangle into zero-thickness edge lines, horizontal
 * lines for top and bottom and vertical lines for left and right. During the drag, CalcTopOffset
 * and CalcLeftOffset widen the moving element's own edges into bands reaching the margin to each
 * side, collect the target lines that touch those bands, and move the element onto the nearest
 * one. Initialize must run before either Calc method, and after Release both of them throw.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Elp.OperationModels
{
    /// <summary>
    /// Adsorption(Auto fit) model
    /// </summary>
    public class AdsorptionModel
    {
        #region private方変数
        /// <summary>
        /// Default adsorption margin
        /// </summary>
        private const double DEFAULT_ADSORPTIONMARGIN = 5.0;

        /// <summary>
        /// Margin for auto fit
        /// </summary>
        private double adsorptionMargin = DEFAULT_ADSORPTIONMARGIN;

        /// <summary>
        /// List of the top and bottom edge arranged when an element drops
        /// </summary>
        private IEnumerable<Rect> listTopBottomEdgeRect;
        
        /// <summary>
        /// List of the left and right edge arranged when an element drops
        /// </summary>
        private IEnumerable<Rect> listLeftRightEdgeRect;
        #endregion

        #region publicメソッド

        /// <summary>
        /// Initialize when mouse left operate.
        /// </summary>
        /// <param name="targetRectList">List of adsorption</param>
        /// <param name="adsorptionMargin">margin of auto fit</param>
        public void Initialize(List<Rect> targetRectList, double adsorptionMargin = DEFAULT_ADSORPTIONMARGIN)
        {
            // The margin is the snap distance on each side of an edge; with the default 5, an edge
            // at y = 100 catches lines from 95 to 105.
            this.adsorptionMargin = adsorptionMargin;
            Collection<Rect> listTopBottomEdgeRectTmp = new Collection<Rect>();
            Collection<Rect> listLeftRightEdgeRectTmp = new Collection<Rect>();

            // An empty list gives no edges, so the Calc methods return the offset unchanged.
            foreach (Rect rect in targetRectList)
            {
                // rect -> top and bottom
                listTopBottomEdgeRectTmp.Add(this.CreateTopEdgeRect(rect));
                // Top and bottom edges are zero-height rectangles spanning the width, so only
                // their Y and horizontal extent matter.
                listTopBottomEdgeRectTmp.Add(this.CreateBottomEdgeRect(rect));

                // rect -> left and right
                listLeftRightEdgeRectTmp.Add(this.CreateLeftEdgeRect(rect));
                // Left and right edges are zero-width rectangles spanning the height, so only
                // their X and vertical extent matter.
                listLeftRightEdgeRectTmp.Add(this.CreateRightEdgeRect(rect));
            }

            // delete overlap
            this.listTopBottomEdgeRect = listTopBottomEdgeRectTmp.Distinct().Where(rect=> rect.Width != 0);
            this.listLeftRightEdgeRect = listLeftRightEdgeRectTmp.Distinct().Where(rect => rect.Height != 0);
        }

        /// <summary>
        /// Release variable list
        /// </summary>
        public void Release()
        {
            // A Calc call after this throws ArgumentNullException, because Where receives a null
            // source.
            this.listTopBottomEdgeRect = null;
            this.listLeftRightEdgeRect = null;
        }
        
        /// <summary>
        /// Calculate and get element position when element dim up and down movement
        /// </summary>
        /// <param name="rectElem">Element moved (value of left is not changed)</param>
        /// <param name="topOffset">Dimension up and down position with no auto fit calculate</param>
        /// <returns>position of top with auto fit calculate</returns>
        public double CalcTopOffset(Rect rectElem, double topOffset)
        {
            // Stays as passed in when no target edge is close enough.
            double autoFitTopOffset = topOffset;

            // Rect is a struct, so this moves only the local copy to the proposed top; the
            // caller's rectangle is untouched.
            rectElem.Y = topOffset;
            // These unwidened edges give the exact lines from which distances to candidates are
            // measured.
            Rect rectTopEdgeOrg = this.CreateTopEdgeRect(rectElem);
            Rect rectBottomEdgeOrg = this.CreateBottomEdgeRect(rectElem);

            Rect rectTopEdge = this.CreateTopEdgeRect(rectElem);
            Rect rectBottomEdge = this.CreateBottomEdgeRect(rectElem);
            // Each edge grows by the margin both up and down, so an edge at y = 100 with margin 5
            // covers y 95 to 105.
            rectTopEdge.Y -= this.adsorptionMargin;
            rectTopEdge.Height += this.adsorptionMargin * 2;
            rectBottomEdge.Y -= this.adsorptionMargin;
            rectBottomEdge.Height += this.adsorptionMargin * 2;

            // IntersectsWith counts touching boundaries, so a target line exactly at the margin
            // distance still qualifies; it must also overlap the element horizontally.
            IEnumerable<Rect> candidatesTop = this.listTopBottomEdgeRect.Where(rect => rectTopEdge.IntersectsWith(rect));
            IEnumerable<Rect> candidatesBottom = this.listTopBottomEdgeRect.Where(rect => rectBottomEdge.IntersectsWith(rect));

            if (candidatesTop.Count() > 0 || candidatesBottom.Count() > 0)
            {
                double minDistanceTop = double.MaxValue;
                double minDistanceBottom = double.MaxValue;

                if (candidatesTop.Count() > 0)
                {
                    minDistanceTop = candidatesTop.Min(rect => System.Math.Abs(rect.Y - rectTopEdgeOrg.Y));
                }

                if (candidatesBottom.Count() > 0)
                {
                    minDistanceBottom = candidatesBottom.Min(rect => System.Math.Abs(rect.Y - rectBottomEdgeOrg.Y));
                }

                // On a tie, snapping the top edge wins over snapping the bottom edge.
                if (minDistanceTop <= minDistanceBottom)
                {
                    Rect rect = candidatesTop.First(item => minDistanceTop == System.Math.Abs(item.Y - rectTopEdgeOrg.Y));
                    // Snapping the top edge puts the element's top exactly on the target line.
                    autoFitTopOffset = rect.Y;
                }
                else
                {
                    Rect rect = candidatesBottom.First(item => minDistanceBottom == System.Math.Abs(item.Y - rectBottomEdgeOrg.Y));
                    // Snapping the bottom edge shifts by the gap: an element 40 high at top 57 has
                    // its bottom at 97, a target at 100 is 3 away, so the top becomes 60.
                    autoFitTopOffset += rect.Y - rectBottomEdgeOrg.Y;
                }
            }

            return autoFitTopOffset;
        }
        
        /// <summary>
        /// Calculate and get element position when element move right and left
        /// </summary>
        /// <param name="rectElem">Element moved (value of top is not changed)</param>
        /// <param name="leftOffset">Position of left with no auto fit calculate</param>
        /// <returns>Position of left with auto fit calcurate</returns>
        public double CalcLeftOffset(Rect rectElem, double leftOffset)
        {
            // Mirrors CalcTopOffset along the X axis; stays as passed in when no target edge is
            // close enough.
            double autoFitLeftOffset = leftOffset;

            // Only the local copy moves to the proposed left; the caller's rectangle is untouched.
            rectElem.X = leftOffset;
            Rect rectLeftEdgeOrg = this.CreateLeftEdgeRect(rectElem);
            Rect rectRightEdgeOrg = this.CreateRightEdgeRect(rectElem);
            
            Rect rectLeftEdge = this.CreateLeftEdgeRect(rectElem);
            Rect rectRightEdge = this.CreateRightEdgeRect(rectElem);
            // Each vertical edge grows by the margin both left and right, so an edge at x = 200
            // with margin 5 covers x 195 to 205.
            rectLeftEdge.X -= this.adsorptionMargin;
            rectLeftEdge.Width += this.adsorptionMargin * 2;
            rectRightEdge.X -= this.adsorptionMargin;
            rectRightEdge.Width += this.adsorptionMargin * 2;

            // Candidates must touch the widened band and overlap the element vertically.
            IEnumerable<Rect> candidatesLeft = this.listLeftRightEdgeRect.Where(rect => rectLeftEdge.IntersectsWith(rect));
            IEnumerable<Rect> candidatesRight = this.listLeftRightEdgeRect.Where(rect => rectRightEdge.IntersectsWith(rect));

            if (candidatesLeft.Count() > 0 || candidatesRight.Count() > 0)
            {
                double minDistanceLeft = double.MaxValue;
                double minDistanceRight = double.MaxValue;

                if (candidatesLeft.Count() > 0)
                {
                    minDistanceLeft = candidatesLeft.Min(rect => System.Math.Abs(rect.X - rectLeftEdgeOrg.X));
                }

                if (candidatesRight.Count() > 0)
                {
                    minDistanceRight = candidatesRight.Min(rect => System.Math.Abs(rect.X - rectRightEdgeOrg.X));
                }

                // On a tie, snapping the left edge wins over snapping the right edge.
                if (minDistanceLeft <= minDistanceRight)
                {
                    Rect rect = candidatesLeft.First(item => minDistanceLeft == System.Math.Abs(item.X - rectLeftEdgeOrg.X));
                    // Snapping the left edge puts the element's left exactly on the target line.
                    autoFitLeftOffset = rect.X;
                }
                else
                {
                    Rect rect = candidatesRight.First(item => minDistanceRight == System.Math.Abs(item.X - rectRightEdgeOrg.X));
                    // Snapping the right edge shifts by the gap: an element 30 wide at left 168
                    // has its right at 198, a target at 200 is 2 away, so the left becomes 170.
                    autoFitLeftOffset += rect.X - rectRightEdgeOrg.X;
                }
            }

            return autoFitLeftOffset;
        }

        #endregion publicメソッド

        #region privateメソッド

        /// <summary>
        /// Create a line of change element from the selected element
        /// </summary>
        /// <param name="rectElem">Selected element</param>
        /// <returns>Top edge line</returns>
        private Rect CreateTopEdgeRect(Rect rectElem)
        {
            // A rectangle built from two corners on the same row has zero height and spans the
            // element's width.
            return new Rect(rectElem.TopLeft, rectElem.TopRight);
        }

        /// <summary>
        /// Create a line of change element from the selected element
        /// </summary>
        /// <param name="rectElem">Selected element</param>
        /// <returns>Bottom edge line</returns>
        private Rect CreateBottomEdgeRect(Rect rectElem)
        {
            // Zero-height line along the bottom, spanning the element's width.
            return new Rect(rectElem.BottomLeft, rectElem.BottomRight);
        }

        /// <summary>
        /// Create a line of change element from the selected element
        /// </summary>
        /// <param name="rectElem">Selected element</param>
        /// <returns>Left edge line</returns>
        private Rect CreateLeftEdgeRect(Rect rectElem)
        {
            // Zero-width line along the left side, spanning the element's height.
            return new Rect(rectElem.TopLeft, rectElem.BottomLeft);
        }

        /// <summary>
        /// Create a line of change element from the selected element
        /// </summary>
        /// <param name="rectElem">Selected element</param>
        /// <returns>Right edge line</returns>
        private Rect CreateRightEdgeRect(Rect rectElem)
        {
            // Zero-width line along the right side, spanning the element's height.
            return new Rect(rectElem.TopRight, rectElem.BottomRight);
        }
        #endregion privateメソッド
    }
}
