using System.IO;
using System.Linq;
using SyriZo;
using SyriZo.Helper;
using Xunit;

namespace Backend.Tests
{
    public class SyriZoDatabaseTests
    {
        [Fact]
        public void NewDatabaseGetsSchemaAndSeededPlugins()
        {
            File.Delete(TestEnvironment.DatabasePath);
            Assert.StartsWith(TestEnvironment.Root, Constants.TORRIDORDataDirectory);
            using (var context = new DataServiceHelper().GetDBConnection())
            {
                context.Database.Initialize(true);
                var plugins = context.PluginIntegration.OrderBy(p => p.AppId).ToList();
                Assert.Equal(new[] { "Word", "Excel", "Powerpoint", "Outlook", "AdobeAcrobatProDC" }, plugins.Select(p => p.AppName));
                Assert.All(plugins, p => Assert.False(p.PluginStatus));
                Assert.Empty(context.User);
            }
        }

        [Fact]
        public void OldTogglePluginRowsAreConverted()
        {
            TestEnvironment.NewDatabase();
            using (var context = new DataServiceHelper().GetDBConnection())
            {
                context.Database.ExecuteSqlCommand("DELETE FROM PluginIntegrations; INSERT INTO TogglePlugins (PluginName, PluginStatus) VALUES (1, 1), (4, 0);");
                context.Database.Initialize(true);
            }
            using (var context = new DataServiceHelper().GetDBConnection())
            {
                Assert.Empty(context.TogglePlugin);
                var plugins = context.PluginIntegration.OrderBy(p => p.AppId).ToList();
                Assert.Equal(new[] { 111111, 111112 }, plugins.Select(p => p.AppId));
                Assert.False(plugins[0].PluginStatus);
                Assert.True(plugins[1].PluginStatus);
            }
        }
    }
}
