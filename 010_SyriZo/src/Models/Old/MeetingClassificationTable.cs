/*
 * Stored meeting record that also serves as the JSON body exchanged for meetings. Members without
 * [NotMapped] are persisted as columns. The [NotMapped] members (location point, creator, the
 * three member lists, source and note) travel only in JSON and come back as defaults when the row
 * is reloaded. Members without a JsonProperty keep their C# names in JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SyriZo.Models.Old
{
    public class MeetingClassificationTable
    {
        [Key]
        public int SrNo { get; set; }
        public string ConversationId { get; set; }
        public string MeetingEntryId { get; set; }
        public string EmailId { get; set; }
        public string ClassificationId { get; set; }
        public int TerminalNodeId { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Subject { get; set; }
        
        [JsonProperty(PropertyName = "locationName")]
        public string Location { get; set; }

        /// <summary>
        /// StartTime and EndTime are not nullable, so a value missing from the JSON leaves
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty(PropertyName = "dateTime")]
        public DateTime StartTime { get; set; }

        [JsonProperty(PropertyName = "timestampEnd")]
        public DateTime EndTime { get; set; }

        [JsonProperty(PropertyName = "meetingId")]
        public string MeetingId { get; set; }

        public DateTime? LastModificationTime { get; set; }
        public bool SyncWithAPI { get; set; }

        [JsonProperty(PropertyName = "calenderEventId")]
        public string CalendarEventId { get; set; }

        [JsonProperty(PropertyName = "locationPoint")]
        [NotMapped]
        public string LocationPoint { get; set; }

        [JsonProperty(PropertyName = "creatorUserId")]
        [NotMapped]
        public int CreatorUserId { get; set; }

        /// <summary>
        /// Three separate MeetingMembers lists travel under meetingMembers, newMembers and
        /// removedMembers. All three are null unless set, since none has an initializer.
        /// </summary>
        [JsonProperty(PropertyName = "meetingMembers")]
        [NotMapped]
        public List<MeetingMembers> meetingMembersList { get; set; }

        [JsonProperty(PropertyName = "newMembers")]
        [NotMapped]
        public List<MeetingMembers> newMembersList { get; set; }

        [JsonProperty(PropertyName = "removedMembers")]
        [NotMapped]
        public List<MeetingMembers> removedMembersList { get; set; }


        [JsonProperty(PropertyName = "source")]
        [NotMapped]
        public string Source { get; set; }

        [JsonProperty(PropertyName = "note")]
        [NotMapped]
        public string Note { get; set; }

        /// <summary>
        /// IsCanceled and SkipSyncing are stored columns with no JsonProperty, so in JSON they
        /// appear under their C# names.
        /// </summary>
        public bool IsCanceled { get; set; }
        public bool SkipSyncing { get; set; }
    }
}
