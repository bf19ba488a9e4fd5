/*
 * Copies length bytes of source, starting at startIdx, into the front of a new 512-byte array; the
 * remaining bytes stay zero.
 */
namespace DrabeTia.B2BApp.B2BCore
{
    static class ByteArrayExtension
    {
        public static byte[] SubByteArray(this byte[] source, int startIdx, int length)
        {
            var result = new byte[512];
            for (var i = 0; i < length; i++) result[i] = source[startIdx + i];
            return result;
        }
    }
}
