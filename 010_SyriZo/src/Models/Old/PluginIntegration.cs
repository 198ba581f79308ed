/*
 * Plugin entry received as JSON and stored per app. Only Id, AppId, AppName and PluginStatus are
 * columns. icon_url, alias, the two timestamps and type are [NotMapped], so they are read from
 * JSON under their own names but never persisted.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SyriZo.Models.Old
{
    public class PluginIntegration
    {
        [Key]
        [JsonProperty(PropertyName = "Id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "appId")]
        public int AppId { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string AppName { get; set; }

        [JsonProperty(PropertyName = "status")]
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
