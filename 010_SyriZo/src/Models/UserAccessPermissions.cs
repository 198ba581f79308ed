using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace SyriZo.Models
{
    public class UserAccessPermissions
    {
        [ForeignKey("UserDetails")]
        [DefaultValue(0)]
        public int UserAccessPermissionsId { get; set; }
        
        [JsonProperty(PropertyName = "canAddL1")]
        public int? CanCreateGroup { get; set; }
        
        [JsonProperty(PropertyName = "canAddL2")]
        public int? CanCreateClient { get; set; }
        
        [JsonProperty(PropertyName = "canAddL3")]
        public int? CanCreateMatter { get; set; }
        
        [JsonProperty(PropertyName = "multiplePaths")]
        public int? AllowMultipleBasePaths { get; set; }
        
        [JsonProperty(PropertyName = "allowIncognito")]
        public int? AllowIncognito { get; set; }
        
        [JsonProperty(PropertyName = "allowLogout")]
        public int? AllowLogout { get; set; }
        
        public virtual UserDetails UserDetails { get; set; }
    }
}
