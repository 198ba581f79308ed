using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace SyriZo.Models
{
    public class L1
    {
        [Key]
        public int Id { get; set; }

        [Index(IsUnique = true)]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [JsonProperty(PropertyName = "a")]
        [DefaultValue(0)]
        public int GroupId { get; set; }
        
        [JsonProperty(PropertyName = "b")]
        public string GroupName { get; set; }

        [JsonProperty(PropertyName = "k")]
        public string PrefixName { get; set; }

        [JsonProperty(PropertyName = "cc")]
        public List<L2> L2s { get; set; }
    }
}
