namespace SyriZo.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class Task_SubTask_Integration : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Task_SubTask_Integration));
        
        string IMigrationMetadata.Id
        {
            get { return "202105170615097_Task_SubTask_Integration"; }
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
