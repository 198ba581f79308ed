using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace SyriZo.Models
{
    public class PluginIntegration
    {
        [Key]
        [JsonProperty(PropertyName = "Id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "appId")]
        [DefaultValue(0)]
        public int AppId { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string AppName { get; set; }

        [JsonProperty(PropertyName = "status")]
        [DefaultValue(false)]
        public bool PluginStatus { get; set; }

        [NotMapped]
        public string icon_url { get; set; }

        [NotMapped]
        public List<string> alias { get; set; }

        [NotMapped]
        public DateTime timestampCreate { get; set; }

        [NotMapped]
        public DateTime timestampUpdate { get; set; }

        [NotMapped]
        public string type { get; set; }
    }
}
