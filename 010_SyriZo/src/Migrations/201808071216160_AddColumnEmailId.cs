namespace SyriZo.Migrations {
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class AddColumnEmailId : DbMigration, IMigrationMetadata {
        public override void Up() {
            AddColumn("dbo.UnClassifiedEmailsTables", "EmailId", c => c.String(maxLength: 4000));
        }
        
        public override void Down() {
            DropColumn("dbo.UnClassifiedEmailsTables", "EmailId");
        }
        
        private readonly System.Resources.ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(AddColumnEmailId));
        
        string IMigrationMetadata.Id {
            get { return "201808071216160_AddColumnEmailId"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
