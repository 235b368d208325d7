// Stand-in for PagedSourceItemsPacket of the AlphaChiTech VirtualizingObservableCollection library
// (not served as a package): one page of items as a source returns it.
using System.Collections.Generic;

namespace AlphaChiTech.Virtualization.Pageing
{
    public class PagedSourceItemsPacket<T>
    {
        public IEnumerable<T> Items { get; set; }
        /// <summary>
        /// When the source read the page.
        /// </summary>
        public object LoadedAt { get; set; }
    }
}
