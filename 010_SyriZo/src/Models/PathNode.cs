using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace SyriZo.Models
{
    public class PathNode
    {
        [Key]
        public int Id { get; set; }
        
        [DefaultValue(0)]
        public int LevelIndex { get; set; }
        
        [DefaultValue(0)]
        public int ParentId { get; set; }
        
        public string LevelText { get; set; }
        
        public int? ServerId { get; set; }

        [DefaultValue(false)]
        public bool IsTerminal { get; set; }
    }
}
