/*
 * One named permission of a user, keyed by the PermissionId the data supplies rather than one the
 * database generates. It is owned through the required UserDetailsId foreign key, and it owns
 * ChildPermission rows whose PermissionId points back to it.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SyriZo.Models.Old
{
    public class UserPermission
    {
        /// <summary>
        /// Because the key is not generated, inserting two rows with the same PermissionId fails on
        /// the key.
        /// </summary>
        [Key]
        [JsonProperty(PropertyName = "PermissionId")]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int PermissionId { get; set; }

        [ForeignKey("UserDetails")]
        [Required]
        public int UserDetailsId { get; set; }
        public virtual UserDetails UserDetails { get; set; }

        [JsonProperty(PropertyName = "userId")]
        public int UserId { get; set; }

        [JsonProperty(PropertyName = "permission")]
        public string Permission { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string PermissionType { get; set; }

        [JsonProperty(PropertyName = "status")]
        public bool Status { get; set; }
        public virtual List<ChildPermission> ChildPermissions { get; set; }
    }
}
