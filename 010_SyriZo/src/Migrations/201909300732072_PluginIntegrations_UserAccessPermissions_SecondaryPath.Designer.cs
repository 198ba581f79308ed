namespace SyriZo.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class PluginIntegrations_UserAccessPermissions_SecondaryPath : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(PluginIntegrations_UserAccessPermissions_SecondaryPath));
        
        string IMigrationMetadata.Id
        {
            get { return "201909300732072_PluginIntegrations_UserAccessPermissions_SecondaryPath"; }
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
