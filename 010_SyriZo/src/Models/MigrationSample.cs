using System.ComponentModel.DataAnnotations;
namespace SyriZo.Models
{
    public class MigrationSample
    {
        [Key]
        public int Id { get; set; }

        public int PropOne { get; set; }

        public string PropTwo { get; set; }
    }
}
