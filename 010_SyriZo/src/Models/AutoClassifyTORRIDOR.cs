using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace SyriZo.Models
{
    public class AutoClassifyTORRIDOR
    {
        [Key]
        public int Id { get; set; }

        [DefaultValue(0)]
        public int MatterId { get; set; }

        public int? TaskId { get; set; }

        public int? SubTaskId { get; set; }
    }
}
