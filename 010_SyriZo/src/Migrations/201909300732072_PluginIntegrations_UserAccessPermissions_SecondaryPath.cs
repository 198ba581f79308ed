/*
 * Creates dbo.PluginIntegrations with an identity key and dbo.UserAccessPermissions keyed by a
 * foreign key to dbo.UserDetails. It also adds SecondaryPath and IsPrimaryPathDefault to
 * dbo.UserDetails. Down undoes these steps in reverse order.
 */
namespace SyriZo.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class PluginIntegrations_UserAccessPermissions_SecondaryPath : DbMigration
    {
        public override void Up()
        {
            CreateTable(
                "dbo.PluginIntegrations",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        PluginIdentifier = c.Int(nullable: false),
                        IntegrationData = c.String(maxLength: 4000),
                        IsActive = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // UserAccessPermissionsId is not an identity: it is both the primary key and the
            // foreign key to dbo.UserDetails. Each row therefore shares its key with one user row,
            // and a user has at most one row here.
            CreateTable(
                "dbo.UserAccessPermissions",
                c => new
                    {
                        UserAccessPermissionsId = c.Int(nullable: false),
                        CoordinateSystemUse = c.Int(),
                        FileShareAccessType = c.Int(),
                        SecondaryPathAccessType = c.Int(),
                        ApplicationPathAccessType = c.Int(),
                    })
                .PrimaryKey(t => t.UserAccessPermissionsId)
                .ForeignKey("dbo.UserDetails", t => t.UserAccessPermissionsId)
                .Index(t => t.UserAccessPermissionsId);
            
            AddColumn("dbo.UserDetails", "SecondaryPath", c => c.String(maxLength: 4000));
            // Default true sets IsPrimaryPathDefault for existing users, since the column is
            // non-null.
            AddColumn("dbo.UserDetails", "IsPrimaryPathDefault", c => c.Boolean(nullable: false, defaultValue: true));
        }
        
        public override void Down()
        {
            // The foreign key and index come off before the table that holds them is dropped.
            DropForeignKey("dbo.UserAccessPermissions", "UserAccessPermissionsId", "dbo.UserDetails");
            DropIndex("dbo.UserAccessPermissions", new[] { "UserAccessPermissionsId" });
            DropColumn("dbo.UserDetails", "IsPrimaryPathDefault");
            DropColumn("dbo.UserDetails", "SecondaryPath");
            DropTable("dbo.UserAccessPermissions");
            DropTable("dbo.PluginIntegrations");
        }
    }
}
