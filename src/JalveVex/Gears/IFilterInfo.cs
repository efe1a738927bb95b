namespace JalveVex.Gears
{
    using System;
    using System.Collections;

    /// <summary>
    /// Delivers information about a specified IFilter-implementation.
    /// </summary>
    public sealed class IFilterInfo
    {
        /// <summary>
        /// Wraps an internal filter entry.
        /// </summary>
        internal FilterInternals.FilterEntry entry;

        /// <summary>
        /// Initializes a new instance of the IFilterInfo class.
        /// </summary>
        /// <param name="entry">An initializied filter entry reference.</param>
        internal IFilterInfo(FilterInternals.FilterEntry entry)
        {
            // Shares the given entry, so two infos built from it report the same cached extension
            // string.
            this.entry = entry;
        }

        /// <summary>
        /// Initializes a new instance of the IFilterInfo class.
        /// </summary>
        /// <param name="classID">A IFilter-classId.</param>
        /// <param name="extensions">A list oif extensions, which denote the file type
        /// handled by this IFilter.</param>
        internal IFilterInfo(Guid classID, IEnumerable extensions)
        {
            // This constructor creates a COM instance while the entry is being built, so it can
            // throw for filters that are registered but broken.
            this.entry = new FilterInternals.FilterEntry(classID, extensions);
        }
        /// <summary>
        /// Keeps an info from existing without an entry, since every member dereferences it.
        /// </summary>
        private IFilterInfo()
        {
        }

        /// <summary>
        /// Gets the title of this IFilter.
        /// </summary>
        public string Title
        {
            get
            {
                // An empty string when the registry key could not be read.
                return this.entry.Title;
            }
        }

        /// <summary>
        /// Gets the filename of the dll this IFilter can be loaded from.
        /// </summary>
        public string DllName
        {
            get
            {
                // An empty string when the filter has no in-process server key.
                return this.entry.DllName;
            }
        }

        /// <summary>
        /// Gets the IFilter-implementations threadingmodel as registered in
        /// the windows-system.
        /// </summary>
        internal string ThreadingModel
        {
            get
            {
                // Stays internal, since the threading model is only informational and the
                // extraction code never reads it.
                return this.entry.ThreadingModel;
            }
        }

        /// <summary>
        /// Gets the file type extensions supported by this IFilter
        /// implementation. [the file exensions returned are all lower cased.]
        /// </summary>
        public IEnumerable Extensions
        {
            get
            {
                // Keys come from a StringDictionary, which lowercases them, so the order is not
                // the order of registration.
                return this.entry.Extensions;
            }
        }

        /// <summary>
        /// Gets the classid of the def. IFilter implementation .Net object.
        /// </summary>
        public Guid ClassID
        {
            get
            {
                // Lets the caller recreate the filter through COM without going through this
                // wrapper.
                return this.entry.ClassID;
            }
        }

        /// <summary>
        /// Gets the supported IFilter type.
        /// </summary>
        internal IFilterType FilterType
        {
            get
            {
                // Reports Unknown when the object implements neither the file nor the stream
                // persistence interface.
                return this.entry.FilterType;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a FileFilter.
        /// </summary>
        internal bool IsFileFilter
        {
            get
            {
                // Only file filters are used for text extraction, because the extractor loads
                // documents by path.
                return this.entry.IsFileFilter;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a StreamFilter, .
        /// </summary>
        internal bool IsStreamFilter
        {
            get
            {
                // Stream-only filters are listed but never used for extraction in this library.
                return this.entry.IsStreamFilter;
            }
        }

        /// <summary>
        /// Get all file extensons supported by this IFilter-implementation as
        /// a separated string ( extension1,extension2 ..).
        /// </summary>
        /// <returns>Returns a string containing all supported file extensions
        /// separated by the default separator.</returns>
        public string GetExtensionsString()
        {
            // Every extension is followed by the separator, including the last one, so the result
            // has a trailing separator.
            return this.entry.GetDefaultExtensionsString();
        }

        /// <summary>
        /// Get all file extensons supported by this IFilter-implementation as
        /// a string containing all file extensions separated by the specified
        /// separator string. ( extension1separatorextension2separator...).
        /// </summary>
        /// <param name="separator">A string, which separates the single file
        /// extensions in the returned string.</param>
        /// <returns>Returns a string containing all supported file extensions
        /// separated by the specified separator string.</returns>
        public string GetExtensionsString(string separator)
        {
            // Changing the separator rebuilds and replaces the cached string that the default
            // overload returns.
            return this.entry.GetExtensionsString(separator);
        }

        /// <summary>
        /// Determines whether an extension is supported by this IFilter
        /// implementation.
        /// </summary>
        /// <param name="extension">A file extension</param>
        /// <returns>Returns true, if this IFilter implementation
        /// supports the specified extension; otherwise, returns false.</returns>
        public bool ContainsExtension(string extension)
        {
            // The comparison ignores case, because both sides are lowercased.
            return this.entry.ContainsExtension(extension);
        }

        /// <summary>
        /// Creates a new IFilter-implementation .NET object.
        /// </summary>
        /// <returns>Returns a new IFilter-implementation .NET object.</returns>
        internal ComInterop.IContentFilter CreateFilter()
        {
            // Each call returns a fresh COM object, which the caller must release.
            return this.entry.CreateFilterInstance();
        }
    }
}
