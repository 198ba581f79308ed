using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace SyriZo.Models
{
    public class UserPermission
    {
        [Key]
        public int Id { get; set; }
        
        [Index(IsUnique = true)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [JsonProperty(PropertyName = "PermissionId")]
        [DefaultValue(0)]
        public int PermissionId { get; set; }

        [Required]
        [ForeignKey("UserDetails")]
        [DefaultValue(0)]
        public int UserDetailsId { get; set; }

        public virtual UserDetails UserDetails { get; set; }
        
        [JsonProperty(PropertyName = "userId")]
        [DefaultValue(0)]
        public int UserId { get; set; }
        
        [JsonProperty(PropertyName = "permission")]
        public string Permission { get; set; }
        
        [JsonProperty(PropertyName = "type")]
        public string PermissionType { get; set; }
        
        [JsonProperty(PropertyName = "status")]
        [DefaultValue(false)]
        public bool Status { get; set; }

        public virtual List<ChildPermission> ChildPermissions { get; set; }
    }
}
