/*
 * Adds a nullable MappedDrive text column of at most 4000 characters to dbo.UserDetails; Down
 * drops it to undo Up.
 */
namespace SyriZo.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class MappedDriveinuser : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.UserDetails", "MappedDrive", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            DropColumn("dbo.UserDetails", "MappedDrive");
        }
    }
}
