/*
 * Contract for a persisted list of file entries. Adding an existing file replaces its entry, and
 * the call returns the stored entry. Membership is checked by file token.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CrossPlatform.Files;

namespace CrossPlatform.Files
{
    public interface IStorageFilesRepository
    {
        Task<StorageFilesRepositoryEntry> AddOrReplaceAsync(FileAccessInfo fileInfo);

        Task RemoveAsync(StorageFilesRepositoryEntry entry);

        Task<IEnumerable<StorageFilesRepositoryEntry>> GetEntries();

        Task<bool> ContainsAsync(string fileToken);
    }
}
