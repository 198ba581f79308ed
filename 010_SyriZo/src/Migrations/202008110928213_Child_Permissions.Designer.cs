namespace SyriZo.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class Child_Permissions : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Child_Permissions));
        
        string IMigrationMetadata.Id
        {
            get { return "202008110928213_Child_Permissions"; }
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
