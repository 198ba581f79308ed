/*
 * Nested entity classes deserialized from compact JSON: a group (L1) holds L2 entries, each L2
 * holds matters (L3), and each matter holds tasks that hold subtasks. The short JsonProperty names
 * map each member to a one- or two-letter key in the payload. Every primary key is taken from the
 * incoming data, not generated by the database.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace SyriZo.Models.Old
{
    public class L1
    {
        /// <summary>
        /// DatabaseGeneratedOption.None means the value read from key "a" is inserted as-is, so two
        /// groups with the same id clash on insert.
        /// </summary>
        [Key]
        [JsonProperty(PropertyName = "a")]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int GroupId { get; set; }

        [JsonProperty(PropertyName = "b")]
        public string GroupName { get; set; }

        [JsonProperty(PropertyName = "k")]
        public string PrefixName { get; set; }
        
        /// <summary>
        /// Stays null when the JSON has no "cc" key, so callers iterating L2s should check for null
        /// first.
        /// </summary>
        [JsonProperty(PropertyName = "cc")]
        public List<L2> L2s { get; set; }
    }

    public class L2
    {
        [Key]        
        [JsonProperty(PropertyName = "c")]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int ClientId { get; set; }

        [JsonProperty(PropertyName = "d")]
        public string ClientName { get; set; }

        [JsonProperty(PropertyName = "mm")]
        public List<L3> L3s { get; set; }

     }

    public class L3
    {
        [Key]        
        [JsonProperty(PropertyName = "e")]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int MatterId { get; set; }

        [JsonProperty(PropertyName = "f")]
        public string MatterName { get; set; }
        
        [JsonProperty(PropertyName = "tt")]
        public List<MatterTask> MatterTasks { get; set; }

    }
    
    public class L3Path
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int MatterId { get; set; }
        
        /// <summary>
        /// Unique index: a second matter with the same path is rejected by the database on save.
        /// </summary>
        [Index(IsUnique = true)]
        public string MatterPath { get; set; }
    }

    public class MatterTask
    {
        [Key]        
        [JsonProperty(PropertyName = "g")]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int MatterTaskId { get; set; }

        [JsonProperty(PropertyName = "h")]
        public string MatterTaskName { get; set; }

        [JsonProperty(PropertyName = "ms")]
        public List<MatterSubTask> MatterSubTasks { get; set; }
    }

    public class MatterSubTask
    {
        [Key]
        [JsonProperty(PropertyName = "i")]        
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        public int MatterSubTaskId { get; set; }

        [JsonProperty(PropertyName = "j")]
        public string MatterSubTaskName { get; set; }
    }
}
