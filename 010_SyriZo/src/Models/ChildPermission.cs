using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SyriZo.Models
{
    public class ChildPermission
    {
        [Key]
        public int Id { get; set; }
        [ForeignKey("UserPermission")]
        [DefaultValue(0)]
        public int PermissionId { get; set; }
        
        public string Name { get; set; }
        
        public string Value { get; set; }
        public virtual UserPermission UserPermission { get; set; }
    }
}
