namespace SyriZo.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class IdleTime_AddedToUserDetails : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(IdleTime_AddedToUserDetails));
        
        string IMigrationMetadata.Id
        {
            get { return "201905131353228_IdleTime_AddedToUserDetails"; }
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
