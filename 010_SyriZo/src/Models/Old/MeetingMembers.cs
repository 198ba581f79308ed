/*
 * One attendee of a meeting, stored with key SrNo and tied to a meeting only through the
 * ConversationId, EmailId and MeetingId strings, not a foreign key. MemberEmailId maps to JSON
 * "email", and the nullable MeetingMemberId and UserId stay null when absent.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SyriZo.Models.Old
{
    public class MeetingMembers
    {
        [Key]
        public int SrNo { get; set; }

        [JsonProperty(PropertyName = "meetingMemberId")]
        public int? MeetingMemberId { get; set; }
        public string ConversationId { get; set; }
        public string EmailId { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string MemberEmailId { get; set; }

        [JsonProperty(PropertyName = "userId")]
        public int? UserId { get; set; }

        [JsonProperty(PropertyName = "meetingId")]
        public string MeetingId { get; set; }
    }
}
