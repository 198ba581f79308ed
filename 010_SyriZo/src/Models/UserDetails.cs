using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace SyriZo.Models
{
    public class UserDetails
    {
        [Key]
        public int Id { get; set; }
        
        [DefaultValue(0)]
        public int UserId { get; set; }
       
        [JsonProperty(PropertyName = "roleId")]
        [DefaultValue(0)]
        public int RoleId { get; set; }
        
        [JsonProperty(PropertyName = "email")]        
        public string UserEmail { get; set; }

        public string Password { get; set; }
      
        [JsonProperty(PropertyName = "contactNumber")]
        public string ContactNumber { get; set; }

        public string Token { get; set; }

        [DefaultValue(false)]
        public bool IntegrateDropbox { get; set; }

        public string DropBoxPath { get; set; }
        
        public string SecondaryPath { get; set; }

        [DefaultValue(0)]
        public bool IsPrimaryPathDefault { get; set; }

        public string MappedDrive { get; set; }
        
        public string Origin { get; set; }
        
        public string ServerUri { get; set; }
        
        public DateTime? LastSync { get; set; }
        
        public DateTime? maxTimestampSynced { get; set; }

        [JsonProperty(PropertyName = "reportsToId")]
        public int? ReportsToId { get; set; }
        
        public string ReportsToEmailId { get; set; }

        [DefaultValue(0)]
        public int IdleTime { get; set; }

        [JsonProperty(PropertyName = "permissions")]
        public virtual UserAccessPermissions UserAccessPermissions { get; set; }
        
        [NotMapped]
        [JsonProperty(PropertyName = "pluginIntegrations")]
        public List<PluginIntegration> PluginIntegration { get; set; }
        
        public virtual List<UserPermission> UserPermissions { get; set; }
       
        [DefaultValue(0)]
        public int FloatingBubble { get; set; }

        [DefaultValue(0)]
        public long LastGCMTSSync { get; set; }

        [JsonProperty(PropertyName = "useLiteVersion")]
        [DefaultValue(0)]
        public int LiteVersion { get; set; }

        [JsonProperty(PropertyName = "offset")]
        [DefaultValue(0)]
        public int TimezoneOffset { get; set; }
        
        [NotMapped]
        [JsonProperty(PropertyName = "DEFAULT_PLUGIN_PATH")]
        public DefaultPluginPath defaultPluginPath { get; set; }

        [JsonProperty(PropertyName = "CaptureNetworkBandwidthStatus")]
        [DefaultValue(0)]
        public int CaptureNetworkBandwidthStatus { get; set; }

        [DefaultValue(0)]
        [JsonProperty(PropertyName = "CaptureNetworkBandwidthInterval")]
        public int CaptureNetworkBandwidthInterval { get; set; }

        [DefaultValue(1)]
        [JsonProperty(PropertyName = "useStealthVersion")]
        public int StealthVersion { get; set; }

        [DefaultValue(0)]
        public int? IdleWorkCategorizationPermission { get; set; }
    }

}
