/*
 * An Entity Framework 6 code-first migration. Up builds a five-level chain of tables, L1 to L2 to
 * L3 to MatterTasks to MatterSubTasks. Each child table holds a nullable foreign key to its
 * parent, with an index on that key. Up also creates an L3Path table with no foreign key and adds
 * nullable TaskId and SubTaskId columns to two existing tables. Down undoes all of this by
 * removing constraints first, then indexes, columns and tables.
 */
namespace SyriZo.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Task_SubTask_Integration : DbMigration
    {
        /// <summary>
        /// No key column is declared as an identity, so inserts must supply GroupId, ClientId,
        /// MatterId, MatterTaskId and MatterSubTaskId themselves.
        /// </summary>
        public override void Up()
        {
            // The tables are created parent-first because each later ForeignKey names a table that
            // must already exist.
            CreateTable(
                "dbo.L1",
                c => new
                    {
                        GroupId = c.Int(nullable: false),
                        GroupDescr = c.String(maxLength: 4000),
                        GroupPath = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.GroupId);
            
            // L1_GroupId is nullable, so a client row may have no group. Deleting an L1 row that
            // is still referenced fails, since no cascade is requested.
            CreateTable(
                "dbo.L2",
                c => new
                    {
                        ClientId = c.Int(nullable: false),
                        ClientDescr = c.String(maxLength: 4000),
                        L1_GroupId = c.Int(),
                    })
                .PrimaryKey(t => t.ClientId)
                .ForeignKey("dbo.L1", t => t.L1_GroupId)
                .Index(t => t.L1_GroupId);
            
            CreateTable(
                "dbo.L3",
                c => new
                    {
                        MatterId = c.Int(nullable: false),
                        MatterDescr = c.String(maxLength: 4000),
                        L2_ClientId = c.Int(),
                    })
                .PrimaryKey(t => t.MatterId)
                .ForeignKey("dbo.L2", t => t.L2_ClientId)
                .Index(t => t.L2_ClientId);
            
            CreateTable(
                "dbo.MatterTasks",
                c => new
                    {
                        MatterTaskId = c.Int(nullable: false),
                        MatterTaskDescr = c.String(maxLength: 4000),
                        L3_MatterId = c.Int(),
                    })
                .PrimaryKey(t => t.MatterTaskId)
                .ForeignKey("dbo.L3", t => t.L3_MatterId)
                .Index(t => t.L3_MatterId);
            
            CreateTable(
                "dbo.MatterSubTasks",
                c => new
                    {
                        MatterSubTaskId = c.Int(nullable: false),
                        MatterSubTaskDescr = c.String(maxLength: 4000),
                        MatterTask_MatterTaskId = c.Int(),
                    })
                .PrimaryKey(t => t.MatterSubTaskId)
                .ForeignKey("dbo.MatterTasks", t => t.MatterTask_MatterTaskId)
                .Index(t => t.MatterTask_MatterTaskId);
            
            // MatterId here is only a primary key and is not linked to L3. The unique index
            // rejects two rows with the same MatterPath.
            CreateTable(
                "dbo.L3Path",
                c => new
                    {
                        MatterId = c.Int(nullable: false),
                        MatterPath = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.MatterId)
                .Index(t => t.MatterPath, unique: true);
            
            // Existing rows get null in these columns, and no foreign key ties them to MatterTasks
            // or MatterSubTasks.
            AddColumn("dbo.AutoClassifyGCMs", "TaskId", c => c.Int());
            AddColumn("dbo.AutoClassifyGCMs", "SubTaskId", c => c.Int());
            AddColumn("dbo.RecentLogItems", "TaskId", c => c.Int());
            AddColumn("dbo.RecentLogItems", "SubTaskId", c => c.Int());
        }
        
        public override void Down()
        {
            // Foreign keys go first because a referenced table cannot be dropped while a
            // constraint still points at it.
            DropForeignKey("dbo.L2", "L1_GroupId", "dbo.L1");
            DropForeignKey("dbo.L3", "L2_ClientId", "dbo.L2");
            DropForeignKey("dbo.MatterTasks", "L3_MatterId", "dbo.L3");
            DropForeignKey("dbo.MatterSubTasks", "MatterTask_MatterTaskId", "dbo.MatterTasks");
            DropIndex("dbo.L3Path", new[] { "MatterPath" });
            DropIndex("dbo.MatterSubTasks", new[] { "MatterTask_MatterTaskId" });
            DropIndex("dbo.MatterTasks", new[] { "L3_MatterId" });
            DropIndex("dbo.L3", new[] { "L2_ClientId" });
            DropIndex("dbo.L2", new[] { "L1_GroupId" });
            DropColumn("dbo.RecentLogItems", "SubTaskId");
            DropColumn("dbo.RecentLogItems", "TaskId");
            DropColumn("dbo.AutoClassifyGCMs", "SubTaskId");
            DropColumn("dbo.AutoClassifyGCMs", "TaskId");
            // Tables are dropped child-before-parent, the reverse of their creation order in Up.
            DropTable("dbo.L3Path");
            DropTable("dbo.MatterSubTasks");
            DropTable("dbo.MatterTasks");
            DropTable("dbo.L3");
            DropTable("dbo.L2");
            DropTable("dbo.L1");
        }
    }
}
