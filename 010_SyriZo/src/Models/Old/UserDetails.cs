/*
 * Stored user profile that is also read from JSON. It owns one UserAccessPermissions row (JSON
 * "permissions") and a list of UserPermission rows, both virtual for lazy loading.
 * pluginIntegrations and DEFAULT_PLUGIN_PATH are read from JSON but not stored. Id is the local
 * key and is separate from UserId.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SyriZo.Models.Old
{
    public class UserDetails
    {
        [Key]
        public int Id { get; set; }
        
        public int UserId { get; set; }

        [JsonProperty(PropertyName = "roleId")]
        public int RoleId { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string UserEmail { get; set; }

        public string Password { get; set; }

        [JsonProperty(PropertyName = "contactNumber")]
        public string ContactNumber { get; set; }

        public string Token { get; set; }

        public bool IntegrateDropbox { get; set; }
        public string DropBoxPath { get; set; }
        public string SecondaryPath { get; set; }
        public bool IsPrimaryPathDefault { get; set; }
        public string MappedDrive { get; set; }

        public string Origin { get; set; }
        public string ServerUri { get; set; }
        public DateTime? LastSync { get; set; }
        [JsonProperty(PropertyName = "reportsToId")]
        public int? ReportsToId { get; set; }
        public string ReportsToEmailId { get; set; }
        public int IdleTime { get; set; }
        
        [JsonProperty(PropertyName = "permissions")]
        public virtual UserAccessPermissions UserAccessPermissions { get; set; }

        /// <summary>
        /// [NotMapped] means this list is held only in memory after deserializing and is never
        /// saved with the row.
        /// </summary>
        [NotMapped]
        [JsonProperty(PropertyName = "pluginIntegrations")]
        public List<PluginIntegration> PluginIntegration { get; set; }
        /// <summary>
        /// Has no JsonProperty, so JSON uses its C# name. Its rows point back to this profile
        /// through UserPermission.UserDetailsId.
        /// </summary>
        public virtual List<UserPermission> UserPermissions { get; set; }
        public int FloatingBubble { get; set; }

        public long LastGCMTSSync { get; set; }

        [JsonProperty(PropertyName = "useLiteVersion")]
        public int LiteVersion { get; set; } // Int = 1/0, Boolean = true/false

        [JsonProperty(PropertyName = "offset")]
        public int TimezoneOffset { get; set; }

        [JsonProperty(PropertyName = "DEFAULT_PLUGIN_PATH")]
        [NotMapped]
        public DefaultPluginPath defaultPluginPath { get; set; }

    }
}
