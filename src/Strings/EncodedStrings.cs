/*
 * Holds fixed text as one masked byte table, unmasked once when the class is first used, and hands
 * out slices of it as strings. The static constructor XORs the table in place with the executing
 * assembly's public key. Each getter then decodes a fixed byte range of the result as UTF-16.
 * Callers in the registry and library-loading code cast each returned object to string.
 */
namespace Strings
{
    using System;
    using System.Text;
    using System.Reflection;

    /// <summary>
    /// Encapsulates simple strings not to set immediately in the
    /// assembly's stringtable.
    /// </summary>
    internal sealed class EncodedStrings
    {
        /// <summary>
        /// The decoded bytes of all strings.
        /// </summary>
        internal static readonly object encodedBytes;

        /// <summary>
        /// The encoding used to read the strings from the bytes.
        /// </summary>
        internal static readonly object textEncoding;

#region "Encoded String Setup"

        /// <summary>
        /// The runtime runs this once, before any getter can read encodedBytes or textEncoding, so
        /// every getter sees the unmasked table.
        /// </summary>
        static EncodedStrings()
        {
            // The array literal is unmasked in place and that same array is stored, so
            // encodedBytes holds plain UTF-16 bytes from here on.
            encodedBytes = ApplyKeyMask(new byte[] { 
                80, 36, 68, 0, 66, 128, 70, 0, 221, 0, 76, 0, 82, 2, 46, 0, 100, 36, 108, 0, 
                62, 83, 8, 49, 110, 4, 80, 0, 115, 0, 110, 0, 99, 36, 83, 0, 97, 128, 114, 
                0, 226, 0, 101, 0, 116, 2, 51, 0, 50, 36, 67, 0, 30, 83, 18, 49, 73, 4, 68, 
                0, 93, 0, 111, 0, 131, 224, 182, 213, 214, 19, 202, 254, 70, 89, 160, 14, 102, 
                207, 75, 26, 57, 175, 84, 217, 227, 76, 65, 71, 211, 21, 78, 235, 123, 252, 
                252, 200, 178, 224, 135, 213, 204, 19, 203, 254, 74, 89, 178, 14, 118, 207, 
                71, 26, 57, 175, 71, 217, 239, 76, 74, 71, 211, 21, 66, 235, 121, 252, 211, 
                200, 82, 36, 101, 0, 99, 128, 105, 0, 231, 0, 116, 0, 99, 2, 114, 0, 101, 36, 
                100, 0, 14, 83, 58, 49, 56, 4, 57, 0, 67, 0, 66, 0, 66, 36, 55, 0, 48, 128, 
                48, 0, 185, 0, 54, 0, 55, 2, 49, 0, 57, 36, 45, 0, 99, 83, 113, 49, 49, 4, 
                65, 0, 44, 0, 67, 0, 161, 224, 160, 213, 137, 19, 149, 254, 19, 89, 241, 
                14, 70, 207, 102, 26, 103, 175, 2, 217, 158, 76, 24, 71, 130, 21, 30, 235, 
                86, 252, 230, 200, 159, 224, 190, 213, 253, 19, 244, 254, 112, 89, 136, 14, 
                70, 207, 126, 26, 7, 175, 86, 217, 220, 76, 93, 71, 222, 21, 88, 235, 99, 
                252, 197, 200, 110, 36, 116, 0, 76, 128, 97, 0, 250, 0, 100, 0, 106, 2, 101, 
                0, 114, 36, 83, 0, 29, 83, 7, 49, 84, 4, 87, 0, 64, 0, 83, 0, 69, 36, 92, 0, 
                71, 128, 108, 0, 245, 0, 115, 0, 117, 2, 101, 0, 115, 36, 83, 0, 29, 83, 7, 
                49, 84, 4, 87, 0, 64, 0, 83, 0, 167, 224, 190, 213, 253, 19, 212, 254, 66, 
                89, 178, 14, 113, 207, 71, 26, 36, 175, 111, 217, 237, 76, 98, 71, 228, 21, 
                98, 235, 83, 252, 252, 200, 217, 224
            });
            // Unicode here is UTF-16 little-endian, two bytes per character, which is why every
            // offset and byte count in the getters is even.
            textEncoding = Encoding.Unicode;
        }

        /// <summary>
        /// Masks the specified bytes with the public key of the executing assembly.
        /// </summary>
        internal static object ApplyKeyMask(object data)
        {
            // The mask comes from the assembly's public key, so the table decodes to meaningful
            // text only when the assembly carries the key it was masked with.
            byte[] publicKey = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
            // Only the low eight bits of the key length survive this cast and enter the index
            // formula below.
            byte keyLength = (byte)publicKey.Length;
            // The key byte for position i is publicKey[~len & i], taken within one byte. For
            // example, with len 160 (0xA0), ~len is 0x5F, so i = 200 (0xC8) uses index 0x48, which
            // is 72.
            for (int i = 0; i < ((Array)data).Length; i++)
            {
                ((byte[])data)[i] = (byte)(((byte[])data)[i] ^ publicKey[(int)(byte)(~keyLength & (byte)i)]);
            }
            // The argument array itself comes back, now unmasked, rather than a copy.
            return data;
        }

        internal static object GetNullValueText()
        {
            // Four bytes starting at offset 62 give a two-character string. Registry readers pass
            // it as the default for GetValue and compare the result against it to spot an absent
            // value.
            return ((Encoding)textEncoding).GetString((byte[])encodedBytes, 62, 4);
        }

        internal static object GetClsidRootPath()
        {
            return ((Encoding)textEncoding).GetString((byte[])encodedBytes, 50, 12);
        }

        internal static object GetFilterPersistPath()
        {
            // These 132 bytes decode to 66 characters. A new string is built on every call.
            return ((Encoding)textEncoding).GetString((byte[])encodedBytes, 94, 132);
        }

        internal static object GetFilterRootKeyPath()
        {
            return ((Encoding)textEncoding).GetString((byte[])encodedBytes, 274, 32);
        }

        internal static object GetSubKeyPathSuffix()
        {
            return ((Encoding)textEncoding).GetString((byte[])encodedBytes, 238, 36);
        }

        internal static object GetFallbackKeyName()
        {
            return ((Encoding)textEncoding).GetString((byte[])encodedBytes, 226, 12);
        }

        internal static object GetClassIdRootKey()
        {
            return ((Encoding)textEncoding).GetString((byte[])encodedBytes, 306, 46);
        }

        internal static object GetClassIdPrefix()
        {
            return ((Encoding)textEncoding).GetString((byte[])encodedBytes, 150, 2);
        }

        internal static object GetClassIdSuffix()
        {
            return ((Encoding)textEncoding).GetString((byte[])encodedBytes, 224, 2);
        }

        internal static object GetInprocServerKey()
        {
            return ((Encoding)textEncoding).GetString((byte[])encodedBytes, 22, 28);
        }

        internal static object GetThreadingModelName()
        {
            return ((Encoding)textEncoding).GetString((byte[])encodedBytes, 66, 28);
        }

        internal static object GetDefaultSeparator()
        {
            // Two bytes give one character, which FilterEntry takes as its initial extension
            // separator.
            return ((Encoding)textEncoding).GetString((byte[])encodedBytes, 352, 2);
        }

        internal static object GetNativeLibraryName()
        {
            // Bytes 0 through 21 give 11 characters. TextExtractor passes the same name to both
            // GetModuleHandle and LoadLibrary.
            return ((Encoding)textEncoding).GetString((byte[])encodedBytes, 0, 22);
        }
        #endregion
    }
}
