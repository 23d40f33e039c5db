/*
 * File access behind an interface: read a whole file as bytes, or delete it, by path.
 */
namespace VelraTor.Core.IO
{
    public interface IFileHelper
    {
        byte[] ReadAllBytes(string path);
        void Delete(string path);
    }
}
