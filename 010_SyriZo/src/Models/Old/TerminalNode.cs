/*
 * Stored node record. NLevelId, ServerId and TerminalFullPath each have their own unique index, so
 * none of them may repeat across rows, while LevelIndex may.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SyriZo.Models.Old
{
    public class TerminalNode
    {
        [Key]
        public int Id { get; set; }
        [Index(IsUnique = true)]
        public int NLevelId { get; set; }
        public int LevelIndex { get; set; }
        [Index(IsUnique = true)]
        public int ServerId { get; set; }
        [Index(IsUnique = true)]
        public string TerminalFullPath { get; set; }
    }
}
