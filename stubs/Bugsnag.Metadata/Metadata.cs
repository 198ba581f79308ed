// Stand-in for Bugsnag.Metadata of the older Bugsnag .NET notifier (tabs of extra data, AddToTab), which the served Bugsnag 3.1.0 lacks.
using System.Collections.Generic;

namespace Bugsnag
{
    /// <summary>
    /// Tabs of extra data sent with an error report.
    /// </summary>
    public class Metadata : Dictionary<string, object>
    {
        public void AddToTab(string tabName, object value)
        {
            this[tabName] = value;
        }
    }
}
