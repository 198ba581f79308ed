/*
 * Stored timer entry holding a single Item string under an Id key.
 */
using System.ComponentModel.DataAnnotations;

namespace SyriZo.Models.Old
{
    public class TimerLog
    {
        [Key]
        public int Id { get; set; }
        public string Item { get; set; }
    }
}
