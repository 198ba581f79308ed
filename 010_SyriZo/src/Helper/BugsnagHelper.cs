using System;
using System.Configuration;
using System.Threading.Tasks;
using Serilog;
using SyriZo.Helper;

namespace SyriZo
{
    /// <summary>
    /// Reports errors to Bugsnag when the user's permission allows it and an API key is configured (appSettings BugsnagApiKey).
    /// </summary>
    public static class BugsnagHelper
    {
        public static Task NotifyAsync(Exception exception, Bugsnag.Metadata metadata = null)
        {
            return NotifyAsync(exception, metadata, Bugsnag.Severity.Error);
        }

        public static Task NotifyAsync(Exception exception, Bugsnag.Severity severity)
        {
            return NotifyAsync(exception, null, severity);
        }

        private static Task NotifyAsync(Exception exception, Bugsnag.Metadata metadata, Bugsnag.Severity severity)
        {
            return Task.Run(() =>
            {
                try
                {
                    Log.Error(exception, "Error report (" + severity + "): " + string.Join("; ", metadata ?? new Bugsnag.Metadata()));
                    var apiKey = ConfigurationManager.AppSettings["BugsnagApiKey"];
                    if (string.IsNullOrEmpty(apiKey) || !DataServiceHelper.GetDataService().GetBugsnagReportingPermission())
                    {
                        return;
                    }
                    var client = new Bugsnag.Client(new Bugsnag.Configuration(apiKey));
                    client.Notify(exception, severity, (report) =>
                    {
                        foreach (var tab in metadata ?? new Bugsnag.Metadata())
                        {
                            report.Event.Metadata.Add(tab.Key, tab.Value);
                        }
                    });
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "BugsnagHelper.NotifyAsync");
                }
            });
        }
    }
}
