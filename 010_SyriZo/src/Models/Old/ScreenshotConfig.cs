/*
 * Screenshot schedule for one day, made up of a time window and an Interval. The window is
 * persisted as two tick counts, and the TimeSpan properties are [NotMapped] views over those
 * columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SyriZo.Models.Old
{
    public class ScreenshotConfig
    {
        [Key]
        public int ScreenshotConfigId { get; set; }
        public int ScheduleDay { get; set; }

        public long ScheduleFromTicks { get; set; }

        /// <summary>
        /// The conversion round-trips exactly. For example, setting 09:30 stores 342000000000
        /// ticks, and reading converts that back to 09:30.
        /// </summary>
        [NotMapped]
        public TimeSpan ScheduleFrom
        {
            get => TimeSpan.FromTicks(ScheduleFromTicks);
            set => ScheduleFromTicks = value.Ticks;
        }

        public long ScheduleToTicks { get; set; }

        [NotMapped]
        public TimeSpan ScheduleTo
        {
            get => TimeSpan.FromTicks(ScheduleToTicks);
            set => ScheduleToTicks = value.Ticks;
        }

        public int Interval { get; set; }
    }
}
