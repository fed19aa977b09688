/*
 * Static facades that hand file picking, reading, writing, listing and deleting to platform
 * implementations resolved through the Xamarin.Forms DependencyService. Each class looks up its
 * implementation once, in a static field initializer. Every method passes its arguments straight
 * through and returns the implementation's task unchanged, so behaviour on missing files or null
 * arguments is decided by the platform code. The FileAccessInfo overloads address a file by folder
 * location and name, while the string overloads take only a name or path.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.Generic;
using System;
using CrossPlatform.Logging;
using System.IO;

namespace CrossPlatform.Files
{
    public class FileLocationId
    {
        /// <summary>
        /// Each value is a distinct power of two, so locations can be combined with bitwise OR into
        /// the picker's int fileLocationIds argument; for example, Documents | Pictures is 0x0A.
        /// </summary>
        public const int AppData = 0x00000001;
        public const int Documents = 0x00000002;
        public const int Music = 0x00000004;
        public const int Pictures = 0x00000008;
        public const int Downloads = 0x00000010;
        public const int Cloud = 0x00000020;
    }

    public class FilePickerEventArgs : EventArgs
    {
        public byte[] FileByte { get; set; }                //Byte File Value
        public string FilePath { get; set; }                //Path At Which File Is Stored
        public string FileName { get; set; }                //File Name
    }
    public class FilePicker
    {
        /// <summary>
        /// Resolved once when the class is first used; every picker call shares this instance.
        /// </summary>
        private static IFilePicker filePickerInstance =
              DependencyService.Get<IFilePicker>();

        /// <summary>
        /// fileLocationIds is a bitwise combination of FileLocationId values and fileTypes lists
        /// the allowed types. The task yields the FileAccessInfo that the platform picker produces.
        /// </summary>
        public static Task<FileAccessInfo> PickFileAsync(
            int fileLocationIds,
            List<string> fileTypes
            )
        { 
            return filePickerInstance.PickFileAsync(
                fileLocationIds,
                fileTypes
                );
        }

        /// <summary>
        /// Takes the same location flags as PickFileAsync, plus a proposed name for a file the user
        /// is about to create.
        /// </summary>
        public static Task<FileAccessInfo> PickNewFileAsync(
            int fileLocationIds,
            string suggestedFileName,
            List<string> fileTypes
            )
        { 
            return filePickerInstance.PickNewFileAsync(
                fileLocationIds,
                suggestedFileName,
                fileTypes
                );
        }

    }
    /// <summary>
    /// File Service Class Providing Static Methods
    /// </summary>
    public class FileService
    {
        /// <summary>
        /// Looked up once at type initialization and shared by every static member below.
        /// </summary>
        static IFileService fileServiceInstance =
                DependencyService.Get<IFileService>();
        #region Read & Write
        public static Task<Stream> OpenFileForReadAsync(FileAccessInfo fileInfo)
        {
            return fileServiceInstance.OpenFileForReadAsync(fileInfo);
        }

        public static Task<byte[]> ReadBytesAsync(FileAccessInfo fileInfo)
        {
            return fileServiceInstance.ReadBytesAsync(fileInfo);
        }

        public static Task<string> ReadTextAsync(FileAccessInfo fileInfo)
        {
            return fileServiceInstance.ReadTextAsync(fileInfo);
        }

        public static Task WriteTextAsync(FileAccessInfo fileInfo, string text)
        {
            return fileServiceInstance.WriteTextAsync(fileInfo, text);
        }

        public static Task<bool> ExistsAsync(FileAccessInfo fileInfo)
        {
            return fileServiceInstance.ExistsAsync(fileInfo);
        }

        #endregion

        #region Read & Write For Known Locations or Paths
        /// <summary>
        /// The string overloads name a file without a FolderLocation, so where that name resolves
        /// is left to the platform implementation.
        /// </summary>
        public static Task<bool> ExistsAsync(string filename)
        {
            return fileServiceInstance.ExistsAsync(filename);
        }

        public static Task WriteTextAsync(string filename, string text)
        {
            return fileServiceInstance.WriteTextAsync(filename, text);
        }

        public static Task<string> ReadTextAsync(string filename)
        {
            return fileServiceInstance.ReadTextAsync(filename);
        }

        #endregion


        public static Task<IEnumerable<string>> GetFilesAsync(
                    FileAccessInfo.FolderLocation folderLocation)
        {
            return fileServiceInstance.GetFilesAsync(folderLocation);
        }


        public static Task DeleteAsync(string filename)
        {
            return fileServiceInstance.DeleteAsync(filename);
        }

        // Provide access to some application service features

        public static IStorageFilesRepository FutureAccessList
        {
            // Each read calls the platform service again; no repository is cached in this class.
            get
            {
                return fileServiceInstance.GetFutureAccessList();
            }
        }

        public static IStorageFilesRepository MostRecentlyUsedList
        {
            get
            {
                return fileServiceInstance.GetMostRecentlyUsedList();
            }
        }
    }
}
