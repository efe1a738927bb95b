namespace JalveVex.Gears
{
    using System;

    /// <summary>
    /// Describes what kind of IFilter-implementation
    /// the filter entry wraps ( File Filter or Stream Filter).
    /// </summary>
    [Flags]
    internal enum IFilterType : int
    {
        /// <summary>
        /// The IFilter-implementation's type is unknown.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// The IFilter-implementation is a file filter.
        /// </summary>
        FileFilter = 1,

        /// <summary>
        /// The IFilter-implementation is a stream filter.
        /// </summary>
        StreamFilter = 2,

        /// <summary>
        /// The IFIlter-implementations is both, a file filter
        /// and a stream filter.
        /// </summary>
        FileAndStreamFilter = FileFilter | StreamFilter,
    }
}
