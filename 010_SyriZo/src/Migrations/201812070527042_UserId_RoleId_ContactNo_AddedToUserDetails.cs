namespace SyriZo.Migrations {
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class UserId_RoleId_ContactNo_AddedToUserDetails : DbMigration, IMigrationMetadata {
        public override void Up() {
            AddColumn("dbo.UserDetails", "UserId", c => c.Int(nullable: false));
            AddColumn("dbo.UserDetails", "RoleId", c => c.Int(nullable: false));
            AddColumn("dbo.UserDetails", "ContactNumber", c => c.String(maxLength: 4000));
        }
        
        public override void Down() {
            DropColumn("dbo.UserDetails", "ContactNumber");
            DropColumn("dbo.UserDetails", "RoleId");
            DropColumn("dbo.UserDetails", "UserId");
        }
        
        private readonly System.Resources.ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(UserId_RoleId_ContactNo_AddedToUserDetails));
        
        string IMigrationMetadata.Id {
            get { return "201812070527042_UserId_RoleId_ContactNo_AddedToUserDetails"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
