using System.ComponentModel.DataAnnotations;

namespace SyriZo.Models
{
    public class Terminology
    {
        [Key]
        public int Id { get; set; }

        public string KeyName { get; set; }

        public string KeyValue { get; set; }
    }
}
