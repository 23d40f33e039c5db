// Stands in for what the Android project handed the app: its IPlatformInitializer (the phone's
// IFileHelper and IPhotoHelper) and, in DependencyService, the IBaseUrl of the bundled assets.
using System;
using System.IO;
using Prism;
using Prism.Ioc;
using VelraTor.Controls;
using VelraTor.Core.IO;

namespace VelraTor.Device
{
    public sealed class PhoneInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance<IFileHelper>(new FileHelper());
            containerRegistry.RegisterInstance<IPhotoHelper>(new PhotoHelper());
        }
    }

    public sealed class FileHelper : IFileHelper
    {
        public byte[] ReadAllBytes(string path) => File.ReadAllBytes(path);

        public void Delete(string path)
        {
            if (File.Exists(path)) File.Delete(path);
        }
    }

    // Copies a picture into the app's own folder (under the temp dir) and answers that path.
    public sealed class PhotoHelper : IPhotoHelper
    {
        public static string Folder => Path.Combine(Path.GetTempPath(), "velrator-phone", "photos");

        public string CopyAndGetPath(string path)
        {
            Directory.CreateDirectory(Folder);
            var copy = Path.Combine(Folder, Guid.NewGuid().ToString("N") + Path.GetExtension(path));
            File.Copy(path, copy);
            return copy;
        }
    }

    public sealed class BaseUrl : IBaseUrl
    {
        public string Get() => "file:///android_asset/";
    }
}
