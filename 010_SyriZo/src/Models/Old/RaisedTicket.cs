/*
 * Stored record of one raised ticket: when it was raised, the int id of who raised it, and an int
 * status.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SyriZo.Models.Old
{
    public class RaisedTicket
    {
        [Key]
        public int Id { get; set; }
        public DateTime TicketRaisedAt { get; set; }
        public int TicketStatus { get; set; } // Open = 0, Closed = 1
        public int TicketRaisedBy { get; set; }
    }
}
