// Stand-in for the Microsoft.AppCenter, .Analytics and .Crashes packages: nothing is sent;
// tracked errors go to standard error.
using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services) { }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics { }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception) => Console.Error.WriteLine($"TrackError: {exception}");
    }
}
