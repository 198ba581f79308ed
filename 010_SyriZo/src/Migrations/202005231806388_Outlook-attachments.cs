using System;
using System.CodeDom.Compiler;
using System.Data.Entity;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Builders;
using System.Data.Entity.Migrations.Infrastructure;
using System.Data.Entity.Migrations.Model;
using System.Linq;
using System.Resources;

namespace SyriZo.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class Outlookattachments : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Outlookattachments));
        
        string IMigrationMetadata.Id
        {
            get { return "202005231806388_Outlook-attachments"; }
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
                "dbo.AttachmentEmails",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        EntryId = c.String(maxLength: 4000),
                        SenderName = c.String(maxLength: 4000),
                        SenderEmailAddress = c.String(maxLength: 4000),
                        Subject = c.String(maxLength: 4000),
                        Categories = c.String(maxLength: 4000),
                        SenderEmailType = c.String(maxLength: 4000),
                        SenderOrderID = c.String(maxLength: 4000),
                        SenderDocId = c.String(maxLength: 4000),
                        SenderWBNO = c.String(maxLength: 4000),
                        emailDataBaseId = c.Int(nullable: false),
                        FolderId = c.Int(nullable: false),
                        TimeStamp = c.DateTime(nullable: false),
                        MessageID = c.String(maxLength: 4000),
                        attachmentCount = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.EntryId, unique: true);
            
            CreateTable(
                "dbo.Attachments",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        AttachmentEmailId = c.Int(nullable: false),
                        FileName = c.String(maxLength: 4000),
                        ItemId = c.String(maxLength: 4000),
                        Location = c.String(maxLength: 4000),
                        FilePath = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.AttachmentEmails", t => t.AttachmentEmailId, cascadeDelete: true)
                .Index(t => t.AttachmentEmailId);
            
            AddColumn("dbo.UnClassifiedEmailsTables", "TimeStamp", c => c.DateTime(nullable: false));
            AddColumn("dbo.UnClassifiedEmailsTables", "FolderId", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.Attachments", "AttachmentEmailId", "dbo.AttachmentEmails");
            DropIndex("dbo.Attachments", new[] { "AttachmentEmailId" });
            DropIndex("dbo.AttachmentEmails", new[] { "EntryId" });
            DropColumn("dbo.UnClassifiedEmailsTables", "FolderId");
            DropColumn("dbo.UnClassifiedEmailsTables", "TimeStamp");
            DropTable("dbo.Attachments");
            DropTable("dbo.AttachmentEmails");
        }
    }
}
