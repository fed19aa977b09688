/*
 * Stand-in for the Xam.Plugin.Media package, namespace Plugin.Media.Abstractions: the camera interface, its
 * options and the picture it hands back (see CrossMedia.cs).
 */
using System.IO;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
	public interface IMedia
	{
		bool IsCameraAvailable { get; }

		bool IsTakePhotoSupported { get; }

		Task<bool> Initialize();

		Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
	}

	public class StoreCameraMediaOptions
	{
		/// <summary>
		/// Sub-folder of the pictures folder.
		/// </summary>
		public string Directory { get; set; }

		/// <summary>
		/// File name of the picture.
		/// </summary>
		public string Name { get; set; }
	}

	public class MediaFile
	{
		internal MediaFile(string path)
		{
			Path = path;
		}

		/// <summary>
		/// Where the picture is stored.
		/// </summary>
		public string Path { get; }

		public Stream GetStream()
		{
			return File.OpenRead(Path);
		}
	}
}
