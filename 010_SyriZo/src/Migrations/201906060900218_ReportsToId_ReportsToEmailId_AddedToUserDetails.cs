/*
 * Adds two nullable columns to dbo.UserDetails: an integer ReportsToId and a ReportsToEmailId
 * string of at most 4000 characters. Down drops both.
 */
namespace SyriZo.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class ReportsToId_ReportsToEmailId_AddedToUserDetails : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.UserDetails", "ReportsToId", c => c.Int());
            AddColumn("dbo.UserDetails", "ReportsToEmailId", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            // Drops the columns in the reverse order of Up.
            DropColumn("dbo.UserDetails", "ReportsToEmailId");
            DropColumn("dbo.UserDetails", "ReportsToId");
        }
    }
}
