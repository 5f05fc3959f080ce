// Stands in for Plugin.Permissions' PermissionsImplementation: completes the permission requests made through the
// plugin when Android hands their results back. Nothing in the app asks through the plugin, so no request is pending.
using System;

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        // Android passes its Permission[] here.
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Array grantResults)
        {
        }
    }
}
