using System;
using System.Linq;

namespace CrossPlatform.Files
{
    //
    // Summary:
    //     Contains information about the file access scope of a file!
    public class FileAccessInfo
    { 
        public enum FolderLocation
        {
            //
            // Summary:
            //     A location predefined by the app where it can read and write files. The app
            //     defines this location by using appdata and the relative path to the location.
            LocalStorage,
            //
            // Summary:
            //     A storage location that is provided by the operating system and can be shared
            //     with other apps.
            SharedStorage,
            //
            // Summary:
            //     A storage location that is provided by the operating system and cannot be shared
            //     with other apps.
            AppDataStorage,
            //
            // Summary:
            //     A location that is on the most recently used (MRU) list.
            FromMRUList,
            //
            // Summary:
            //     A location that is on the future access list.
            FromFutureAccessList,
        }

        public FolderLocation FolderLocationId { get; set; }

        // FileName
        public string FileName { get; set; }

        // For Storage files, this would be a valid relative path to the file
        public string FilePath { get; set; }

        // Used by validation code on some platforms
        public bool IsValid { get; set; }

        // When reading from a folder picker tool
        public Object StorageFile { get; set; }

        public string ListToken
        {
            get
            {
                return this.FilePath.Replace(@"\", "%92");
            }
        }

    }
}
