using System.Text;

namespace TelneLor.Server.Common
{
    public class EncodingDeterminer
    {

        /// <summary>
        /// Used to determine unicode encoding right at the beginning of the bytes that make up 
        /// the supplied file contents.
        /// i.e. sample bytes for UTF-8 0xEF, 0xBB, 0xBF (how a utf-8 encoded file begins).
        /// </summary>
        /// <remarks>
        /// This is being used for determining the encoding used in sock logs that fail .NET's IsText test.
        /// </remarks>
        public static Encoding DetermineEncoding(byte[] inputBytes, out int prefixLength)
        {
            // Used to hold our result
            Encoding outenc = null;

            // This is how many bytes the Encoding is when its
            // at the beginning of a file
            prefixLength = 0;

            // This is the length of the buffer
            int size = inputBytes.GetLength(0);

            // Because of short-circuiting, you have to
            // explicitly say the threshold in the following
            // case
            if (size == 0)
            {
                return outenc;
            }


            // This is the byte at the beginning of the stream
            switch (inputBytes[0])
            {
                case 0xEF:
                    // Has to be within the file length
                    // Notice the short-circuiting
                    prefixLength = 3;
                    // A 1-byte input starting 0xEF gets past the size check and then indexes past
                    // the end, which throws IndexOutOfRangeException.
                    if (size >= prefixLength && inputBytes[1] == 0xBB && inputBytes[2] == 0xBF)
                    {
                        outenc = Encoding.UTF8;
                    }
                    break;
                case 0xFE:
                    // Has to be within the file length
                    // Notice the short-circuiting
                    prefixLength = 2;
                    if (size >= prefixLength && inputBytes[1] == 0xFF)
                        outenc = Encoding.BigEndianUnicode;
                    break;
                case 0xFF:
                    // Has to be within the file length
                    // Notice the short-circuiting
                    prefixLength = 2;
                    // An FF FE 00 00 prefix, which marks UTF-32 little endian, is also reported as
                    // UTF-16 little endian.
                    if (size >= prefixLength && inputBytes[1] == 0xFE)
                        outenc = Encoding.Unicode;
                    break;
            }
            return outenc;


        }
    }
}
