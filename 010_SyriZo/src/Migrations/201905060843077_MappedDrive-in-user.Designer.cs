namespace SyriZo.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class MappedDriveinuser : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(MappedDriveinuser));
        
        string IMigrationMetadata.Id
        {
            get { return "201905060843077_MappedDrive-in-user"; }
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
