/*
 * Stored header of one mail item together with its attachments, serialized with lowercase JSON
 * names. EntryId has a unique index, so the same item cannot be stored twice. EntryId,
 * ConversationId, Subject and the table key are all kept out of JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace SyriZo.Models.Old
{
    public class AttachmentEmail
    {
        [Key]
        [JsonIgnore]
        public int Id { get; set; }
        [JsonIgnore]
        [Index(IsUnique = true)]
        public string EntryId { get; set; }
        [JsonIgnore]
        public string ConversationId { get; set; }
        [JsonProperty("from")]
        public string From { get; set; }
        [JsonProperty("to")]
        public string TO { get; set; }
        [JsonProperty("cc")]
        public string CC { get; set; }
        [JsonProperty("bcc")]
        public string BCC { get; set; }
        [JsonIgnore]
        public string Subject { get; set; }
        [JsonProperty("matterId")]
        public int MatterId { get; set; }
        [JsonProperty("userId")]
        public int UserId { get; set; }
        [JsonProperty("timestamp")]
        public DateTime TimeStamp { get; set; }
        [JsonProperty("label")]
        public string Label { get; set; }
        /// <summary>
        /// Written to JSON as "Id" but distinct from the table key Id, which is ignored in JSON.
        /// Because it is nullable, it stays null until a value is assigned.
        /// </summary>
        [JsonProperty("Id")]
        public int? ResponseId { get; set; }
        /// <summary>
        /// Marked virtual so EF can lazy-load the attachments when lazy loading is enabled. Each
        /// Attachment points back here through its AttachmentEmailId.
        /// </summary>
        [JsonProperty("attachments")]
        public virtual List<Attachment> Attachments { get; set; }
    }
}
