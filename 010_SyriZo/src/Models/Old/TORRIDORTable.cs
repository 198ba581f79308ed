/*
 * A single text blob with its update time. [MaxLength] without a size asks for the largest column
 * length.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace SyriZo.Models.Old
{
    public class TORRIDORTable
    {
        [Key]
        public int Id { get; set; }
        [MaxLength]
        public string Data { get; set; }
        public DateTime UpdatedOn { get; set; }
    }
}
