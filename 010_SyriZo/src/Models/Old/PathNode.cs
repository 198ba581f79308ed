/*
 * Stored node with a level index, a parent id, text, an optional ServerId and a terminal flag. No
 * foreign key ties ParentId to another row.
 */
using System.ComponentModel.DataAnnotations;

namespace SyriZo.Models.Old
{
    public class PathNode
    {
        [Key]
        public int Id { get; set; }
        public int LevelIndex { get; set; }
        public int ParentId { get; set; }
        public string LevelText { get; set; }
        public int? ServerId { get; set; }
        public bool IsTerminal { get; set; }
    }
}
