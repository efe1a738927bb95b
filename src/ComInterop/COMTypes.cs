namespace ComInterop
{
    using System;
    using System.Runtime.InteropServices;
    using ComTypes = System.Runtime.InteropServices.ComTypes;

    /// <summary>
    /// A block of four short values followed by a handle.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Auto)]
    internal struct ShortBlockHeader
    {
        /// <summary>
        /// Sequential layout with Pack=4 places Handle at offset 8 on both 32-bit and 64-bit.
        /// </summary>
        public short Part1;

        public short Part2;

        public short Part3;

        public short Part4;

        public IntPtr Handle;
    }

    /// <summary>
    /// A value together with the kind which discriminates its payload.
    /// </summary>
    internal struct TypedValue
    {
        /// <summary>
        /// Gets the <see cref="ValueKind"/> which is used to discriminate
        /// <see cref="TypedValue.Payload"/>.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)] 
        public ValueKind Kind;

        /// <summary>
        /// Interpreting the payload depends on Kind; without a layout attribute the field order is
        /// still sequential.
        /// </summary>
        public IntPtr Payload;
    }

    /// <summary>
    /// Describes the characteristics of a chunk obtained by using IContentFilter.GetChunk.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ChunkStat
    {
        /// <summary>
        /// The chunk identifier.
        /// </summary>
        public int ChunkId;

        /// <summary>
        /// The kind of break that separates this chunk from the previous one.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public ChunkBreakType BreakType;

        /// <summary>
        /// Flags that describe the chunk.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public ChunkFlags Flags;

        /// <summary>
        /// An identifier that represents the language and country/region.
        /// </summary>
        public int Locale;

        /// <summary>
        /// The class and value information of the chunk.
        /// </summary>
        public ChunkClassInfo ClassInfo;

        /// <summary>
        /// The field order must match the native structure exactly, or GetChunk writes into the
        /// wrong fields.
        /// </summary>
        public int CharCount;

        public int Offset;

        public int Length;
    }

    /// <summary>
    /// Specifies a region in a chunk.
    /// </summary>
    internal struct FilterPosition
    {
        /// <summary>
        /// Layout must match the native region structure that BindRegion reads.
        /// </summary>
        public int ChunkIndex;
        public int ByteOffset;
        public int Size;
    }

    /// <summary>
    /// A GUID followed by a typed value; the layout follows the field order.
    /// </summary>
    internal struct ChunkClassInfo
    {
        public Guid ClassId;
        public TypedValue Value;
    }

    /// <summary>
    /// The IUnknown interface is the fundamental interface in COM. All the other
    /// COM interfaces obtain their functions either by directly inheriting from
    /// IUnknown or from an interface that, in turn, inherits from IUnknown.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(false)]
    [Guid("00000000-0000-0000-C000-000000000046")]
    internal interface IComUnknown
    {
        /// <summary>
        /// Returns pointers to the interfaces on an object to which a client currently
        /// holds a reference and updates the reference count of the interface.
        /// </summary>
        /// <param name="riid">Identifier of the requested interface.</param>
        /// <param name="pVoid">Address of output variable that receives the interface
        /// pointerrequested in riid.</param>
        [PreserveSig]
        IntPtr QueryInterface(ref Guid riid, out IntPtr pVoid);

        /// <summary>
        /// Increments the reference count for an interface on an object.
        /// </summary>
        [PreserveSig]
        IntPtr AddRef();

        /// <summary>
        /// Decrements the reference count for an interface on an object.
        /// </summary>
        [PreserveSig]
        IntPtr Release();
    }

    /// <summary>
    /// Exposes the class identifier (CLSID) of an object.
    /// </summary>
    [ComImport]
    [Guid("0000010c-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComVisible(false)]
    internal interface IComPersistClassId : IComUnknown
    {
        /// <summary>
        /// Retrieves the class identifier (CLSID) of an object.
        /// </summary>
        /// <param name="pClassID">Receives the class identifier.</param>
        void GetClassID(out Guid pClassID);
    }

    /// <summary>
    /// Provides methods that enable the saving and loading of objects that use
    /// a stream as their storage medium.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("00000109-0000-0000-C000-000000000046")]
    [ComVisible(false)]
    internal interface IComPersistStreamData : IComPersistClassId, IComUnknown
    {
        /// <summary>
        /// Shadows inherited member.
        /// </summary>
        /// <param name="pClassID">Retrieves the class identifier (CLSID) of an object. </param>
        new void GetClassID(out Guid pClassID);

        /// <summary>
        /// Checks an object for changes since it was last saved.
        /// </summary>
        /// <returns>S_OK if changes have been made to the object since it was
        /// last saved; otherwise S_FALSE.</returns>
        [PreserveSig]
        int IsDirty();

        /// <summary>
        /// Initializes the object from the specified stream.
        /// </summary>
        /// <param name="pStm">The stream to load the object from.</param>
        void Load([In] ComTypes.IStream pStm);

        /// <summary>
        /// Saves an object to the specified stream.
        /// </summary>
        /// <param name="pStm">Pointer to the stream to which the object is to be
        /// saved.</param>
        /// <param name="fClearDirty">If true, the modified flag for the data
        /// indicating whether the object has been changed since the last save operation
        /// is to be reset after the data is saved; if false, it is to remain set.</param>
        void Save([In] ComTypes.IStream pStm,
            [In, MarshalAs(UnmanagedType.Bool)] bool fClearDirty);

        /// <summary>
        /// Gives the size of the stream needed to save the object.
        /// </summary>
        /// <param name="pcbSize">The pointer to receive the size of the stream
        /// needed to save the object.</param>
        void GetSizeMax(out long pcbSize);
    }

    /// <summary>
    /// The IFilter interface is used by content indexing agents (or any applications)
    /// to extract chunks from a file-format-specific document.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("89BCB740-6119-101A-BCB7-00DD010655AF")]
    internal interface IContentFilter
    {
        /// <summary>
        /// Initializes the filter process and returns control-information flags.
        /// </summary>
        /// <param name="grfFlags">Flags that describe the extraction aspects
        /// desired by the caller.</param>
        /// <param name="cAttributes">The number of attributes pointed at by
        /// <paramref name="aAttributes"/>.</param>
        /// <param name="aAttributes">A pointer to the attributes.</param>
        /// <param name="pdwFlags">Receives the control flags.</param>
        /// <returns>A <see cref="FilterResult"/> enumeration member.</returns>
        [PreserveSig]
        FilterResult Init([MarshalAs(UnmanagedType.U4)] FilterInitFlags grfFlags, int cAttributes,
                         IntPtr aAttributes, [MarshalAs(UnmanagedType.U4)] ref FilterResultFlags pdwFlags);

        /// <summary>
        /// Retrieves the next chunk in a sequence of text or property chunks
        /// from the document.
        /// </summary>
        /// <param name="pStat">The <see cref="ChunkStat"/> structure where
        /// the description of the chunk is returned.</param>
        /// <returns>A <see cref="FilterResult"/> enumeration member.</returns>
        [PreserveSig]
        FilterResult GetChunk(ref ChunkStat pStat);

        /// <summary>
        /// Retrieves the text of the current chunk.
        /// </summary>
        /// <param name="pcwcBuffer">[In, Out] On input, indicates the maximum
        /// size of the <paramref name="awcBuffer"/> buffer in characters. On
        /// output indicates the actual size.
        /// </param>
        /// <param name="awcBuffer">[Out] A buffer that receives the chunk text.</param>
        /// <returns>A <see cref="FilterResult"/> enumeration member.</returns>
        [PreserveSig]
        FilterResult GetText(ref int pcwcBuffer, [Out, MarshalAs(UnmanagedType.LPArray)] char[] awcBuffer);

        /// <summary>
        /// Retrieves the current chunk's value.
        /// </summary>
        /// <param name="ppPropValue">Receives the value.</param>
        /// <returns>A <see cref="FilterResult"/> enumeration member.</returns>
        [PreserveSig]
        FilterResult GetValue(ref IntPtr ppPropValue);

        /// <summary>
        /// Retrieves an interface representing the specified portion of the object.
        /// </summary>
        /// <returns>A <see cref="FilterResult"/> enumeration member.</returns>
        [PreserveSig]
        FilterResult BindRegion(ref FilterPosition origPos, ref Guid riid, ref UIntPtr ppunk);
    }
}
