namespace JalveVex.Gears
{
    using System.IO;

    /// <summary>
    /// Delivers basic methods for getting texts.
    /// </summary>
    public sealed class IFilterHelper
    {
        /// <summary>
        /// IFilters-manager.
        /// </summary>
        internal static FilterInternals.TextExtractor extractor;

        /// <summary>
        /// Guards the one-time creation of the shared extractor; every public member below goes
        /// through that single instance.
        /// </summary>
        private static object thisLock = new object();

        static IFilterHelper()
        {
            // A static constructor already runs once per AppDomain, so this lock only orders the
            // assignment and never contends.
            lock (thisLock)
            {
                // Building the extractor reads the registry and instantiates every registered
                // filter, so the first use of this class costs that whole scan.
                extractor = new FilterInternals.TextExtractor();
            }
        }

        /// <summary>
        /// Gets a list of information about all correctly registered IFilters installed on
        /// this system.
        /// </summary>
        public static System.Collections.IEnumerable IFiltersInfo
        {
            get
            {
                // Yields every filter that could be created, including stream-only filters that
                // the text methods never pick.
                return extractor.IFiltersInfo;
            }
        }

        /// <summary>
        /// Determines whether a corresponding <see cref="JalveVex.Gears.IFilterInfo"/> descriptor exists
        /// for a specified file extension.
        /// </summary>
        /// <param name="extension">A file extension.</param>
        /// <returns>Returns true, if a <see cref="JalveVex.Gears.IFilterInfo"/> descriptor
        /// for the specified file extension exists; otherwise returns false.</returns>
        public static bool IsSupported(string extension)
        {
            // The argument is treated as a file name, and its extension is taken from it, so pass
            // either ".pdf" or "x.pdf", not a bare "pdf".
            return extractor.IsSupported(extension);
        }

        /// <summary>
        /// Determines whether a corresponding <see cref="JalveVex.Gears.IFilterInfo"/> descriptor exists
        /// for a specified <see cref="System.IO.FileInfo"/> instance.
        /// <seealso cref="System.IO.FileInfo"/>
        /// </summary>
        /// <param name="fileInfo">A <see cref="System.IO.FileInfo"/>-instance.</param>
        /// <returns>Returns true, if a <see cref="JalveVex.Gears.IFilterInfo"/> descriptor
        /// for the specified file extension exists; otherwise returns false.</returns>
        public static bool IsSupported(FileInfo fileInfo)
        {
            // Uses the FileInfo's own extension as is, so a file without an extension is reported
            // as unsupported.
            return extractor.IsFileSupported(fileInfo);
        }

        /// <summary>
        /// Gets the text from a file with a specific filename.
        /// </summary>
        /// <param name="fileName">A filename.</param>
        /// <returns>Returns the filelines text or NULL, if the file type is not supported or
        /// an error occurred.</returns>
        public static string GetText(string fileName)
        {
            // Returns null rather than throwing when no file filter matches or the filter fails
            // partway.
            return extractor.GetTextFromFile(fileName);
        }

        /// <summary>
        /// Gets the text from a file with a specific filename.
        /// </summary>
        /// <param name="fileInfo">A <see cref="System.IO.FileInfo"/>-instance.</param>
        /// <returns>Returns the filelines text or NULL, if the file type is not supported or
        /// an error occurred.</returns>
        public static string GetText(FileInfo fileInfo)
        {
            return extractor.GetTextFromFileInfo(fileInfo);
        }

        /// <summary>
        /// Gets the text from a file with a specific filename.
        /// </summary>
        /// <param name="fileInfo">A <see cref="System.IO.FileInfo"/>-instance.</param>
        /// <param name="extension">A file extension to override the files own
        /// file extension.</param>
        /// <returns>Returns the filelines text or NULL, if the file type is not supported or
        /// an error occurred.</returns>
        public static string GetText(FileInfo fileInfo, string extension)
        {
            // The given extension picks the filter, while the file is still loaded from its own
            // full path.
            return extractor.ExtractText(fileInfo, extension);
        }

        /// <summary>
        /// Gets the text from a file with a specific filename.
        /// </summary>
        /// <param name="fileName">A filename.</param>
        /// <param name="extension">A file extension to override the files own
        /// file extension.</param>
        /// <returns>Returns the filelines text or NULL, if the file type is not supported or
        /// an error occurred.</returns>
        public static string GetText(string fileName, string extension)
        {
            // Both arguments are wrapped into a FileInfo before the override path runs, so an
            // invalid path throws here instead of returning null.
            return extractor.GetTextFromFileWithExtension(fileName, extension);
        }
    }
}
