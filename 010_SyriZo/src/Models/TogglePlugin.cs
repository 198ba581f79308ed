using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SyriZo.Models
{
    public class TogglePlugin
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }
        [Key]
        [DefaultValue(0)]
        public int PluginName { get; set; }
        [DefaultValue(0)]
        public int PluginStatus { get; set; }
    }
}
