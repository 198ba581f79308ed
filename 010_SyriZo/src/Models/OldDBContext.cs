/*
 * EF6 context over a local .sdf file that declares its own minimal entity classes in the OldDb
 * namespace, separate from the same-named types in SyriZo.Models.Old. Its DbSets bind to these
 * reduced shapes, so opening this context reads only the few columns declared here.
 */
using System;
using System.Data.Entity;
using System.ComponentModel.DataAnnotations;
using System.IO;

// This file and child classes of this file are obsolete
// Kept it here just to reference old schema
namespace SyriZo.Models.OldDb
{
    public class OldDbContext : DbContext
    {
        /// <summary>
        /// Passes the bare file path as the name-or-connection-string argument, rather than
        /// building a "Data Source=" string as TORRIDORClassificationContext does. The file lies
        /// under Constants.TORRIDORDataDirectory.
        /// </summary>
        public OldDbContext()
        :base(Path.Combine(Constants.TORRIDORDataDirectory, "TORRIDORDatabase.sdf"))
        {

        }

        /// <summary>
        /// Adds no mapping of its own, so table names follow EF6 conventions.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
        }

        public DbSet<TORRIDORTable> TORRIDORData { get; set; }
        public DbSet<UserDetails> User { get; set; }
        public DbSet<TimerLog> TimerLog { get; set; }
        public DbSet<EmailClassificationTable> EmailClassification { get; set; }
    }

    public class UserDetails
    {
        [Key]
        public int Id { get; set; }
        public string UserEmail { get; set; }
        public string Password { get; set; }
        public string Token { get; set; }
        public string DropBoxPath { get; set; }
    }

    public class TORRIDORTable
    {
        [Key]
        public int Id { get; set; }
        [MaxLength]
        public string Data { get; set; }
        public DateTime UpdatedOn { get; set; }
    }

    public class TimerLog
    {
        [Key]
        public int Id { get; set; }
        public string Item { get; set; }
    }

    public class EmailClassificationTable
    {
        [Key]
        public int Id { get; set; }
        public string ConversationId { get; set; }
        public string EmailId { get; set; }
        public DateTime TimeStamp { get; set; }
        public string Classification { get; set; }
        public DateTime UpdatedOn { get; set; }
    }
}
