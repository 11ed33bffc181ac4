// Stand-in for Plugin.Permissions: the "user" grants a request unless $DEVICE_DENY contains the
// permission's name (e.g. "calendar"); answers are remembered in <device>/permissions.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Calendar }

    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }
}

namespace Plugin.Permissions
{
    public class CrossPermissions
    {
        private static readonly object gate = new object();

        public static CrossPermissions Current { get; } = new CrossPermissions();

        private static string StorePath
        {
            get
            {
                return DeviceFolder.Combine("permissions.json");
            }
        }

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            lock (gate)
                return Task.FromResult(Load().TryGetValue(permission, out var status) ? status : PermissionStatus.Unknown);
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var deny = Environment.GetEnvironmentVariable("DEVICE_DENY") ?? "";
            // Every request decides afresh from DEVICE_DENY, so a permission denied earlier is
            // granted once its name leaves the variable. On iOS, a permission the user has denied
            // stays denied and no new prompt is shown.
            var answers = permissions.Distinct().ToDictionary(p => p,
                p => deny.IndexOf(p.ToString(), StringComparison.OrdinalIgnoreCase) >= 0 ? PermissionStatus.Denied : PermissionStatus.Granted);
            lock (gate)
            {
                var remembered = Load();
                foreach (var answer in answers) remembered[answer.Key] = answer.Value;
                var path = StorePath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonConvert.SerializeObject(remembered, Formatting.Indented, new StringEnumConverter()));
            }
            return Task.FromResult(answers);
        }

        private static Dictionary<Permission, PermissionStatus> Load()
        {
            var path = StorePath;
            if (!File.Exists(path)) return new Dictionary<Permission, PermissionStatus>();
            return JsonConvert.DeserializeObject<Dictionary<Permission, PermissionStatus>>(File.ReadAllText(path), new StringEnumConverter())
                ?? new Dictionary<Permission, PermissionStatus>();
        }
    }
}
