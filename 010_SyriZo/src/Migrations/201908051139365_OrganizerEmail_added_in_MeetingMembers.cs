/*
 * Adds a nullable EmailId string column of at most 4000 characters to dbo.MeetingMembers, and Down
 * drops it.
 */
namespace SyriZo.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class OrganizerEmail_added_in_MeetingMembers : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.MeetingMembers", "EmailId", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            DropColumn("dbo.MeetingMembers", "EmailId");
        }
    }
}
