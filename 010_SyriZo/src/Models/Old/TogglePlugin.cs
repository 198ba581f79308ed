/*
 * Plugin on/off state keyed by PluginName, an int code, so each code has only one row. Id is
 * database-generated but is not the key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SyriZo.Models.Old
{
    public class TogglePlugin
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        [Key]
        public int PluginName { get; set; } // LibreOffice = 1, OutlookAdd-in=2

        public int PluginStatus { get; set; } // Plugin installed true=1/false=0
    }
}
