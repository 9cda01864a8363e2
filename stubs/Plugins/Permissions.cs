// Stands in for Plugin.Permissions: a permission request is put to the user on the screen (a confirm) and the answer is kept for the run.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Unknown, Calendar, Camera, Contacts, Location, Microphone, Phone, Photos, Reminders, Sensors, Sms, Storage, Speech }

    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new();
        Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new();
        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);
    }
}

namespace Plugin.Permissions
{
    public class BasePermission
    {
        public BasePermission(Permission permission)
        {
            Permission = permission;
        }

        public Permission Permission { get; }

        public Task<PermissionStatus> CheckPermissionStatusAsync() => PermissionsImplementation.Current.CheckPermissionStatusAsync(Permission);

        public Task<PermissionStatus> RequestPermissionAsync() => PermissionsImplementation.Current.RequestPermissionAsync(Permission);
    }

    public class CameraPermission : BasePermission
    {
        public CameraPermission() : base(Permission.Camera)
        {
        }
    }

    public class PermissionsImplementation : IPermissions
    {
        static readonly Lazy<PermissionsImplementation> _current = new Lazy<PermissionsImplementation>(() => new PermissionsImplementation());

        public static PermissionsImplementation Current => _current.Value;

        readonly Dictionary<Permission, PermissionStatus> _statuses = new Dictionary<Permission, PermissionStatus>();

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new() => new T().CheckPermissionStatusAsync();

        public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new() => new T().RequestPermissionAsync();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            lock (_statuses)
                return Task.FromResult(_statuses.TryGetValue(permission, out var status) ? status : PermissionStatus.Unknown);
        }

        public async Task<PermissionStatus> RequestPermissionAsync(Permission permission)
        {
            var status = await CheckPermissionStatusAsync(permission);
            if (status == PermissionStatus.Granted)
                return status;
            var page = Application.Current?.MainPage;
            if (page == null)
                return status;
            var allowed = await page.DisplayAlert("Permission", $"Allow the app to use: {permission}?", "Allow", "Deny");
            status = allowed ? PermissionStatus.Granted : PermissionStatus.Denied;
            lock (_statuses)
                _statuses[permission] = status;
            return status;
        }

        /// <summary>
        /// As on Android: a rationale is due once the user has denied the permission.
        /// </summary>
        public async Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
        {
            return await CheckPermissionStatusAsync(permission) == PermissionStatus.Denied;
        }

        /// <summary>
        /// Empty here because a dialog answers each request; the real plugin completes pending
        /// requests from this callback.
        /// </summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, object grantResults)
        {
        }
    }

    public static class CrossPermissions
    {
        public static IPermissions Current => PermissionsImplementation.Current;
    }
}
