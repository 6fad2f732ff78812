using System.Threading.Tasks;
using Elp.Config;
using Xunit;

namespace Elp.Tests
{
    public class TiffCreateEventTests
    {
        // The PDF reader's hand-off: the rendering side records each page's file and marks it
        // created; the printing side waits page by page and then reads the file path.
        [Fact]
        public void PrintingSideWaitsForEachPageTheRenderingSideMarks()
        {
            using (var tiffCreateEvent = new TiffCreateEvent(3))
            {
                // A page marked before anyone waits needs no wait.
                tiffCreateEvent.UpdateFilePath(1, "page1.tif");
                tiffCreateEvent.NotifyTiffCreate(1);
                Assert.False(tiffCreateEvent.WaitTiffCreated(1, 10));
                Assert.Equal("page1.tif", tiffCreateEvent.GetFilePath(1));

                // A page not yet rendered times out, and is picked up once it is marked.
                Assert.True(tiffCreateEvent.WaitTiffCreated(2, 10));
                var render = Task.Run(() =>
                {
                    tiffCreateEvent.UpdateFilePath(2, "page2.tif");
                    tiffCreateEvent.NotifyTiffCreate(2);
                });
                int slices = 0;
                while (tiffCreateEvent.WaitTiffCreated(2, 50) && slices < 100)
                {
                    slices++;
                }
                render.Wait();
                Assert.True(slices < 100);
                Assert.Equal("page2.tif", tiffCreateEvent.GetFilePath(2));
                Assert.True(tiffCreateEvent.WaitTiffCreated(3, 10));
            }
        }
    }
}
