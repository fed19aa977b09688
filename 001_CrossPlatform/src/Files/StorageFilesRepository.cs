/*
 * Keeps a persisted map from file tokens to file entries, stored as DataContract XML in a named
 * file in app-data storage through FileService. The in-memory dictionary is loaded lazily: each
 * public method first calls LoadAsync while the dictionary is still null. Each change is followed
 * by SaveAsync, which rewrites the whole file. Entries are keyed by FileAccessInfo.ListToken, so
 * two infos with the same path share one entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;

namespace CrossPlatform.Files
{
    /// <summary>
    /// A data container specific to StorageFile objects
    /// </summary>
    public class StorageFilesRepository : IStorageFilesRepository
    {

        /// <summary>
        /// fileName names the backing file in AppDataStorage; nothing is read until the first call
        /// that needs the data.
        /// </summary>
        public StorageFilesRepository(string fileName)
        {
            _fileName = fileName;
        }

        #region Lifecycle methods



        public async Task<StorageFilesRepositoryEntry> AddOrReplaceAsync(FileAccessInfo fileInfo)
        {
            // Loads on first use; later calls reuse the dictionary already in memory.
            if (_container == null)
            {
                await LoadAsync();
            }

            // The token is the path with backslashes replaced by "%92"; for example, "a\b.txt"
            // becomes "a%92b.txt".
            var token = fileInfo.ListToken;

            // Removing first makes this a replace, since Dictionary.Add throws on a duplicate key.
            if (_container.ContainsKey(token))
            {
                _container.Remove(token);
            }

            var entry = new StorageFilesRepositoryEntry()
            {
                Token = token,
                Name = fileInfo.FileName,
                FilePath = fileInfo.FilePath,
            };

            _container.Add(token, entry);

            // Persists the whole dictionary after each change.
            await SaveAsync();

            return entry;
        }

        public async Task RemoveAsync(StorageFilesRepositoryEntry entry)
        {
            if (_container == null)
            {
                await LoadAsync();
            }

            // An unknown token is ignored and causes no write.
            if (_container.ContainsKey(entry.Token))
            {
                _container.Remove(entry.Token);

                await SaveAsync();
            }

        }


        public async Task<IEnumerable<StorageFilesRepositoryEntry>> GetEntries()
        {
            if (_container == null)
            {
                await LoadAsync();
            }

            // Returns a separate collection, so later changes to the repository do not appear in
            // it.
            var entries = new ObservableCollection<StorageFilesRepositoryEntry>();
            foreach (var entry in _container)
            {
                entries.Add(entry.Value);
            }

            return entries;
        }

        public async Task<string> GetFilePath(FileAccessInfo fileInfo)
        {
            if (_container == null)
            {
                await LoadAsync();
            }

            var token = fileInfo.ListToken;

            // Returns null when no entry is stored under this path's token.
            if (_container.ContainsKey(token))
            {
                // This is a location
                return _container[token].FilePath;
            }

            return null;
        }

        #endregion

        #region Internal Methods

        private async Task<bool> LoadAsync()
        {
            // Always starts from an empty dictionary, so a missing file leaves the repository
            // empty. The method returns true only when the file existed and deserialized without
            // throwing.
            _container = new Dictionary<string, StorageFilesRepositoryEntry>();

            var fileInfo = new FileAccessInfo()
            {
                FolderLocationId = FileAccessInfo.FolderLocation.AppDataStorage,

                FileName = _fileName
            };

            // Looks up the same AppDataStorage name that SaveAsync writes.
            if (await FileService.ExistsAsync(fileInfo))
            {

                string dataString = await FileService.ReadTextAsync(fileInfo);

                List<Type> knownTypes = new List<Type>();
                // The dictionary type must match the one SaveAsync serializes, or ReadObject
                // fails.
                DataContractSerializer serializer =
                new DataContractSerializer(typeof(Dictionary<string, StorageFilesRepositoryEntry>), knownTypes);

                using (var stream = new MemoryStream())
                {

                    // Turns the text back into UTF-8 bytes and rewinds the stream so the
                    // serializer reads from the start.
                    byte[] data = System.Text.Encoding.UTF8.GetBytes(dataString);
                    stream.Write(data, 0, data.Length);

                    stream.Position = 0;

                    try
                    {
                        _container = serializer.ReadObject(stream) as Dictionary<string, StorageFilesRepositoryEntry>;

                        return true;
                    }
                    catch (Exception)
                    {
                        // When deserialization throws, the empty dictionary set above is written
                        // over the unreadable file, and the method returns false.
                        await SaveAsync();
                    }
                }
            }

            return false;
        }

        private async Task SaveAsync()
        {

            string dataString;
            DataContractSerializer dcs =
                            new DataContractSerializer(typeof(Dictionary<string, StorageFilesRepositoryEntry>));
            using (var stream = new MemoryStream())
            {
                dcs.WriteObject(stream, _container);
                // The rewind is needed: after WriteObject the position is at the end, and
                // ReadToEnd would return an empty string.
                stream.Position = 0;
                //This was being cut off so we need to read stream into a string
                using (StreamReader sr = new StreamReader(stream))
                {
                    dataString = sr.ReadToEnd();
                }

            }




            // Overwrites the file at the same AppDataStorage name that LoadAsync reads.
            await FileService.WriteTextAsync(new FileAccessInfo()
            {
                FolderLocationId = FileAccessInfo.FolderLocation.AppDataStorage,
                FileName = _fileName
            }, dataString);
        }

        #endregion

        /// <summary>
        /// Compares a raw token, so callers pass a value already in ListToken form, such as
        /// "a%92b.txt" rather than "a\b.txt".
        /// </summary>
        public async Task<bool> ContainsAsync(string fileToken)
        {
            if (_container == null)
            {
                await LoadAsync();
            }
            return _container.ContainsKey(fileToken);
        }


        #region Member Variables
        /// <summary>
        /// Null until the first load; each public method checks this field before use.
        /// </summary>
        private Dictionary<string, StorageFilesRepositoryEntry> _container;

        private string _fileName;

        #endregion

    }
}
