/*
 * Adds a nullable ServerUri string column of up to 4000 characters to UserDetails; Down drops the
 * column and any values stored in it.
 */
namespace SyriZo.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class ServerUri_UserDetails : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.UserDetails", "ServerUri", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            DropColumn("dbo.UserDetails", "ServerUri");
        }
    }
}
