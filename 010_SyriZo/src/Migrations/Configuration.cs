/*
 * Sets up Entity Framework 6 migrations for TORRIDORClassificationContext and seeds the
 * PluginIntegration table. Seed takes one of two paths. When a TogglePlugin row with key 1 exists,
 * every TogglePlugin row is converted into a PluginIntegration row and all TogglePlugin rows are
 * then removed. Otherwise, each PluginIntegration row missing for keys 1 to 5 is added as
 * disabled.
 */
namespace SyriZo.Migrations
{
    using SyriZo.Models;
    using System.Data.Entity;
    using System.Data.Entity.Migrations;

    internal sealed class Configuration : DbMigrationsConfiguration<SyriZo.Models.TORRIDORClassificationContext>
    {
        public Configuration()
        {
            // Lets EF bring the schema up to the model without an explicit migration class for
            // each change.
            AutomaticMigrationsEnabled = true;
            // EF reads and writes migration history rows under this key, so a different value
            // would not find the rows already recorded.
            ContextKey = "SyriZo.Models.TORRIDORClassificationContext";
        }

        protected override void Seed(SyriZo.Models.TORRIDORClassificationContext context)
        {
            // Find looks up primary key value 1. The conversion path runs only when that row
            // exists, yet it then converts every TogglePlugin row.
            if (context.TogglePlugin != null && context.TogglePlugin?.Find(1) != null)
            {
                foreach (TogglePlugin togglePlugin in context.TogglePlugin)
                {
                    // PluginName codes map as 1 Excel, 2 Outlook, 3 Powerpoint, 4 Word and 5
                    // AdobeAcrobatProDC, and other codes add nothing. A PluginStatus of 1 becomes
                    // true and any other value false.
                    if (1 == togglePlugin.PluginName)
                    {
                        context.PluginIntegration.Add(new PluginIntegration() { AppId = (int)Constants.ApplicationIds.Excel, AppName = Constants.ApplicationIds.Excel.ToString(), PluginStatus = togglePlugin.PluginStatus == 1 });
                    }
                    else if (2 == togglePlugin.PluginName)
                    {
                        context.PluginIntegration.Add(new PluginIntegration() { AppId = (int)Constants.ApplicationIds.Outlook, AppName = Constants.ApplicationIds.Outlook.ToString(), PluginStatus = togglePlugin.PluginStatus == 1 });
                    }
                    else if (3 == togglePlugin.PluginName)
                    {
                        context.PluginIntegration.Add(new PluginIntegration() { AppId = (int)Constants.ApplicationIds.Powerpoint, AppName = Constants.ApplicationIds.Powerpoint.ToString(), PluginStatus = togglePlugin.PluginStatus == 1 });
                    }
                    else if (4 == togglePlugin.PluginName)
                    {
                        context.PluginIntegration.Add(new PluginIntegration() { AppId = (int)Constants.ApplicationIds.Word, AppName = Constants.ApplicationIds.Word.ToString(), PluginStatus = togglePlugin.PluginStatus == 1 });
                    }
                    else if (5 == togglePlugin.PluginName)
                    {
                        context.PluginIntegration.Add(new PluginIntegration() { AppId = (int)Constants.ApplicationIds.AdobeAcrobatProDC, AppName = Constants.ApplicationIds.AdobeAcrobatProDC.ToString(), PluginStatus = togglePlugin.PluginStatus == 1 });
                    }
                }
                // Marks all TogglePlugin rows deleted after conversion, so once this is saved a
                // later Seed fails the Find(1) check and takes the else path.
                context.TogglePlugin.RemoveRange(context.TogglePlugin);
            }
            else
            {
                // Each Find tests one primary key value and adds a row with PluginStatus false
                // only when that key is absent.
                if (context.PluginIntegration.Find(1) == null)
                {
                    context.PluginIntegration.Add(new PluginIntegration() { AppId = (int)Constants.ApplicationIds.Word, AppName = Constants.ApplicationIds.Word.ToString(), PluginStatus = false });
                }

                if (context.PluginIntegration.Find(2) == null)
                {
                    context.PluginIntegration.Add(new PluginIntegration() { AppId = (int)Constants.ApplicationIds.Excel, AppName = Constants.ApplicationIds.Excel.ToString(), PluginStatus = false });
                }

                if (context.PluginIntegration.Find(3) == null)
                {
                    context.PluginIntegration.Add(new PluginIntegration() { AppId = (int)Constants.ApplicationIds.Powerpoint, AppName = Constants.ApplicationIds.Powerpoint.ToString(), PluginStatus = false });
                }

                if (context.PluginIntegration.Find(4) == null)
                {
                    context.PluginIntegration.Add(new PluginIntegration() { AppId = (int)Constants.ApplicationIds.Outlook, AppName = Constants.ApplicationIds.Outlook.ToString(), PluginStatus = false });
                }

                if (context.PluginIntegration.Find(5) == null)
                {
                    context.PluginIntegration.Add(new PluginIntegration() { AppId = (int)Constants.ApplicationIds.AdobeAcrobatProDC, AppName = Constants.ApplicationIds.AdobeAcrobatProDC.ToString(), PluginStatus = false });
                }
            }
        }
    }
}
