/*
 * Copy of a TimerLog row, kept in its own table.
 */
using System.ComponentModel.DataAnnotations;

namespace SyriZo.Models.Old
{
    public class ErroneousTimerLog
    {
        [Key]
        public int Id { get; set; }
        public string Item { get; set; }
        public ErroneousTimerLog() { }
        /// <summary>
        /// Copies both fields, including Id, so the new object carries the source row's key value.
        /// </summary>
        public ErroneousTimerLog(TimerLog logItem)
        {
            Id = logItem.Id;
            Item = logItem.Item;
        }
    }
}
