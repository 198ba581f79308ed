using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace SyriZo.Models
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
        [DefaultValue(0)]
        public int MatterId { get; set; }
        
        [JsonProperty("userId")]
        [DefaultValue(0)]
        public int UserId { get; set; }
        
        [JsonProperty("timestamp")]
        public DateTime? TimeStamp { get; set; }
        
        [JsonProperty("label")]
        public string Label { get; set; }
        
        [JsonProperty("Id")]
        public int? ResponseId { get; set; }
        
        [JsonProperty("attachments")]
        public virtual List<Attachment> Attachments { get; set; }
    }

    public class Attachment
    {
        [Key]
        [JsonIgnore]
        public int Id { get; set; }
        
        [ForeignKey("AttachmentEmail")]
        [JsonIgnore]
        [DefaultValue(0)]
        public int AttachmentEmailId { get; set; }

        [JsonProperty("fileName")]
        public string FileName { get; set; }

        [JsonProperty("filePath")]
        public string FilePath { get; set; }
        
        [JsonIgnore]
        public virtual AttachmentEmail AttachmentEmail { get; set; }
    }
}
