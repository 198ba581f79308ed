/*
 * Adds a nullable int AllowLogout column to UserAccessPermissions, so existing rows hold NULL;
 * Down drops the column.
 */
namespace SyriZo.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class AllowLogout1 : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.UserAccessPermissions", "AllowLogout", c => c.Int());
        }
        
        public override void Down()
        {
            DropColumn("dbo.UserAccessPermissions", "AllowLogout");
        }
    }
}
