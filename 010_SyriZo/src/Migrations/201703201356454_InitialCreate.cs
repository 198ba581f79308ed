namespace SyriZo.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class InitialCreate : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(InitialCreate));

        string IMigrationMetadata.Id
        {
            get { return "201703201356454_InitialCreate"; }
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
                "dbo.EmailClassificationTables",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        MessageId = c.String(maxLength: 4000),
                        FolderPath = c.String(maxLength: 4000),
                        UniqueId = c.Int(nullable: false),
                        MatterId = c.Int(nullable: false),
                        MatterPath = c.String(maxLength: 4000),
                        SenderEmail = c.String(maxLength: 4000),
                        Receivers = c.String(maxLength: 4000),
                        SentOn = c.DateTime(nullable: false),
                        WebMessageUrl = c.String(maxLength: 4000),
                        UploadedOn = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.TORRIDORTables",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        MatterId = c.String(),
                        LastAccessed = c.DateTime(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.TimerLogs",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Name = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.UserDetails",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        UserName = c.String(maxLength: 4000),
                        GroupName = c.String(maxLength: 4000),
                        PrefixName = c.String(maxLength: 4000),
                        StrippedName = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            DropTable("dbo.UserDetails");
            DropTable("dbo.TimerLogs");
            DropTable("dbo.TORRIDORTables");
            DropTable("dbo.EmailClassificationTables");
        }
    }
}
