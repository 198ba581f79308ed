/*
 * Stored mail-item reference identified by EntryId, ConversationId and EmailId, together with its
 * timestamp and an int FolderId.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace SyriZo.Models.Old
{
    public class UnClassifiedEmailsTable
    {
        [Key]
        public int Id { get; set; }
        public string EntryId { get; set; }
        public string ConversationId { get; set; }
        public string EmailId { get; set; }
        public DateTime TimeStamp { get; set; }
        public int FolderId { get; set; }
    }
}
