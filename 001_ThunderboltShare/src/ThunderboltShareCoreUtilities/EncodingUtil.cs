/*
 * Turns a byte array into a string with the runtime's default encoding, giving null for null input
 * or any decode exception.
 */
namespace ThunderboltShareCore
{

    public static class EncodingUtil
    {
        public static string GetString(byte[] bytes)
        {
            if (bytes == null)
            {
                return null;
            }
            try
            {
                return System.Text.Encoding.Default.GetString(bytes);
            }
            catch
            {
                return null;
            }
        }

    }
}
