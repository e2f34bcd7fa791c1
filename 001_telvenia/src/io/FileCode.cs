/*
 * Exposes two fixed integer codes through read-only static properties.
 */
namespace telvenia.io
{
    internal static class FileCode
    {
        public static int GZIP
        {
            get { return 0; }
        }
        public static int OPTIONSTREAM
        {
            get { return 0x0000F932; }
        }
    }
}
