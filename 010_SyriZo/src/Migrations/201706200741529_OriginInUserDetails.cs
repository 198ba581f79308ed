namespace SyriZo.Migrations {
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class OriginInUserDetails : DbMigration, IMigrationMetadata {
        public override void Up() {
            AddColumn("dbo.UserDetails", "Origin", c => c.String(maxLength: 4000));
        }
        
        public override void Down() {
            DropColumn("dbo.UserDetails", "Origin");
        }
        
        private readonly System.Resources.ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(OriginInUserDetails));
        
        string IMigrationMetadata.Id {
            get { return "201706200741529_OriginInUserDetails"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
