using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SyriZo.Models
{
    public class ScreenshotConfig
    {
        [Key]
        public int ScreenshotConfigId { get; set; }
        
        [DefaultValue(0)]
        public int ScheduleDay { get; set; }
        
        [DefaultValue(0)]
        public long ScheduleFromTicks { get; set; }

        [NotMapped]
        public TimeSpan ScheduleFrom
        {
            get { return TimeSpan.FromTicks(ScheduleFromTicks); }
            set { ScheduleFromTicks = value.Ticks; }
        }

        [DefaultValue(0)]
        public long ScheduleToTicks { get; set; }

        [NotMapped]
        public TimeSpan ScheduleTo
        {
            get { return TimeSpan.FromTicks(ScheduleToTicks); }
            set { ScheduleToTicks = value.Ticks; }
        }

        [DefaultValue(0)]
        public int Interval { get; set; }

    }
}
