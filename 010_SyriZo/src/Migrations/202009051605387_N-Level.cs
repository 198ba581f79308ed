/*
 * Adds the PathNodes and TerminalNodes tables, gives the email and meeting classification tables a
 * required TerminalNodeId column, and resets UpdatedOn in every TORRIDORTables row. Down removes
 * the indexes, columns and tables but leaves UpdatedOn as Up set it.
 */
namespace SyriZo.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class NLevel : DbMigration
    {
        public override void Up()
        {
            // PathNodes gets only a primary key: ParentId and ServerId carry no foreign key or
            // index here, and Level is its only nullable int.
            CreateTable(
                "dbo.PathNodes",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        ParentId = c.Int(nullable: false),
                        ServerId = c.Int(nullable: false),
                        Value = c.String(maxLength: 4000),
                        Level = c.Int(),
                        Red = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // Each unique index lets a given NLevelId, ServerId or TerminalFullPath value appear
            // in at most one row.
            CreateTable(
                "dbo.TerminalNodes",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        NLevelId = c.Int(nullable: false),
                        ServerId = c.Int(nullable: false),
                        ProductId = c.Int(nullable: false),
                        TerminalFullPath = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => t.NLevelId, unique: true)
                .Index(t => t.ServerId, unique: true)
                .Index(t => t.TerminalFullPath, unique: true);
            
            // Both new columns are not nullable and have no foreign key to TerminalNodes.
            AddColumn("dbo.EmailClassificationTables", "TerminalNodeId", c => c.Int(nullable: false));
            AddColumn("dbo.MeetingClassificationTables", "TerminalNodeId", c => c.Int(nullable: false));

            //Updating the Time stamp to get the new classification details
            Sql("UPDATE TORRIDORTables SET UpdatedOn = '1970-01-01 00:00:01'");

        }
        
        public override void Down()
        {
            // The three unique indexes are dropped before the TerminalNodes table that holds them.
            DropIndex("dbo.TerminalNodes", new[] { "TerminalFullPath" });
            DropIndex("dbo.TerminalNodes", new[] { "ServerId" });
            DropIndex("dbo.TerminalNodes", new[] { "NLevelId" });
            DropColumn("dbo.MeetingClassificationTables", "TerminalNodeId");
            DropColumn("dbo.EmailClassificationTables", "TerminalNodeId");
            DropTable("dbo.TerminalNodes");
            DropTable("dbo.PathNodes");
        }
    }
}
