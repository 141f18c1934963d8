using System.Collections.Generic;
using System.Linq;

namespace TeldaNex.Utilities
{
    public class CollectionUtils
    {
        /// <summary>
        /// Whether the collection is null or holds nothing.
        /// </summary>
        public static bool IsNullOrEmpty<T>(IEnumerable<T> collection)
        {
            return collection == null || !collection.Any();
        }
    }
}
