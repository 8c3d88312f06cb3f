/*
 * The source that VirtualizingCollection reads: a total count, and ranges given by a start index
 * and an item count.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Galnevo.DataVirtualization
{
    public interface IItemsProvider<T>
    {
        Task<int> FetchCountAsync();
        Task<IList<T>> FetchRangeAsync(int startIndex, int count);
    }
}
