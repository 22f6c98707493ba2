// Stand-in for MAUI's Android Microsoft.Maui.ApplicationModel.Permissions (check and request of runtime
// permissions). This file is compiled into the app (not into the stand-in), where it shadows the Essentials
// class of that name, whose methods throw on plain net10.0.
namespace Microsoft.Maui.ApplicationModel
{
    public static partial class Permissions
    {
        public sealed class Bluetooth { }
        public sealed class LocationWhenInUse { }
        public sealed class StorageRead { }
        public sealed class StorageWrite { }
        public sealed class Phone { }

        /// <summary>The app was installed with every permission it asks for (as Context.CheckSelfPermission answers).</summary>
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() => Task.FromResult(PermissionStatus.Granted);

        /// <summary>Nothing to ask the user: the device has granted it already.</summary>
        public static Task<PermissionStatus> RequestAsync<TPermission>() => Task.FromResult(PermissionStatus.Granted);
    }
}
