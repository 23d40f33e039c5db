/*
 * Declares a sink that takes one line of log text.
 */
namespace VelraTor.Core.Services
{
    public interface ILogger
    {
        void WriteLine(string message);
    }
}
