namespace FilterInternals
{
    using System;
    using System.Collections.Specialized;
    using System.Collections;
    using System.Text;
    using Microsoft.Win32;
    using ComTypes = System.Runtime.InteropServices.ComTypes;
    using ComInterop;
    using JalveVex.Gears;
    using Strings;

    /// <summary>
    /// Encapsulates a specified IFilter implementation.
    /// </summary>
    internal sealed class FilterEntry
    {
        /// <summary>
        /// Gets the classID of the IFilter-implementation wrapped
        /// by this entry.
        /// </summary>
        private Guid classID;

        /// <summary>
        /// Gets the IFilterType of this
        /// IFilter-implementation.
        /// </summary>
        private IFilterType filterType;
        
        /// <summary>
        /// Gets the IFilter implementation title as is registered
        /// in the windows system..
        /// </summary>
        private string title;

        /// <summary>
        /// Gets the dll-filename this IFilter-implementation can be loaded from.
        /// </summary>
        private string dllName;

        /// <summary>
        /// Gets the IFilter-implementation's threading model as is
        /// registered in the windows system.
        /// </summary>
        private string threadingModel;

        /// <summary>
        /// Gets a dictionary containing all file extensions
        /// handled by this IFilter-implementation.
        /// </summary>
        private StringDictionary extensions;

        /// <summary>
        /// Saves the separator of the current extension string, which
        /// the default extension string uses.
        /// </summary>
        private string separator;

        /// <summary>
        /// Saves the extension string calculated from all file extensions
        /// handled by this IFilter-implementaion. 
        /// </summary>
        private string extensionStringValue;

        /// <summary>
        /// The object type of the IFilter-Implementation.
        /// </summary>
        private Type filterImplType;

        /// <summary>
        /// Initializes a new instance of the FilterEntry class.
        /// </summary>
        /// <param name="classID">The classID of the IFilter-implementation.</param>
        /// <param name="extensions">An enumeration of file extensions handled by
        /// this IFilter instance.</param>
        internal FilterEntry(Guid classID, IEnumerable extensions)
        {
            this.classID = Guid.Empty;
            // Each string field starts empty so that registry failures leave readable defaults
            // instead of nulls.
            this.title = String.Empty;
            this.dllName = String.Empty;
            this.threadingModel = String.Empty;
            this.separator = String.Empty;
            this.extensionStringValue = String.Empty;

            this.classID = classID;
            // Returns a type even for CLSIDs that are not registered, so a failure only appears at
            // creation time.
            this.filterImplType = Type.GetTypeFromCLSID(this.classID);
            // Get some registry-information about this IFilter.
            GetRegistryInfo();
            
            // get FilterType by creating a new instance of the IFilter-implementation
            // object.
            DetermineFilterType();

            // StringDictionary lowercases keys, and Add throws on a duplicate, which drops the
            // whole filter.
            this.extensions = new StringDictionary();
            foreach (string ext in extensions)
            {
                this.extensions.Add(ext, ext);
            }
            this.separator = (string)EncodedStrings.GetDefaultSeparator();
            // Empty means nothing is cached yet, so the first request builds the string.
            this.extensionStringValue = "";
        }

        /// <summary>
        /// Determines the IFilterType of the IFilter-implementation
        /// wrapped by this FilterEntry instance.
        /// </summary>
        private void DetermineFilterType()
        {
            object o = null;
            try
            {
                // Creating the object is the only way to learn which interfaces it implements.
                o = Activator.CreateInstance(this.filterImplType);
                this.filterType = IFilterType.Unknown;
                // A filter type counts only if the object implements the filter interface; the
                // persistence interfaces alone are not enough.
                if (o is IContentFilter)
                {
                    if (o is ComTypes.IPersistFile)
                    {
                        this.filterType |= IFilterType.FileFilter;
                    }
                    if (o is IComPersistStreamData)
                    {
                        this.filterType |= IFilterType.StreamFilter;
                    }
                }
            }
            finally
            {
                if (o != null)
                {
                    // The probe object is released at once, so no instance stays alive beyond this
                    // check.
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(o);
                }
            }
        }

        /// <summary>
        /// Gets the IFilter-implementation's informations from
        /// the local machine's registry.
        /// </summary>
        private void GetRegistryInfo()
        {
            try
            {
                RegistryKey hklm = Registry.LocalMachine;
                // Throws on a missing root key, because the returned null is dereferenced at once;
                // the catch then keeps the defaults.
                RegistryKey classRegistry = hklm.OpenSubKey((string)EncodedStrings.GetClassIdRootKey());
                // The key is built from the GUID's default format, which has no braces.
                string subKey = (string)EncodedStrings.GetClassIdPrefix() + ClassID.ToString() + (string)EncodedStrings.GetClassIdSuffix();
                RegistryKey clsidRegistry = classRegistry.OpenSubKey(subKey);
                if (clsidRegistry != null)
                {
                    // The default value of the CLSID key is used as the filter's display title.
                    this.title = clsidRegistry.GetValue("", EncodedStrings.GetNullValueText()).ToString();

                    RegistryKey dllRegistry = clsidRegistry.OpenSubKey((string)EncodedStrings.GetInprocServerKey());
                    if (dllRegistry != null)
                    {
                        this.dllName = dllRegistry.GetValue("", EncodedStrings.GetNullValueText()).ToString();
                        // Threading model and DLL path come from the same in-process server key,
                        // so they are read together.
                        this.threadingModel = dllRegistry.GetValue((string)EncodedStrings.GetThreadingModelName(), EncodedStrings.GetNullValueText()).ToString();
                        dllRegistry.Close();
                    }
                    clsidRegistry.Close();
                }
                classRegistry.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets the title of this IFilter.
        /// </summary>
        internal string Title
        {
            get
            {
                return this.title;
            }
        }

        /// <summary>
        /// Gets the filename of the dll this IFilter can be loaded from.
        /// </summary>
        internal string DllName
        {
            get
            {
                return this.dllName;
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
                return this.threadingModel;
            }
        }

        /// <summary>
        /// Gets the classid of the def. IFilter implementation .Net object.
        /// </summary>
        internal Guid ClassID
        {
            get
            {
                return this.classID;
            }
        }

        /// <summary>
        /// Gets the supported IFilter type.
        /// </summary>
        internal IFilterType FilterType
        {
            get
            {
                return this.filterType;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a FileFilter.
        /// </summary>
        internal bool IsFileFilter
        {
            get
            {
                // A nonzero AND test, so a filter that is both kinds still counts.
                return (this.FilterType & IFilterType.FileFilter) != 0;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a StreamFilter, .
        /// </summary>
        internal bool IsStreamFilter
        {
            get
            {
                return (this.FilterType & IFilterType.StreamFilter) != 0;
            }
        }

        /// <summary>
        /// Gets the file type extensions supported by this IFilter
        /// implementation. [the file exensions returned are all lower cased.]
        /// </summary>
        internal IEnumerable Extensions
        {
            get
            {
                // Returns the live key collection, not a copy.
                return this.extensions.Keys;
            }
        }

        /// <summary>
        /// Get all file extensons supported by this IFilter-implementation as
        /// a string separated by the current separator ( extension1,extension2 ..).
        /// </summary>
        /// <returns>Returns a string containing all supported file extensions
        /// separated by the current separator.</returns>
        internal string GetDefaultExtensionsString()
        {
            // Uses whatever separator was requested last, not a fixed one.
            return GetExtensionsString(this.separator);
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
        internal string GetExtensionsString(string separator)
        {
            // Rebuilds when the separator changes or nothing is cached yet; with no extensions the
            // result stays empty and is rebuilt on every call.
            if (separator != this.separator || this.extensionStringValue == "")
            {
                StringBuilder sb = new StringBuilder();
                foreach (string ext in this.Extensions)
                {
                    sb.Append(ext);
                    sb.Append(separator);
                }
                this.extensionStringValue = sb.ToString();
            }

            // Remembers the separator, so the next default call returns this same string.
            this.separator = separator;

            return this.extensionStringValue;
        }

        /// <summary>
        /// Determines whether an extension is supported by this IFilter
        /// implementation.
        /// </summary>
        /// <param name="extension">A file extension</param>
        /// <returns>Returns true, if this IFilter implementation
        /// supports the specified extension; otherwise, returns false.</returns>
        internal bool ContainsExtension(string extension)
        {
            // Lowercases the argument to match the lowercased keys; a null extension throws here.
            return this.extensions.ContainsKey(extension.ToLower());
        }

        /// <summary>
        /// Creates a new IFilter-implementation .NET object.
        /// </summary>
        /// <returns>Returns a new IFilter-implementation .NET object.</returns>
        internal IContentFilter CreateFilterInstance()
        {
            return (IContentFilter)System.Activator.CreateInstance(filterImplType);
        }
    }
}
