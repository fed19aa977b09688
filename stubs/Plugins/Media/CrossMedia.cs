/*
 * Stand-in for the Xam.Plugin.Media package (namespaces Plugin.Media and Plugin.Media.Abstractions): the camera
 * of the device. The host puts the path of the picture the camera takes next in CrossMedia.NextPhoto;
 * TakePhotoAsync consumes it and copies the picture to CrossMedia.Folder/<options.Directory>/<options.Name>
 * (a numbered name when that file exists, like cam_1.jpg), returning it as a MediaFile. No picture (null) means
 * the user cancelled the camera: TakePhotoAsync returns null.
 * CrossMedia.Folder is the device's pictures folder (default: "Pictures" in the system temp folder).
 */
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
	public static class CrossMedia
	{
		/// <summary>
		/// Path of the picture the camera hands back next; null = the user cancels. Consumed by TakePhotoAsync.
		/// </summary>
		public static string NextPhoto;

		/// <summary>
		/// Folder in which the camera stores its pictures.
		/// </summary>
		public static string Folder = Path.Combine(Path.GetTempPath(), "Pictures");

		public static IMedia Current { get; } = new Camera();

		private class Camera : IMedia
		{
			public bool IsCameraAvailable => true;

			public bool IsTakePhotoSupported => true;

			public Task<bool> Initialize()
			{
				return Task.FromResult(true);
			}

			public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
			{
				string photo = NextPhoto;
				NextPhoto = null;
				if (photo == null)
				{
					return Task.FromResult<MediaFile>(null);
				}

				string folder = Path.Combine(Folder, options.Directory);
				Directory.CreateDirectory(folder);
				string path = Path.Combine(folder, options.Name);
				for (int i = 1; File.Exists(path); i++)
				{
					path = Path.Combine(folder, string.Format("{0}_{1}{2}", Path.GetFileNameWithoutExtension(options.Name), i, Path.GetExtension(options.Name)));
				}
				File.Copy(photo, path);
				return Task.FromResult(new MediaFile(path));
			}
		}
	}
}
