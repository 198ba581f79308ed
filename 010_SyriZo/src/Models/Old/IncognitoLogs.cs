/*
 * One stored span whose on and off timestamps are both nullable, so a row can be saved with either
 * end missing.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace SyriZo.Models.Old
{
    public class IncognitoLogs
    {
        [Key]
        public int Id { get; set; }
        public DateTime? IncognitoOnTs { get; set; }
        public DateTime? IncognitoOffTs { get; set; }
    }
}
