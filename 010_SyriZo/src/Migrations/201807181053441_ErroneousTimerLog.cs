namespace SyriZo.Migrations {
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class ErroneousTimerLog : DbMigration, IMigrationMetadata {
        public override void Up() {
            CreateTable(
                "dbo.ErroneousTimerLogs",
                c => new {
                        Id = c.Int(nullable: false, identity: true),
                        Reason = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down() {
            DropTable("dbo.ErroneousTimerLogs");
        }
        
        private readonly System.Resources.ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(ErroneousTimerLog));
        
        string IMigrationMetadata.Id {
            get { return "201807181053441_ErroneousTimerLog"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
