namespace FilterInternals
{
    using System;
    using System.IO;
    using System.Collections;
    using System.Runtime.InteropServices;
    using ComTypes = System.Runtime.InteropServices.ComTypes;
    using ComInterop;
    using JalveVex.Gears;
    using Strings;

    /// <summary>
    /// Manages IFilters and provides all functinality to access IFilters.
    /// </summary>
    internal sealed class TextExtractor
    {
        /// <summary>
        /// A list of IFilterInfo-objects for all installed FileFilters.
        /// </summary>
        private ArrayList IFilterListForFile;

        /// <summary>
        /// A list of IFilterInfo-objects for all installed StreamFilters.
        /// </summary>
        private ArrayList IFilterListForStream;

        /// <summary>
        /// Declared for freeing property values returned by GetValue, which the text path here
        /// never requests.
        /// </summary>
        [DllImport("iprop.dll", EntryPoint = "PropVariantClear", CharSet = CharSet.Unicode)]
        private static extern int PropVariantClear(IntPtr propVariant);

        /// <summary>
        /// An alternative loader that picks a filter by path; the extraction below activates
        /// filters by CLSID instead.
        /// </summary>
        [DllImport("query.dll", EntryPoint = "LoadIFilter", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int LoadIFilter(string path, ref IComUnknown outer, ref IContentFilter filter);

        /// <summary>
        /// Used only to check whether the native library is already mapped into the process, so it
        /// is not loaded twice.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetModuleHandle", CharSet = CharSet.Auto)]
        private static extern IntPtr GetModuleHandle(string moduleName);

        [DllImport("kernel32", EntryPoint = "LoadLibrary", CharSet = CharSet.Auto)]
        private static extern IntPtr LoadLibrary(string fileName);

        [DllImport("kernel32", EntryPoint = "FreeLibrary", CharSet = CharSet.Auto)]
        private static extern bool FreeLibrary(IntPtr module);

        /// <summary>
        /// Initializes a new instance of the TextExtractor class.
        /// </summary>
        public TextExtractor()
        {
            // Get IList of all installed IFilters .
            IFilterListForFile = new ArrayList();
            // The file and stream lists are filled here but never read; lookups scan the shared
            // directory instead.
            IFilterListForStream = new ArrayList();

            // setup IFilter list for file filters.

            foreach (IFilterInfo info in FilterDirectory.IFilters)
            {
                // A filter can be both a file and a stream filter, so it may land in both lists.
                if (info.IsFileFilter)
                {
                    IFilterListForFile.Add(info);
                }
                if (info.IsStreamFilter)
                {
                    IFilterListForStream.Add(info);
                }
            }
        }

        /// <summary>
        /// Gets a list of information about all correctly registered IFilters installed on
        /// this system.
        /// </summary>
        internal IEnumerable IFiltersInfo
        {
            // The directory caches its list for the process, so every extractor sees the same
            // filters.
            get
            {
                return FilterDirectory.IFilters;
            }
        }

        /// <summary>
        /// Gets the file extension from a filename.
        /// </summary>
        /// <param name="fileName">The filename to retrieve the extension from.</param>
        /// <returns>Gets the file extension from the specified file name.</returns>
        internal string GetExtension(string fileName)
        {
            // FileInfo throws for paths with invalid characters, and the result includes the
            // leading dot, e.g. "a.PDF" gives ".PDF".
            FileInfo fi = new FileInfo(fileName);
            return fi.Extension;
        }

        /// <summary>
        /// Determines whether a certain extension (you can hand in a filename too)
        /// is supported. That is,
        /// whether any IFilter is able to process the given extension.
        /// </summary>
        /// <param name="fileName">The file name or extension to examine.</param>
        /// <param name="isExtension">true if you've handed in a file extension,
        /// false if you've handed in a filename.</param>
        /// <returns>true if the extension is supported, false otherwise.</returns>
        internal bool IsExtensionSupported(string fileName, bool isExtension)
        {
            // A null or empty input means there is no extension, so the answer is simply false.
            if ( fileName == null || fileName == "")
            {
                return false;
            }

            // Turns a file name into its extension, e.g. "c:\\x\\doc.txt" into ".txt".
            if (!isExtension)
            {
                fileName = GetExtension(fileName);
            }

            foreach (IFilterInfo info in this.IFiltersInfo)
            {
                // The first matching file filter is enough; stream-only filters cannot be loaded
                // from a path.
                if (info.IsFileFilter && info.ContainsExtension(fileName))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Determines wether an IFilter exists, which can be used to
        /// get the text of a file with a specific file extensions
        /// or filename.
        /// </summary>
        /// <param name="fileName">A filename.</param>
        /// <returns>Returns true, if an IFilter exists, for the file extension
        /// of the specified file; otherwise false.</returns>
        internal bool IsSupported(string fileName)
        {
            // An empty extension, e.g. for "README", never matches any key.
            return IsExtensionSupported(fileName, false);
        }

        /// <summary>
        /// Determines wether an IFilter exists, which can be used to
        /// get the text of a file with a specific file extensions
        /// or filename.
        /// </summary>
        /// <param name="fileInfo">A <see cref="System.IO.FileInfo"/>-instance.</param>
        /// <returns>Returns true, if an IFilter exists, for the file extension
        /// of the specified file; otherwise false.</returns>
        internal bool IsFileSupported(FileInfo fileInfo)
        {
            // Passing true skips the FileInfo round trip for a value that is already an extension.
            return IsExtensionSupported(fileInfo.Extension, true);
        }

        /// <summary>
        /// Gets the text from a file with a specific filename.
        /// </summary>
        /// <param name="fileName">A filename.</param>
        /// <returns>Returns the filelines text or NULL, if the file type is not supported or
        /// an error occurred.</returns>
        internal string GetTextFromFile(string fileName)
        {
            // Path errors from the FileInfo constructor surface here as exceptions instead of a
            // null result.
            return GetTextFromFileInfo(new FileInfo(fileName));
        }

        /// <summary>
        /// Gets the text from a file with a specific filename.
        /// </summary>
        /// <param name="fileName">A filename.</param>
        /// <param name="extension">A file extension to override the files own
        /// file extension.</param>
        /// <returns>Returns the filelines text or NULL, if the file type is not supported or
        /// an error occurred.</returns>
        internal string GetTextFromFileWithExtension(string fileName, string extension)
        {
            // The override extension is normalised again in FindFilter, so a full file name works
            // here too.
            return ExtractText(new FileInfo(fileName), extension);
        }

        /// <summary>
        /// Gets the text from a file with a specific filename.
        /// </summary>
        /// <param name="fileInfo">A <see cref="System.IO.FileInfo"/>-instance.</param>
        /// <returns>Returns the filelines text or NULL, if the file type is not supported or
        /// an error occurred.</returns>
        internal string GetTextFromFileInfo(FileInfo fileInfo)
        {
            // Matches by the file's real extension only, never by its content.
            return ExtractText(fileInfo, fileInfo.Extension);
        }

        /// <summary>
        /// Gets the text from a file with a specific filename.
        /// </summary>
        /// <param name="fileInfo">A <see cref="System.IO.FileInfo"/>-instance.</param>
        /// <param name="extension">A file extension to override the files own
        /// file extension.</param>
        /// <returns>Returns the filelines text or NULL, if the file type is not supported or
        /// an error occurred.</returns>
        internal string ExtractText(FileInfo fileInfo, string extension)
        {
            IContentFilter filter = null;
            ComTypes.IPersistFile loader = null;
            // Both the buffer and the request size count UTF-16 characters, not bytes, and must
            // stay equal.
            int bufferSize = 10000;
            char[] buffer = new char[bufferSize];
            ChunkStat statChunk = new ChunkStat();
            // The initial capacity is only a hint; the builder grows as the chunks are appended.
            System.Text.StringBuilder stringBuffer = new System.Text.StringBuilder(8196);
            bool exceptionOccurred = false;
            // Requests normalised paragraphs, hyphens and spaces with hard line breaks, and
            // accepts values that the filter owns.
            FilterInitFlags initFlags = FilterInitFlags.CanonParagraphs
                | FilterInitFlags.HardLineBreaks
                | FilterInitFlags.CanonHyphens
                | FilterInitFlags.CanonSpaces
                | FilterInitFlags.ApplyIndexAttributes
                | FilterInitFlags.ApplyOtherAttributes
                | FilterInitFlags.ApplyCrawlAttributes
                | FilterInitFlags.FilterOwnedValueOk;
            // Create an IFilter using the specified file extension
            filter = FindFilter(extension);
            // No registered file filter matches this extension, so nothing was created and nothing
            // needs releasing.
            if (filter == null)
            {
                return null;
            }
            // Every file filter implements IPersistFile, as checked when its type was determined,
            // so the cast does not fail here.
            loader = (ComTypes.IPersistFile)filter;

            try
            {
                try
                {
                    // Specify the file to open for reading
                    loader.Load(fileInfo.FullName, 0);

                    // Init must come after Load, because the filter reads the document at Load and
                    // only then can report its chunks.
                    FilterResult result;
                    FilterResultFlags return_flags = 0;
                    result = filter.Init(initFlags, 0, IntPtr.Zero, ref return_flags);
                    if (result != FilterResult.Ok)
                    {
                        // The finally block below releases the wrapper on this path as well.
                        return null;
                    }

                    // Extract the text, chunk by chunk
                    bufferSize = 10000;
                    // Leaves the loop on the first non-Ok result, which includes the normal end of
                    // chunks as well as any failure.
                    while (result == FilterResult.Ok)
                    {
                        // Property chunks are skipped, so only body text is collected, without
                        // document properties.
                        result = filter.GetChunk(ref statChunk);
                        if (result == FilterResult.Ok)
                        {
                            // Check if this is a text chunk
                            if (statChunk.Flags == ChunkFlags.Text)
                            {
                                // Extract all the text that's part of this chunk
                                FilterResult retCode = result;
                                // GetText returns Ok while more text follows and another code at
                                // the end of the chunk, which ends this loop.
                                while (retCode == FilterResult.Ok)
                                {
                                    // The count is reset every time, because GetText overwrites it
                                    // with the number of characters it actually wrote.
                                    bufferSize = 10000;
                                    // specify buffer size in number of WCHARs
                                    retCode = filter.GetText(ref bufferSize, buffer);
                                    // Characters from the final call, made when the chunk ends,
                                    // are appended as well, as long as the call succeeded; a
                                    // failure code leaves the count as it was.
                                    // Chunks are joined with nothing between them, so words at
                                    // chunk borders can run together.
                                    if (bufferSize > 0 && ((uint)retCode & 0x80000000u) == 0)
                                    {
                                        stringBuffer.Append(buffer, 0, bufferSize);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any COM failure while reading becomes a null result, and partial text is
                    // thrown away.
                    exceptionOccurred = true;
                }
            }
            finally
            {
                // Releasing the persistence interface also releases the filter, since both casts
                // share one runtime callable wrapper.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(loader);
                loader = null;
                filter = null;
            }
            // Null means failure, while an empty string means the document had no text chunks.
            if (exceptionOccurred)
            {
                return null;
            }
            return stringBuffer.ToString();
        }

        /// <summary>
        /// Create a new IFilter-implementation .NET object for the
        /// specified file extension.
        /// </summary>
        /// <param name="extension">The file extension to create an IFilter for.</param>
        /// <returns>Returns a new IFilter-implementation object for this file extension.
        /// </returns>
        internal IContentFilter FindFilter(string extension)
        {
            // Stays null when no registered file filter claims the extension.
            IContentFilter filter = null;

            // Create a filter for this file
            extension = GetExtension(extension);

            foreach (IFilterInfo info in this.IFiltersInfo)
            {
                if (info.IsFileFilter && info.ContainsExtension(extension))
                {
                    // Picks the first match in registry order when several filters claim the same
                    // extension.
                    filter = info.CreateFilter();
                    break;
                }
            }
            return filter;
        }

        /// <summary>
        /// Runs before any instance or static use, so the native library is mapped before any
        /// filter is created.
        /// </summary>
        static TextExtractor()
        {
            LoadNativeLibrary();
        }

        /// <summary>
        /// Loads the native filter library, if it is not loaded yet, and
        /// frees it again when the process exits.
        /// </summary>
        private static void LoadNativeLibrary()
        {
            // Calls LoadLibrary only if the library is not yet in the process, so a module that
            // someone else loaded is never freed.
            IntPtr handle = GetModuleHandle((string)EncodedStrings.GetNativeLibraryName());
            if (handle == IntPtr.Zero)
            {
                LoadLibrary((string)EncodedStrings.GetNativeLibraryName());
                // The exit handler is registered only when this code did the loading.
                AppDomain.CurrentDomain.ProcessExit += new EventHandler(OnProcessExit);
            }
        }

        /// <summary>
        /// Frees the native filter library, if it is loaded.
        /// </summary>
        private static void FreeNativeLibrary()
        {
            // Frees a single reference; the module can stay mapped if other code holds more.
            IntPtr handle = GetModuleHandle((string)EncodedStrings.GetNativeLibraryName());
            if (handle != IntPtr.Zero)
            {
                FreeLibrary(handle);
            }
        }

        private static void OnProcessExit(object sender, EventArgs e)
        {
            FreeNativeLibrary();
        }
    }
}
