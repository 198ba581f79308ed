using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace SyriZo.Models
{
    public class ScreenshotLog
    {
        [Key]
        public int Id { get; set; }

        public string SSLocalPath { get; set; }

        [MaxLength]
        public byte[] SSByteArr  { get; set; }

        public string SSS3Path { get; set; }

        [DefaultValue(false)]
        public bool UploadStatus { get; set; }

        public DateTime? TimeStamp { get; set; }
    }
}
