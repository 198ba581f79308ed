/*
 * EF6 context for the local TORRIDORLogbase.sdf store, with one DbSet per stored entity. These
 * cover the user profile and permissions, timer and recent logs, mail and meeting classification,
 * screenshots, plugins, path nodes and the client, matter and task hierarchy. The constructor
 * builds its connection string from Constants.TORRIDORDataDirectory. OnModelCreating fixes two
 * table names, and all other tables follow EF conventions.
 */
using SyriZo;
using System.Data.Entity;
using System.IO;

namespace SyriZo.Models
{
    public class TORRIDORClassificationContext : DbContext
    {
        /// <summary>
        /// Builds a full "Data Source=...;Password=..." string, so the argument is taken as a
        /// connection string rather than a configuration name.
        /// </summary>
        public TORRIDORClassificationContext()
        : base("Data Source=" + Path.Combine(Constants.TORRIDORDataDirectory, "TORRIDORLogbase.sdf") + ";Password=YOUR_DB_PASSWORD")
        {
            
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            // Without these calls, EF6's pluralizing convention would derive table names from the
            // class names. With them, AutoClassifyTORRIDOR rows live in AutoClassifyGCMs and
            // L3Path stays singular.
            modelBuilder.Entity<AutoClassifyTORRIDOR>().ToTable("AutoClassifyGCMs");
            modelBuilder.Entity<L3Path>().ToTable("L3Path");
        }

        public DbSet<TORRIDORTable> TORRIDORData { get; set; }
        public DbSet<UserDetails> User { get; set; }
        public DbSet<UserAccessPermissions> UserAccessPermissions { get; set; }
        public DbSet<TimerLog> TimerLog { get; set; }
        public DbSet<EmailClassificationTable> EmailClassification { get; set; }
        public DbSet<UnClassifiedEmailsTable> UnClassifiedEmails { get; set; }
        public DbSet<RecentLogItem> RecentLogItem { get; set; }
        public DbSet<ErroneousTimerLog> ErroneousTimerLog { get; set; }
        public DbSet<TogglePlugin> TogglePlugin { get; set; }
        public DbSet<PluginIntegration> PluginIntegration { get; set; }
        public DbSet<MeetingClassificationTable> MeetingClassification { get; set; }
        public DbSet<MeetingMembers> MeetingMembers { get; set; }
        public DbSet<AllUsersDetails> AllUsersDetails { get; set; }
        public DbSet<IncognitoLogs> IncognitoLogs { get; set; }
        public DbSet<UserPermission> UserPermission { get; set; }
        public DbSet<ScreenshotConfig> ScreenshotConfig { get; set; }
        public DbSet<ScreenshotLog> ScreenshotLog { get; set; }
        public DbSet<AttachmentEmail> AttachmentEmails { get; set; }
        public DbSet<Attachment> Attachments { get; set; }
        public DbSet<RaisedTicket> RaisedTicket { get; set; }
        public DbSet<ChildPermission> ChildPermissions { get; set; }
        public DbSet<PathNode> PathNode { get; set; }
        public DbSet<TerminalNode> TerminalNode { get; set; }
        public DbSet<AutoClassifyTORRIDOR> AutoClassifyTORRIDOR { get; set; }
        public DbSet<Terminology> Terminology { get; set; }
        public DbSet<RecentTerminalNode> RecentTerminalNode { get; set; }

        /// <summary>
        /// L1 through MatterSubTask hold the hierarchy. Since L2.ClientId and L3.MatterId are not
        /// generated, code must set them before SaveChanges, and their unique indexes reject
        /// repeated values.
        /// </summary>
        public DbSet<L1> L1 { get; set; }
        public DbSet<L2> L2 { get; set; }
        public DbSet<L3> L3 { get; set; }
        public DbSet<L3Path> L3Path { get; set; }
        public DbSet<MatterTask> MatterTask { get; set; }
        public DbSet<MatterSubTask> MatterSubTask { get; set; }
        public DbSet<NetworkBandwidthParameters> NetworkBandwidthParameters { get; set; }
        public DbSet<IgnoreIdleApplicationWebsites> IgnoreIdleApplicationWebsites { get; set; }
    }
}
