namespace SyriZo.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class LastGCMTSSync_In_UserDetails : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(LastGCMTSSync_In_UserDetails));

        string IMigrationMetadata.Id
        {
            get { return "202105301233384_LastGCMTSSync_In_UserDetails"; }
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
            AddColumn("dbo.UserDetails", "LastGCMTSSync", c => c.Long(nullable: false, defaultValue: 0));
        }
        
        public override void Down()
        {
            DropColumn("dbo.UserDetails", "LastGCMTSSync");
        }
    }
}
