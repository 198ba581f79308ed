using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace SyriZo.Models
{
    public class RecentTerminalNode
    {
        [Key]
        public int Id { get; set; }

        [DefaultValue(0)]
        public int MatterId { get; set; }

        [DefaultValue(0)]
        public long LastAccessed { get; set; }
    }
}
