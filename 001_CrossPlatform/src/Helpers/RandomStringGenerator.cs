/*
 * Builds a digit string by joining five random bytes as decimal numbers, each 0 to 255. For
 * example, bytes 7, 0, 255, 12, 3 give "70255123".
 */
using System;

namespace CrossPlatform.Helpers
{
    public class RandomStringGenerator
    {
        public static string Create()
        {
            var rndBytes = new byte[5];
            Random rnd = new Random();
            rnd.NextBytes(rndBytes);
            return string.Format("{0}{1}{2}{3}{4}",
                (int)rndBytes[0],
                (int)rndBytes[1],
                (int)rndBytes[2],
                (int)rndBytes[3],
                (int)rndBytes[4]);
        }
    }
}
