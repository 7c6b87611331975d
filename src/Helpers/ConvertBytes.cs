/*
 * Converts bytes to megabytes of 1024*1024 bytes; the ulong form truncates, so 1572864 bytes gives
 * 1, while the float form gives 1.5.
 */
namespace NorsaVio.Helpers
{
    public static class ConvertBytes
    {
        private const ulong BytesInMbyte = 1024 * 1024;

        public static float BytesToFloatMbytes(ulong bytes) => (float)bytes / BytesInMbyte;

        public static ulong BytesToMbytes(this ulong bytes) => bytes / BytesInMbyte;
    }
}
