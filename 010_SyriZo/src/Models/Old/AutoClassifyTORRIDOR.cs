/*
 * Row linking a matter to an optional task and subtask. The context stores it in table
 * AutoClassifyGCMs.
 */
using System.ComponentModel.DataAnnotations;

namespace SyriZo.Models.Old
{
    public class AutoClassifyTORRIDOR
    {
        [Key]
        public int Id { get; set; }
        public int MatterId { get; set; }
        public int? TaskId { get; set; }
        public int? SubTaskId { get; set; }
    }
}
