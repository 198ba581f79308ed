/*
 * Defines the client, matter, task and subtask hierarchy that Entity Framework stores and that is
 * exchanged as JSON with short property names. An L2 holds a list of L3, each L3 holds a list of
 * MatterTask, and each MatterTask holds a list of MatterSubTask; EF infers one-to-many links from
 * these list properties. L3Path is separate and ties a unique path string to a matter id.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace SyriZo.Models
{
    public class L2
    {
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// Id is the local key, while ClientId carries an id the code must set itself, since it is
        /// not database-generated. The unique index rejects a second row with the same ClientId.
        /// [DefaultValue(0)] sets nothing; only components that read the attribute, such as
        /// Json.NET default-value handling, use it.
        /// </summary>
        [Index(IsUnique = true)]
        [JsonProperty(PropertyName = "c")]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [DefaultValue(0)]
        public int ClientId { get; set; }

        [JsonProperty(PropertyName = "d")]
        public string ClientName { get; set; }

        /// <summary>
        /// Serialized as "mm". It is null unless loaded or assigned, since the property has no
        /// initializer.
        /// </summary>
        [JsonProperty(PropertyName = "mm")]
        public List<L3> L3s { get; set; }
    }
    
    public class L3
    {
        [Key]
        public int Id { get; set; }

        [Index(IsUnique = true)]
        [JsonProperty(PropertyName = "e")]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [DefaultValue(0)]
        public int MatterId { get; set; }

        [JsonProperty(PropertyName = "f")]
        public string MatterName { get; set; }

        [JsonProperty(PropertyName = "tt")]
        public List<MatterTask> MatterTasks { get; set; }
    }

    public class L3Path
    {
        [Key]
        public int Id { get; set; }

        [DefaultValue(0)]
        public int MatterId { get; set; }

        [Index(IsUnique = true)]
        public string MatterPath { get; set; }
    }

    public class MatterTask
    {
        [Key]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "g")]
        [DefaultValue(0)]
        public int MatterTaskId { get; set; }

        [JsonProperty(PropertyName = "h")]
        public string MatterTaskName { get; set; }

        [JsonProperty(PropertyName = "ms")]
        public List<MatterSubTask> MatterSubTasks { get; set; }
    }

    public class MatterSubTask
    {
        [Key]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "i")]
        [DefaultValue(0)]
        public int MatterSubTaskId { get; set; }

        [JsonProperty(PropertyName = "j")]
        public string MatterSubTaskName { get; set; }
    }
}
