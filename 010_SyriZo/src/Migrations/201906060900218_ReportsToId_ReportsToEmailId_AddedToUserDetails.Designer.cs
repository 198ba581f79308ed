namespace SyriZo.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class ReportsToId_ReportsToEmailId_AddedToUserDetails : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(ReportsToId_ReportsToEmailId_AddedToUserDetails));
        
        string IMigrationMetadata.Id
        {
            get { return "201906060900218_ReportsToId_ReportsToEmailId_AddedToUserDetails"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
