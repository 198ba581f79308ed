/*
 * Creates a ChildPermissions table whose rows each point at one UserPermissions row, and appends a
 * domain suffix to the Origin stored in UserDetails rows and in the local UserSettings, which also
 * gets a fixed ServerUri. Down strips the suffix from both places and removes the table.
 */
namespace SyriZo.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Child_Permissions : DbMigration
    {
        public override void Up()
        {
            // Deleting a UserPermissions row also deletes its ChildPermissions rows, through the
            // cascade on PermissionId.
            CreateTable(
                "dbo.ChildPermissions",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        PermissionId = c.Int(nullable: false),
                        Uri = c.String(maxLength: 4000),
                        Value = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.UserPermissions", t => t.PermissionId, cascadeDelete: true)
                .Index(t => t.PermissionId);
            
            Sql("UPDATE UserDetails SET Origin = Origin + '.vendor.example'");

            var userSettings = new UserSettings();
            userSettings.ServerUri = "https://api.vendor.example/";
            // If Origin was null, C# string concatenation yields just the suffix.
            userSettings.Origin += ".vendor.example";
            userSettings.Save();

        }
        
        public override void Down()
        {
            var userSettings = new UserSettings();
            // Only an Origin that ends in the suffix is trimmed, for example acme.vendor.example
            // becomes acme, and Save runs only in that case.
            if (userSettings.Origin != null && userSettings.Origin.EndsWith(".vendor.example"))
            {
                userSettings.Origin = userSettings.Origin.Substring(0, userSettings.Origin.Length - ".vendor.example".Length);
                userSettings.Save();
            }

            Sql("UPDATE UserDetails SET Origin = SUBSTRING(Origin, 1, LEN(Origin) - LEN('.vendor.example')) WHERE Origin LIKE '%.vendor.example'");

            DropForeignKey("dbo.ChildPermissions", "PermissionId", "dbo.UserPermissions");
            DropIndex("dbo.ChildPermissions", new[] { "PermissionId" });
            DropTable("dbo.ChildPermissions");
        }
    }
}
