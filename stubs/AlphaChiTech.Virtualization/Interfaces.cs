// Stand-in for the source provider interfaces of the AlphaChiTech VirtualizingObservableCollection
// library (not served as a package): only the members the main program's sources implement.
namespace AlphaChiTech.VirtualizingCollection.Interfaces
{
    using AlphaChiTech.Virtualization.Pageing;

    /// <summary>
    /// A source the collection asks for its size (the place of an item it finds in the pages it holds).
    /// </summary>
    public interface IBaseSourceProvider<T>
    {
        int Count { get; }
        int IndexOf(T item);
        bool Contains(T item);
        /// <summary>
        /// Told when the collection throws its pages away; count is the size it read afterwards.
        /// </summary>
        void OnReset(int count);
    }

    /// <summary>
    /// A source that hands out its items a page at a time: count items from offset pageoffset.
    /// </summary>
    public interface IPagedSourceProvider<T> : IBaseSourceProvider<T>
    {
        PagedSourceItemsPacket<T> GetItemsAt(int pageoffset, int count, bool usePlaceholder);
    }

    /// <summary>
    /// A source that names the object to lock while it is read.
    /// </summary>
    public interface ISynchronized
    {
        bool IsSynchronized { get; }
        object SyncRoot { get; }
    }
}
