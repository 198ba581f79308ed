/*
 * Adds a dbo.TogglePlugins table of three required integer columns keyed by PluginName, and
 * removes it on rollback.
 */
namespace SyriZo.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class TogglePlugins : DbMigration
    {
        public override void Up()
        {
            // Because PluginName is the primary key, the table holds at most one row per plugin
            // value.
            CreateTable(
                "dbo.TogglePlugins",
                c => new
                    {
                        PluginName = c.Int(nullable: false),
                        PluginMode = c.Int(nullable: false),
                        PluginIPAddress = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.PluginName);
            
        }
        
        public override void Down()
        {
            // Dropping the table discards every row stored in it.
            DropTable("dbo.TogglePlugins");
        }
    }
}
