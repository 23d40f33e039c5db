// Stand-in for the Xam.Plugin.Media package (Plugin.Media): the camera and the gallery hand back
// the file at DEVICE_PHOTO, read at each call (unset: the user cancels, null); with
// DEVICE_PERMISSION=denied the user refused them and the call throws.
using System;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize { Large }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CompressionQuality { get; set; }
    }

    public class StoreCameraMediaOptions
    {
        public bool AllowCropping { get; set; }
        public int CompressionQuality { get; set; }
        public PhotoSize PhotoSize { get; set; }
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path) { Path = path; }
        public string Path { get; }
        public void Dispose() { }
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();
    }

    public class MediaImplementation
    {
        public Task<bool> Initialize() => Task.FromResult(true);
        public bool IsPickPhotoSupported => true;
        public bool IsCameraAvailable => true;

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options) => Task.FromResult(Photo());
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(Photo());

        private static MediaFile Photo()
        {
            if (PermissionsImplementation.Status() == PermissionStatus.Denied)
                throw new UnauthorizedAccessException("The user denied the camera and photos permission.");
            var path = Environment.GetEnvironmentVariable("DEVICE_PHOTO");
            return string.IsNullOrEmpty(path) ? null : new MediaFile(path);
        }
    }
}
