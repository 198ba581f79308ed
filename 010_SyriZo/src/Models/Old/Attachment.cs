/*
 * One file attached to an AttachmentEmail, linked through AttachmentEmailId. Only fileName and
 * filePath go into JSON; the key, foreign key and back-reference are ignored, so serializing an
 * email never loops back through its attachments.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SyriZo.Models.Old
{
    public class Attachment
    {
        [Key]
        [JsonIgnore]
        public int Id { get; set; }
        [JsonIgnore]
        [ForeignKey("AttachmentEmail")]
        public int AttachmentEmailId { get; set; }
        [JsonProperty("fileName")]
        public string FileName { get; set; }
        [JsonProperty("filePath")]
        public string FilePath { get; set; }
        [JsonIgnore]
        public virtual AttachmentEmail AttachmentEmail { get; set; }
    }
}
