using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace SyriZo.Models
{
    public class IgnoreIdleApplicationWebsites
    {
        [Key]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "id")]
        [DefaultValue(0)]
        public int? ApplicationWebsiteId { get; set; }

        [JsonProperty(PropertyName = "applicationWebsiteName")]
        public string ApplicationWebsiteName { get; set; }

        [JsonProperty(PropertyName = "applicationWebsiteType")]
        public int ApplicationWebsiteType { get; set; }
    }
}
