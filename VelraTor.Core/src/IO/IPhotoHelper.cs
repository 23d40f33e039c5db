/*
 * One operation that takes a file path and returns a path, named for copying the file first.
 */
namespace VelraTor.Core.IO
{
    public interface IPhotoHelper
    {
        string CopyAndGetPath(string path);
    }
}
