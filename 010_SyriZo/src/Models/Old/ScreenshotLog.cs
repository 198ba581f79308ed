/*
 * One captured screenshot: its local path, the image bytes in a column of the largest allowed
 * length, the path held in SSS3Path, and an upload flag.
 */
using System.ComponentModel.DataAnnotations;

namespace SyriZo.Models.Old
{
    public class ScreenshotLog
    {
        [Key]
        public int Id { get; set; }
        public string SSLocalPath { get; set; }
        [MaxLength]
        public byte[] SSByteArr { get; set; }
        public string SSS3Path { get; set; }
        public bool UploadStatus { get; set; }
    }
}
