namespace CrossPlatform.Helpers
{
    /// <summary>
    /// Conversion helper from various number types to byte array
    /// </summary>
    public static class ByteArrayConvert
    {
        /// <summary>
        /// Convert byte to byte array
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        public static byte[] ToByteArray(byte v)
        {
            var byteArray = new byte[1];

            byteArray[0] = v;

            return byteArray;
        }

        /// <summary>
        /// Convert ushort to byte array
        /// </summary>
        /// <param name="v">ushort value</param>
        /// <param name="isBigEndian"></param>
        /// <returns>An array looking exactly as the source value</returns>
        public static byte[] ToByteArray(ushort v, bool isBigEndian)
        {
            var byteArray = new byte[2];

            if (isBigEndian)
            {
                byteArray[0] = (byte)(v >> 8);
                byteArray[1] = (byte)v;
            }
            else
            {
                byteArray[1] = (byte)(v >> 8);
                byteArray[0] = (byte)v;
            }
            return byteArray;
        }

        /// <summary>
        /// Conversion from other number types to byte array
        /// </summary>
        /// <param name="v">uint value</param>
        /// <param name="isBigEndian"></param>
        /// <returns>An array looking exactly as the source value</returns>
        public static byte[] ToByteArray(uint v, bool isBigEndian)
        {
            var byteArray = new byte[4];

            if (isBigEndian)
            {
                byteArray[0] = (byte)(v >> 24);
                byteArray[1] = (byte)(v >> 16);
                byteArray[2] = (byte)(v >> 8);
                byteArray[3] = (byte)v;
            }
            else
            {
                byteArray[3] = (byte)(v >> 24);
                byteArray[2] = (byte)(v >> 16);
                byteArray[1] = (byte)(v >> 8);
                byteArray[0] = (byte)v;
            }
            return byteArray;
        }

        /// <summary>
        /// Conversion from other number types to byte array
        /// </summary>
        /// <param name="v">Ulong value</param>
        /// <param name="isBigEndian"></param>
        /// <returns>An array looking exactly as the source value</returns>
        public static byte[] ToByteArray(ulong v, bool isBigEndian)
        {
            var byteArray = new byte[8];

            if (isBigEndian)
            {
                byteArray[0] = (byte)(v >> 56);
                byteArray[1] = (byte)(v >> 48);
                byteArray[2] = (byte)(v >> 40);
                byteArray[3] = (byte)(v >> 32);
                byteArray[4] = (byte)(v >> 24);
                byteArray[5] = (byte)(v >> 16);
                byteArray[6] = (byte)(v >> 8);
                byteArray[7] = (byte)v;
            }
            else
            {
                byteArray[7] = (byte)(v >> 56);
                byteArray[6] = (byte)(v >> 48);
                byteArray[5] = (byte)(v >> 40);
                byteArray[4] = (byte)(v >> 32);
                byteArray[3] = (byte)(v >> 24);
                byteArray[2] = (byte)(v >> 16);
                byteArray[1] = (byte)(v >> 8);
                byteArray[0] = (byte)v;
            }
            return byteArray;
        }

    }
}
