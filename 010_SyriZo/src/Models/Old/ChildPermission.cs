/*
 * Name/value pair owned by one UserPermission. PermissionId is a non-nullable foreign key, so
 * every row must belong to a parent permission.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SyriZo.Models.Old
{
    public class ChildPermission
    {
        [Key]
        public int Id { get; set; }

        [ForeignKey("UserPermission")]
        public int PermissionId { get; set; }

        public string Name { get; set; }
        public string Value { get; set; }

        public virtual UserPermission UserPermission { get; set; }
    }
}
