/*
 * Adds an IdleTime integer column to dbo.UserDetails, and Down drops it again.
 */
namespace SyriZo.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class IdleTime_AddedToUserDetails : DbMigration
    {
        public override void Up()
        {
            // Default 10 fills rows that already exist, since the column is non-null.
            AddColumn("dbo.UserDetails", "IdleTime", c => c.Int(nullable: false, identity: false, defaultValue: 10));
        }
        
        public override void Down()
        {
            DropColumn("dbo.UserDetails", "IdleTime");
        }
    }
}
