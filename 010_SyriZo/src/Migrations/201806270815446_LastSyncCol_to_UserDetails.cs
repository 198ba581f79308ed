namespace SyriZo.Migrations {
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class LastSyncCol_to_UserDetails : DbMigration, IMigrationMetadata {
        public override void Up() {
            AddColumn("dbo.UserDetails", "LastSync", c => c.DateTime());
        }
        
        public override void Down() {
            DropColumn("dbo.UserDetails", "LastSync");
        }
        
        private readonly System.Resources.ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(LastSyncCol_to_UserDetails));
        
        string IMigrationMetadata.Id {
            get { return "201806270815446_LastSyncCol_to_UserDetails"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
