namespace SyriZo.Migrations {
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class RecentLogItem : DbMigration, IMigrationMetadata {
        public override void Up() {
            CreateTable(
                "dbo.RecentLogItems",
                c => new {
                        ID = c.Int(nullable: false, identity: true),
                        Source = c.String(maxLength: 4000),
                        Token = c.String(maxLength: 4000),
                        Timestamp = c.Long(nullable: false),
                        Text = c.String(maxLength: 4000),
                        Type = c.Int(),
                        UniqueIdentifier = c.String(maxLength: 4000),
                        isSynced = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.ID);
            
        }
        
        public override void Down() {
            DropTable("dbo.RecentLogItems");
        }
        
        private readonly System.Resources.ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(RecentLogItem));
        
        string IMigrationMetadata.Id {
            get { return "201806281305434_RecentLogItem"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
