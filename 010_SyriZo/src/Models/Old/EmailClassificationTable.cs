/*
 * Stored classification of one mail item, keyed by Id. It holds conversation, subject, address,
 * event and update timestamps, the classification text, an int TerminalNodeId and an int item-type
 * code.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace SyriZo.Models.Old
{
    public class EmailClassificationTable
    {
        [Key]
        public int Id { get; set; }
        public string ConversationId { get; set; }
        public string Subject { get; set; }
        public string EmailId { get; set; }
        public DateTime TimeStamp { get; set; }
        public string Classification { get; set; }
        public int TerminalNodeId { get; set; }
        public DateTime UpdatedOn { get; set; }
        public int OutlookItemType { get; set; }
    }
}
