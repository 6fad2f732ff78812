using System.Collections.Generic;
using System.Windows;
using Elp.OperationModels;
using Xunit;

namespace Elp.Tests
{
    public class AdsorptionModelTests
    {
        // One target 100x100 at (100,100); the dragged element is 40x40 and overlaps it sideways.
        private static AdsorptionModel Snapper()
        {
            var model = new AdsorptionModel();
            model.Initialize(new List<Rect> { new Rect(100, 100, 100, 100) });
            return model;
        }

        [Fact]
        public void NearEdgesAtEqualDistance_TheTopSnapsOntoItsLine()
        {
            // Lines at 100 (bottom of the first target) and 116 (top of the second); the element's
            // top at 103 and bottom at 113 are both 3 away.
            var model = new AdsorptionModel();
            model.Initialize(new List<Rect> { new Rect(100, 50, 100, 50), new Rect(100, 116, 100, 50) });
            Assert.Equal(100, model.CalcTopOffset(new Rect(120, 0, 40, 10), 103));
        }

        [Fact]
        public void FarEdgeNearATargetEdge_ShiftsTheOffsetByTheGap()
        {
            // Bottom at 57 + 40 = 97 is 3 above the target's top edge at 100.
            Assert.Equal(60, Snapper().CalcTopOffset(new Rect(120, 0, 40, 40), 57));
            // Right at 158 + 40 = 198 is 2 left of the target's right edge at 200.
            Assert.Equal(160, Snapper().CalcLeftOffset(new Rect(0, 120, 40, 40), 158));
        }

        [Fact]
        public void EdgeFartherThanTheMargin_KeepsTheOffset()
        {
            Assert.Equal(110, Snapper().CalcTopOffset(new Rect(120, 0, 40, 40), 110));
            Assert.Equal(30, Snapper().CalcLeftOffset(new Rect(0, 120, 40, 40), 30));
        }
    }
}
