namespace TelneLor.Server.Common
{
    public static class ComparisonHelper
    {
        /// <summary>
        /// True when both arrays hold the same bytes in the same order, or both are null.
        /// </summary>
        public static bool ByteArrayEqual(byte[] first, byte[] second)
        {
            if (ReferenceEquals(first, second))
            {
                return true;
            }

            if (first == null || second == null || first.Length != second.Length)
            {
                return false;
            }

            for (int i = 0; i < first.Length; i++)
            {
                if (first[i] != second[i])
                {
                    return false;
                }
            }
            return true;
        }
    }
}
