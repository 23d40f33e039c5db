// Stand-in for the Plugin.Permissions package: the user's answer is DEVICE_PERMISSION,
// "granted" (default when unset) or "denied", read at each call.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Location }

    public enum PermissionStatus { Denied, Granted }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
    }

    public class PermissionsImplementation
    {
        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(Status());

        // The stand-in phone never asks the app to explain itself first.
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission) => Task.FromResult(false);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (var permission in permissions)
                results[permission] = Status();
            return Task.FromResult(results);
        }

        // The user's answer, also to the camera and gallery (Plugin.Media).
        internal static PermissionStatus Status() =>
            string.Equals(Environment.GetEnvironmentVariable("DEVICE_PERMISSION")?.Trim(), "denied", StringComparison.OrdinalIgnoreCase)
                ? PermissionStatus.Denied : PermissionStatus.Granted;
    }
}
