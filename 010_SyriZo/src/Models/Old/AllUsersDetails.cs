/*
 * Row shape for a stored list of users, read from JSON where the user's id arrives as "Id" and the
 * address as "email". SrNo is the table key, so nothing stops UserId from repeating across rows,
 * and a missing ReportsToId stays null.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace SyriZo.Models.Old
{
    public class AllUsersDetails
    {
        [Key]
        public int SrNo { get; set; }

        [JsonProperty(PropertyName = "Id")]
        public int UserId { get; set; }
        public int RoleId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string EmailId { get; set; }

        public string UserName { get; set; }

        public string ContactNumber { get; set; }
        public bool Active { get; set; }
        public int? ReportsToId { get; set; }
    }
}
