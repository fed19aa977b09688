/*
 * Copies a stream from its current position to the end into a new byte array, buffering through a
 * MemoryStream that is disposed afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CrossPlatform.Extensions
{
    public static class StreamExtensions
    {
        public static byte[] ToByteArray(this Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
