/*
 * Record of one stored file: its list token, display name and path.
 */
namespace CrossPlatform.Files
{
    public class StorageFilesRepositoryEntry
    {
        public string Token { get; set; }

        public string Name { get; set; }

        public string FilePath { get; set; }

    }
}
