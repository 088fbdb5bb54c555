// Stand-in for NSDataContainer, the ProjectPenguin host's data tree (the maker's, not to be had):
// one list of items for each branch index.
using System.Collections.Generic;

namespace NSDataContainer
{
    public struct Cindex
    {
        public Cindex(int index) { Index = index; }
        public int Index { get; }
    }

    public class DataContainer<T> : Dictionary<Cindex, List<T>> { }
}
