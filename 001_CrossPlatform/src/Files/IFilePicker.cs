/*
 * Contract for file pickers that let the user choose an existing file or a new file. The location
 * ids and a list of file types limit the choice.
 */
using System.Threading.Tasks;
using System.Collections.Generic;

namespace CrossPlatform.Files
{
    public interface IFilePicker
    {
        Task<FileAccessInfo> PickFileAsync(int fileLocationIds, List<string> fileTypes);
        Task<FileAccessInfo> PickNewFileAsync(int fileLocationIds, string suggestedFileName, List<string> fileTypes);
    }
}
