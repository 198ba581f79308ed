namespace SyriZo.Migrations
{
    using SyriZo.Models;
    using System.Data.Entity;
    using System.Data.Entity.Migrations;

    internal sealed class Configuration : DbMigrationsConfiguration<SyriZo.Models.TORRIDORClassificationContext>
    {
        public Configuration()
        {
            AutomaticMigrationsEnabled = true;
            ContextKey = "SyriZo.Models.TORRIDORClassificationContext";
        }

        protected override void Seed(SyriZo.Models.TORRIDORClassificationContext context)
        {
            if (context.TogglePlugin != null && context.TogglePlugin?.Find(1) != null)
            {
                foreach (TogglePlugin o in context.TogglePlugin)
                {
                    if (1 == o.PluginName)
                    {
                        context.PluginIntegration.Add(new PluginIntegration() { AppId = 111112, AppName = Constants.ApplicationIds.Excel.ToString(), PluginStatus = (o.PluginStatus == 1) ? true : false });
                    }
                    else if (2 == o.PluginName)
                    {
                        context.PluginIntegration.Add(new PluginIntegration() { AppId = 111114, AppName = Constants.ApplicationIds.Outlook.ToString(), PluginStatus = (o.PluginStatus == 1) ? true : false });
                    }
                    else if (3 == o.PluginName)
                    {
                        context.PluginIntegration.Add(new PluginIntegration() { AppId = 111113, AppName = Constants.ApplicationIds.Powerpoint.ToString(), PluginStatus = (o.PluginStatus == 1) ? true : false });
                    }
                    else if (4 == o.PluginName)
                    {
                        context.PluginIntegration.Add(new PluginIntegration() { AppId = 111111, AppName = Constants.ApplicationIds.Word.ToString(), PluginStatus = (o.PluginStatus == 1) ? true : false });
                    }
                    else if (5 == o.PluginName)
                    {
                        context.PluginIntegration.Add(new PluginIntegration() { AppId = 111115, AppName = Constants.ApplicationIds.AdobeAcrobatProDC.ToString(), PluginStatus = (o.PluginStatus == 1) ? true : false });
                    }
                }
                context.TogglePlugin.RemoveRange(context.TogglePlugin);
            }
            else
            {
                if (context.PluginIntegration.Find(1) == null)
                {
                    context.PluginIntegration.Add(new PluginIntegration() { AppId = 111111, AppName = Constants.ApplicationIds.Word.ToString(), PluginStatus = false });
                }

                if (context.PluginIntegration.Find(2) == null)
                {
                    context.PluginIntegration.Add(new PluginIntegration() { AppId = 111112, AppName = Constants.ApplicationIds.Excel.ToString(), PluginStatus = false });
                }

                if (context.PluginIntegration.Find(3) == null)
                {
                    context.PluginIntegration.Add(new PluginIntegration() { AppId = 111113, AppName = Constants.ApplicationIds.Powerpoint.ToString(), PluginStatus = false });
                }

                if (context.PluginIntegration.Find(4) == null)
                {
                    context.PluginIntegration.Add(new PluginIntegration() { AppId = 111114, AppName = Constants.ApplicationIds.Outlook.ToString(), PluginStatus = false });
                }

                if (context.PluginIntegration.Find(5) == null)
                {
                    context.PluginIntegration.Add(new PluginIntegration() { AppId = 111115, AppName = Constants.ApplicationIds.AdobeAcrobatProDC.ToString(), PluginStatus = false });
                }
            }
        }
    }
}
