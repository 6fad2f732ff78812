/*
 * Checks that the ForEach extension runs over a deferred LINQ query in order.
 */
using System.Collections.Generic;
using System.Linq;
using Elp.Util;
using Xunit;

namespace Elp.Tests
{
    public class CollectionUtilTests
    {
        [Fact]
        public void ForEach_RunsOverTheResultOfALinqQuery()
        {
            var seen = new List<int>();
            new[] { 1, 2, 3 }.Select(i => i * 2).ForEach(seen.Add);
            Assert.Equal(new[] { 2, 4, 6 }, seen);
        }
    }
}
