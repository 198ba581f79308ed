/*
 * Adds a non-null SkipSyncing flag to dbo.MeetingClassificationTables, and Down drops it.
 */
namespace SyriZo.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class SkipSyncing_Added_To_Meetings : DbMigration
    {
        public override void Up()
        {
            // Existing rows start as false through the default, which a non-null column added to a
            // filled table needs.
            AddColumn("dbo.MeetingClassificationTables", "SkipSyncing", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.MeetingClassificationTables", "SkipSyncing");
        }
    }
}
