namespace FilterInternals
{
    using System;
    using System.Collections;
    using Microsoft.Win32;
    using JalveVex.Gears;
    using Strings;

    /// <summary>
    /// Retrieves and provides all IFilter-implementations registered in the
    /// local windows machines registry.
    /// </summary>
    internal sealed class FilterDirectory
    {
        /// <summary>
        /// Initializes a new instance of the FilterDirectory class.
        /// </summary>
        private FilterDirectory()
        {
        }

        /// <summary>
        /// Gets a list of all IFilter-implementations of the local machine.
        /// </summary>
        public static IEnumerable IFilters
        {
            get
            {
                // The lock makes the scan run once even under concurrent first access.
                lock (synclock_GetIFilterList)
                {
                    if (iFilterList == null)
                    {
                        GetIFilterList();
                    }
                }
                // The list is returned while it stays shared and mutable; callers must not modify
                // it.
                return iFilterList;
            }
        }

        /// <summary>
        /// Gets all IFilter-implementations of the local machine,
        /// initializes internal data-structures.
        /// </summary>
        private static void GetIFilterList()
        {
            // Assigned before it is filled, but the filling happens under the caller's lock, so no
            // reader sees it half-built.
            iFilterList = new ArrayList();
            // Hashtable key: classID, value = File-Extensions supported by
            // the IFilter with that classID.
            Hashtable IFilterClassIdList = new Hashtable();

            // Groups the extensions by class ID first, so a filter that serves many extensions
            // becomes one entry.
            GetIFilterFileExtensionTableFormRegistry(IFilterClassIdList);

            foreach (Guid key in IFilterClassIdList.Keys)
            {
                try
                {
                    // A failing filter is skipped here, so the list holds only entries that could
                    // be created.
                    iFilterList.Add(new IFilterInfo(key, (IEnumerable)IFilterClassIdList[key]));
                }
                catch (Exception)
                {
                    // just ignore all filters, we cannot create an entry for.
                }
            }
        }

        /// <summary>
        /// Gets all IFilter-implementations of the local machine,
        /// saved as a Hashtable:
        /// key = classId,
        /// value = List of file extensions, the IFilter can handle.
        /// </summary>
        private static void GetIFilterFileExtensionTableFormRegistry(Hashtable htIFilterList)
        {
            try
            {
                RegistryKey hklm = Registry.LocalMachine;
                // Throws if the key is missing; the outer catch then leaves an empty table.
                RegistryKey keyPeristentIndexInitializer = hklm.OpenSubKey((string)EncodedStrings.GetFilterRootKeyPath());
                // Each subkey name is one registered extension, and it is passed along as that
                // extension.
                string[] subkeys = keyPeristentIndexInitializer.GetSubKeyNames();
                foreach (string subkey in subkeys)
                {
                    try
                    {
                        string subkeyValue = subkey + (string)EncodedStrings.GetSubKeyPathSuffix();
                        RegistryKey keyInprocessorServer = keyPeristentIndexInitializer.OpenSubKey(subkeyValue);
                        if (keyInprocessorServer != null)
                        {
                            // A direct handler registration is tried first, before the indirect
                            // fallback.
                            AddIFilterToList(htIFilterList, keyPeristentIndexInitializer, subkey, keyInprocessorServer.GetValue("", EncodedStrings.GetNullValueText()).ToString());
                            keyInprocessorServer.Close();
                        }
                        else
                        {
                            // The fallback resolves a handler CLSID first and then looks up its
                            // server.
                            subkeyValue = subkey + (string)EncodedStrings.GetFallbackKeyName();
                            RegistryKey keyPersistentAddinHandler = keyPeristentIndexInitializer.OpenSubKey(subkeyValue);
                            if (keyPersistentAddinHandler != null)
                            {
                                string clsid = keyPersistentAddinHandler.GetValue("", EncodedStrings.GetNullValueText()).ToString();
                                keyPersistentAddinHandler.Close();
                                // The placeholder stands for a missing default value, so there is
                                // nothing to look up.
                                if (!clsid.Equals((string)EncodedStrings.GetNullValueText()))
                                {
                                    subkeyValue = (string)EncodedStrings.GetClsidRootPath() + clsid + (string)EncodedStrings.GetSubKeyPathSuffix();
                                    keyInprocessorServer = keyPeristentIndexInitializer.OpenSubKey(subkeyValue);
                                    if (keyInprocessorServer != null)
                                    {
                                        AddIFilterToList(htIFilterList, keyPeristentIndexInitializer, subkey, keyInprocessorServer.GetValue("", EncodedStrings.GetNullValueText()).ToString());
                                        keyInprocessorServer.Close();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                keyPeristentIndexInitializer.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds the file extension to the list of extensions of the IFilter
        /// registered for the specified class id.
        /// </summary>
        private static void AddIFilterToList(Hashtable htIFilterList, RegistryKey key, string fileFilter, string classIdString)
        {
            try
            {
                // A missing default value comes back as the placeholder text, which is skipped
                // here.
                if (!classIdString.Equals((string)EncodedStrings.GetNullValueText()))
                {
                    string subKey = (string)EncodedStrings.GetClsidRootPath() + classIdString + (string)EncodedStrings.GetFilterPersistPath();
                    RegistryKey keyClsidValue = key.OpenSubKey(subKey);
                    if (keyClsidValue != null)
                    {
                        string value = keyClsidValue.GetValue("", EncodedStrings.GetNullValueText()).ToString();
                        keyClsidValue.Close();

                        if (!value.Equals((string)EncodedStrings.GetNullValueText()))
                        {
                            // Throws on a value that is not a GUID, and the catch then drops this
                            // extension.
                            Guid classIdInner = new Guid(value);

                            ArrayList fileFilters = (ArrayList)htIFilterList[classIdInner];
                            if (fileFilters == null)
                            {
                                // The first extension for a class ID creates its list; the ones
                                // after it are appended to the same list.
                                htIFilterList.Add(classIdInner, new ArrayList());
                                fileFilters = (ArrayList)htIFilterList[classIdInner];
                            }
                            // Lowercasing keeps matching case-insensitive; the same extension seen
                            // twice makes FilterEntry's dictionary throw later.
                            fileFilters.Add(fileFilter.ToLower());
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// List used for saving all IFilter-implementations
        /// of the local machine.
        /// </summary>
        private static ArrayList iFilterList = null;

        /// <summary>
        /// Lock-object used for sync. IFilterList retrieval.
        /// </summary>
        private static object synclock_GetIFilterList = new object();
    }
}
