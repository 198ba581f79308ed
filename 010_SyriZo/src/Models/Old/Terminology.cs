/*
 * Key/value row with a generated integer Id; nothing here stops two rows sharing a KeyName.
 */
using System;
using System.Data.SQLite;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SyriZo.Models.Old
{
public class Terminology
    {
        [Key]
        public int Id { get; set; }
        public string KeyName { get; set; }
        public String KeyValue { get; set; }
    }
}
