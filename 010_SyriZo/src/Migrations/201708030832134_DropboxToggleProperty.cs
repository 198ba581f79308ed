namespace SyriZo.Migrations {
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class DropboxToggleProperty : DbMigration, IMigrationMetadata {
        public override void Up() {
            AddColumn("dbo.UserDetails", "IntegrateDropbox", c => c.Boolean(nullable: true, defaultValue: true));
        }
        
        public override void Down() {
            DropColumn("dbo.UserDetails", "IntegrateDropbox");
        }
        
        private readonly System.Resources.ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(DropboxToggleProperty));
        
        string IMigrationMetadata.Id {
            get { return "201708030832134_DropboxToggleProperty"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
