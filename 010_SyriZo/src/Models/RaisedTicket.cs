using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace SyriZo.Models
{
    public class RaisedTicket
    {
        [Key]
        public int Id { get; set; }

        public DateTime? TicketRaisedAt { get; set; }

        [DefaultValue(0)]
        public int TicketStatus { get; set; }

        [DefaultValue(0)]
        public int TicketRaisedBy { get; set; }
    }
}
