/*
 * Checks that items sort by leading digit, with true inclusions following equal priorities and
 * false inclusions preceding them.
 */
using De.Lantavo.Common;
using Xunit;

namespace De.Lantavo.GraphicsEngine.Tests
{
   public class LantavoPrioritizedCollectionTests
   {
      [Fact]
      public void NewItemsFollowEqualPrioritiesAndPutBackItemsPrecedeThem()
      {
         var queue = new LantavoPrioritizedCollection<string, int>(x => x[0] - '0');
         foreach (string item in new[] { "5a", "1a", "5b", "1b" })
         {
            queue.Include(item, true);
         }

         Assert.Equal(new[] { "1a", "1b", "5a", "5b" }, queue);
         Assert.True(queue.TryRemoveFirst(out string first));
         // The removed "1a" returns ahead of "1b", its equal-priority neighbor.
         queue.Include(first, false);
         queue.Include("5c", false);

         Assert.Equal(new[] { "1a", "1b", "5c", "5a", "5b" }, queue);
      }
   }
}
