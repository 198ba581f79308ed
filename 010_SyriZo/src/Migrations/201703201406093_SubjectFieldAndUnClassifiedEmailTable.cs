namespace SyriZo.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class SubjectFieldAndUnClassifiedEmailTable : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(SubjectFieldAndUnClassifiedEmailTable));

        string IMigrationMetadata.Id
        {
            get { return "201703201406093_SubjectFieldAndUnClassifiedEmailTable"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        public override void Up()
        {
            CreateTable(
                "dbo.UnClassifiedEmailsTables",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        WebMessageUrl = c.String(maxLength: 4000),
                        Subject = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.Id);
            
            AddColumn("dbo.EmailClassificationTables", "Subject", c => c.String(maxLength: 4000));
        }
        
        public override void Down()
        {
            DropColumn("dbo.EmailClassificationTables", "Subject");
            DropTable("dbo.UnClassifiedEmailsTables");
        }
    }
}
