/*
 * Stored summary of one timed activity, with nullable matter, task and subtask ids.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace SyriZo.Models.Old
{
    public class RecentLogItem
    {
        [Key]
        public int ID { get; set; }
        public string AppName { get; set; }
        public string AppPath { get; set; }
        public long ActiveDuration { get; set; }
        public string Classification { get; set; }
        public int? MatterId { get; set; }
        public int? TaskId { get; set; }
        public int? SubTaskId { get; set; }
        public string Title { get; set; }
        public DateTime TimeStamp { get; set; }

        public RecentLogItem() { }

        /// <summary>
        /// Copies every field except ID and Classification, which keep their defaults of 0 and
        /// null. The nullable ids pass through unchanged, including null.
        /// </summary>
        public RecentLogItem(TimerLogItem timerLogItem)
        {
            AppName = timerLogItem.AppName;
            AppPath = timerLogItem.AppPath;
            ActiveDuration = timerLogItem.ActiveDuration;
            MatterId = timerLogItem.MatterId;
            TaskId = timerLogItem.TaskId;
            SubTaskId = timerLogItem.SubTaskId;
            Title = timerLogItem.Title;
            TimeStamp = timerLogItem.TimeStamp;
        }
    }
}
