/*
 * A user's capability flags, shared with JSON under names such as canAddL1. With no [Key], EF's
 * convention makes UserAccessPermissionsId the key, and that id is also the foreign key to
 * UserDetails, so the two tables share one primary key one-to-one. Every flag is a nullable int,
 * so an absent JSON value stays null rather than becoming 0.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SyriZo.Models.Old
{
    public class UserAccessPermissions
    {
        [ForeignKey("UserDetails")]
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
