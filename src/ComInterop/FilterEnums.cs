namespace ComInterop
{
    using System;

    /// <summary>
    /// Options to be used with IContentFilter.Init - can be bitwise OR'ed to select multiple options.
    /// </summary>
    [Flags]
    internal enum FilterInitFlags : int
    {
        /// <summary>
        /// The values must match the native init flags, since they are passed as an unsigned 32-bit
        /// integer.
        /// </summary>
        None = 0,

        CanonParagraphs = 0x00000001,

        HardLineBreaks = 0x00000002,

        CanonHyphens = 0x00000004,

        CanonSpaces = 0x00000008,

        ApplyIndexAttributes = 0x00000010,

        /// <summary>
        /// Declared out of numeric order; only the values matter for the bitwise OR.
        /// </summary>
        ApplyCrawlAttributes = 0x00000100,

        ApplyOtherAttributes = 0x00000020,

        IndexingOnly = 0x00000040,

        SearchLinks = 0x00000080,

        FilterOwnedValueOk = 0x00000200,
    }

    /// <summary>
    /// Result codes returned by the IContentFilter methods.
    /// </summary>
    internal enum FilterResult : uint
    {
        /// <summary>
        /// Compared with a plain equality test, so any success code other than Ok ends the read
        /// loops.
        /// </summary>
        Ok = 0u,
        AccessDenied = 0x80070005u,
        InvalidHandle = 0x80070006u,
        InvalidArgument = 0x80070057u,
        OutOfMemory = 0x8007000Eu,
        NotImplemented = 0x80004001u,
        UnknownFailure = 0x80000008u,
        IndexNotFound = 0x8004170Bu,
        IndexInUse = 0x8004170Cu,
        UnknownFormat = 0x80041705u,
        NoFilter = 0x80041700u,
        FilterNotReady = 0x80041701u,
        FilterFailed = 0x80041702u,
        FilterBusy = 0x80041703u,
        /// <summary>
        /// A success code, not an error, so it must not be treated as a failure.
        /// </summary>
        LastText = 0x00041704u,
        FilterTimeout = 0x80041707u,
        FilterCorrupt = 0x80041708u,
        /// <summary>
        /// Also a success code, yet it is not Ok, so the GetText loop still stops on it.
        /// </summary>
        FilterHasMoreText = 0x00041709u,
        FilterHasMoreChunks = 0x0004170Au,
    }

    /// <summary>
    /// Discriminates the payload of a <see cref="TypedValue"/>.
    /// </summary>
    internal enum ValueKind : int
    {
        Inline = 0,

        Reference = 1,
    }

    /// <summary>
    /// Variant types of property values.
    /// </summary>
    internal enum VariantType : int
    {
        /// <summary>
        /// The numbers must match the native variant type values, not the order they are listed in.
        /// </summary>
        Empty = 0,
        Null = 1,
        I1 = 16,
        UI1 = 17,
        I2 = 2,
        UI2 = 18,
        I4 = 3,
        Int = 22,
        UI4 = 19,
        UInt = 23,
        I8 = 20,
        UI8 = 21,
        R4 = 4,
        R8 = 5,
        Cy = 6,
        Date = 7,
        BStr = 8,
        Bool = 11,
        Error = 10,
        FileTime = 64,
        LPStr = 30,
        LPWStr = 31,
        CLSID = 72,
        CF = 71,
        Blob = 65,
        BlobObject = 70,
        Stream = 66,
        StreamedObject = 68,
        Storage = 67,
        StoredObject = 69,
        Decimal = 14,
        /// <summary>
        /// Vector, Array and ByRef are modifier bits that are combined with a base type; TypeMask
        /// strips them off.
        /// </summary>
        Vector = 4096,
        Array = 8192,
        ByRef = 16384,
        Variant = 12,
        TypeMask = 4095,
    }

    internal enum PropertyCode : int
    {
        Unspecified = -1,
        Code0 = 0,
        Code1 = 1,
        Code2 = 2,
        Code3 = 3,
        Code4 = 4,
        Code5 = 5,
        Code6 = 6,
        Code7 = 7,
        Code8 = 8,
        Code9 = 9,
        Code10 = 10,
        Code11 = 11,
        Code12 = 12,
        Code13 = 13,
        Code14 = 14,
        Code15 = 15,
        Code16 = 16,
        Code17 = 17,
        Code18 = 18,
        Code19 = 19,
    }

    /// <summary>
    /// Describes the kind of break that separates a chunk from the previous one.
    /// </summary>
    internal enum ChunkBreakType : int
    {
        /// <summary>
        /// No break.
        /// </summary>
        NoBreak = 0,

        /// <summary>
        /// End of word.
        /// </summary>
        EndOfWord = 1,

        /// <summary>
        /// End of sentence.
        /// </summary>
        EndOfSentence = 2,

        /// <summary>
        /// End of paragraph.
        /// </summary>
        EndOfParagraph = 3,

        /// <summary>
        /// End of chunk.
        /// </summary>
        EndOfChunk = 4,
    }

    /// <summary>
    /// Describes attributes of a chunk.
    /// </summary>
    [Flags]
    internal enum ChunkFlags : int
    {
        /// <summary>
        /// Text chunk.
        /// </summary>
        Text = 1,

        /// <summary>
        /// Chunk with a value.
        /// </summary>
        Value = 2,

        /// <summary>
        /// Chunk with a value owned by the filter.
        /// </summary>
        FilterOwnedValue = 4,
    }

    /// <summary>
    /// Describes features of an IFilter-implementation. Returned by IContentFilter.Init-calls.
    /// </summary>
    [Flags]
    internal enum FilterResultFlags : int
    {
        /// <summary>
        /// Receives the flags from Init, which the extraction code ignores.
        /// </summary>
        OleProperties = 1,
    }
}
