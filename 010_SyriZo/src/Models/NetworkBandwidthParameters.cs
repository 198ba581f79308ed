using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace SyriZo.Models
{
    public class NetworkBandwidthParameters
    {
        [Key]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "userId")]
        [DefaultValue(0)]
        public int UserId { get; set; }

        [JsonProperty(PropertyName = "capture_epoch")]
        public string SessionDate { get; set; }

        [JsonProperty(PropertyName = "download")]
        [DefaultValue(0)]
        public double DownloadSpeed { get; set; }

        [JsonProperty(PropertyName = "upload")]
        [DefaultValue(0)]
        public double UploadSpeed { get; set; }

        [JsonProperty(PropertyName = "latency")]
        [DefaultValue(0)]
        public double Latency { get; set; }

        [JsonProperty(PropertyName = "jitter")]
        [DefaultValue(0)]
        public double Jitter { get; set; }

        [JsonProperty(PropertyName = "final_status")]
        public int? FinalStatus { get; set; }

        [JsonProperty(PropertyName = "status_description")]
        public int? StatusDescription { get; set; }

        [JsonProperty(PropertyName = "city")]
        public string City { get; set; }

        [JsonProperty(PropertyName = "region_name")]
        public string State { get; set; }

        [JsonProperty(PropertyName = "country")]
        public string Country { get; set; }

        [JsonProperty(PropertyName = "isp")]
        public string ISP { get; set; }

        [JsonProperty(PropertyName = "ip_address")]
        public string IPAddress { get; set; }
        [DefaultValue(0)]
        [JsonProperty(PropertyName="offset")]
        public int? Offset { get; set; }

        public string MigrationProperty { get; set; }
    }
}
