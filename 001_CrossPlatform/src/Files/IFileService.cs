/*
 * Contract for file access. Each operation is offered either through a FileAccessInfo or through a
 * plain filename. The service lists files per folder location and deletes by name. It also hands
 * out two IStorageFilesRepository lists, a future-access list and a most-recently-used list, which
 * keep file entries for later use.
 */
using System.Threading.Tasks;
using CrossPlatform.Files;
using System.Collections.Generic;
using System.IO;

namespace CrossPlatform.Files
{
    public interface IFileService
    {
        Task<Stream> OpenFileForReadAsync(FileAccessInfo fileInfo);

        Task<byte[]> ReadBytesAsync(FileAccessInfo fileInfo);

        Task<string> ReadTextAsync(FileAccessInfo fileInfo);

        Task WriteTextAsync(FileAccessInfo fileInfo, string text);

        Task<bool> ExistsAsync(FileAccessInfo fileInfo);

        Task<bool> ExistsAsync(string filename);

        Task WriteTextAsync(string filename, string text);

        Task<string> ReadTextAsync(string filename);

        Task<IEnumerable<string>> GetFilesAsync(FileAccessInfo.FolderLocation folderLocation);

        Task DeleteAsync(string filename);

        IStorageFilesRepository GetFutureAccessList();

        IStorageFilesRepository GetMostRecentlyUsedList();
    }
}
