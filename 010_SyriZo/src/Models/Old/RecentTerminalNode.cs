/*
 * Stores a matter id with a last-accessed value held as a long rather than a DateTime.
 */
using System.Data.SQLite;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SyriZo.Models.Old
{
    public class RecentTerminalNode
    { 
        [Key]
        public int Id { get; set; }

        public int MatterId { get; set; }

        public long LastAccessed { get; set; }    
    }  
}
