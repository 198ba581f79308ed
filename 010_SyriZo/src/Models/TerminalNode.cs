using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SyriZo.Models
{
    public class TerminalNode
    {
        [Key]
        public int Id { get; set; }
        
        [Index(IsUnique = true)]
        [DefaultValue(0)]
        public int NLevelId { get; set; }
        
        [DefaultValue(0)]
        public int LevelIndex { get; set; }
        
        [Index(IsUnique = true)]
        [DefaultValue(0)]
        public int ServerId { get; set; }
        
        [Index(IsUnique = true)]
        public string TerminalFullPath { get; set; }
    }
}
