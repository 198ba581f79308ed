using System;
using System.Collections.Generic;
using System.Linq;

namespace SyriZo.Models
{
    public class L2
    {
        [System.ComponentModel.DataAnnotations.Key]
        public int Id { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Index(IsUnique = true)]
        [Newtonsoft.Json.JsonProperty(PropertyName = "c")]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(
            System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None)]
        [System.ComponentModel.DefaultValue(0)]
        public int ClientId { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "d")]
        public string ClientName { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "mm")]
        public List<L3> L3s { get; set; }
    }
    
    public class L3
    {
        [System.ComponentModel.DataAnnotations.Key]
        public int Id { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Index(IsUnique = true)]
        [Newtonsoft.Json.JsonProperty(PropertyName = "e")]
        [System.ComponentModel.DataAnnotations.Schema.DatabaseGenerated(
            System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None)]
        [System.ComponentModel.DefaultValue(0)]
        public int MatterId { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "f")]
        public string MatterName { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "tt")]
        public List<MatterTask> MatterTasks { get; set; }
    }

    public class L3Path
    {
        [System.ComponentModel.DataAnnotations.Key]
        public int Id { get; set; }

        [System.ComponentModel.DefaultValue(0)]
        public int MatterId { get; set; }

        [System.ComponentModel.DataAnnotations.Schema.Index(IsUnique = true)]
        public string MatterPath { get; set; }
    }

    public class MatterTask
    {
        [System.ComponentModel.DataAnnotations.Key]
        public int Id { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "g")]
        [System.ComponentModel.DefaultValue(0)]
        public int MatterTaskId { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "h")]
        public string MatterTaskName { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "ms")]
        public List<MatterSubTask> MatterSubTasks { get; set; }
    }

    public class MatterSubTask
    {
        [System.ComponentModel.DataAnnotations.Key]
        public int Id { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "i")]
        [System.ComponentModel.DefaultValue(0)]
        public int MatterSubTaskId { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "j")]
        public string MatterSubTaskName { get; set; }
    }
}
