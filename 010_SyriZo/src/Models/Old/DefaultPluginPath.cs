/*
 * Pairs a path string with a boolean status and, unlike the other models here, declares no key.
 */
using System.Data.SQLite;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SyriZo.Models.Old
{
    public class DefaultPluginPath
    {
        public string path { get; set; }
        public bool status { get; set; }
    }
}
