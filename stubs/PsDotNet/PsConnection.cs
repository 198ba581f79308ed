// Stand-in for PsDotNet (a Photoshop automation library): PsConnection, its licence check and the
// connection to a running Photoshop. It holds no valid licence key, so every key is refused and
// the Photoshop lookups that need a licence throw.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace PsDotNet
{
    public enum EPsVersion
    {
        CS6,
        CC2018,
        CC2019,
        CC2020,
        CC2021,
        CC2022
    }

    public static class PsConnection
    {
        private static readonly string[] ValidKeys = new string[0];
        private static bool licensed;

        public static bool RegisterLicense(string key)
        {
            licensed = ValidKeys.Contains(key);
            return licensed;
        }

        public static bool IsPhotoshopRunning => Process.GetProcessesByName("photoshop").Length > 0;

        public static IEnumerable<EPsVersion> InstalledVersions
        {
            get
            {
                CheckLicense();
                return new EPsVersion[0];
            }
        }

        public static PsApplication StartAndConnect(EPsVersion version)
        {
            CheckLicense();
            return new PsApplication(version);
        }

        private static void CheckLicense()
        {
            if (!licensed)
                throw new InvalidOperationException("PsDotNet: no valid licence key registered");
        }
    }

    public class PsApplication
    {
        private readonly EPsVersion version;

        public PsApplication(EPsVersion version)
        {
            this.version = version;
        }

        public PsDocument ActiveDocument { get; private set; }

        public void Connect()
        {
            throw new COMException("Photoshop " + version + " is not registered with COM on this machine");
        }
    }

    public class PsDocument
    {
        public string FullName { get; set; }
    }
}
