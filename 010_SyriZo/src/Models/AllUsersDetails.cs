using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace SyriZo.Models
{
    public class AllUsersDetails
    {
        [Key]
        [JsonIgnore]
        public int Id { get; set; }

        public int SrNo { get; set; }

        [JsonProperty(PropertyName = "Id")]
        [DefaultValue(0)]
        public int UserId { get; set; }

        [DefaultValue(0)]
        public int RoleId { get; set; }

        public string FirstName { get; set; }
        
        public string LastName { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string EmailId { get; set; }

        public string UserName { get; set; }

        public string ContactNumber { get; set; }

        [DefaultValue(0)]
        public bool Active { get; set; }
        
        public int? ReportsToId { get; set; }
    }
}
