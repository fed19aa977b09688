/*
 * Contract for platform facts and MD5 hashing of raw bytes.
 */
using CrossPlatform.Files;
using CrossPlatform.Media;
using CrossPlatform.Network;

namespace CrossPlatform
{
    public interface IPlatform
    {
        string GetMachineName();

        string GetUserName();

        byte[] ComputeMD5Hash(byte[] structure);
    }
}
