// Stand-in for ExtensionBlocks (Eric Zimmerman's shell-item library): Utils.GetFolderNameFromGuid,
// the name of a Windows known folder or shell namespace item from its GUID.
using System;
using System.Collections.Generic;

namespace ExtensionBlocks
{
    public static class Utils
    {
        private static readonly Dictionary<string, string> Folders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["20D04FE0-3AEA-1069-A2D8-08002B30309D"] = "My Computer",
            ["59031A47-3F72-44A7-89C5-5595FE6B30EE"] = "Users Files",
            ["450D8FBA-AD25-11D0-98A8-0800361B1103"] = "My Documents",
            ["208D2C60-3AEA-1069-A2D7-08002B30309D"] = "My Network Places",
            ["645FF040-5081-101B-9F08-00AA002F954E"] = "Recycle Bin",
            ["679F85CB-0220-4080-B29B-5540CC05AAB6"] = "Quick Access",
            ["031E4825-7B94-4DC3-B131-E946B44C8DD5"] = "Libraries",
            ["FDD39AD0-238F-46AF-ADB4-6C85480369C7"] = "Documents",
            ["B4BFCC3A-DB2C-424C-B029-7FE99A87C641"] = "Desktop",
            ["374DE290-123F-4565-9164-39C4925E467B"] = "Downloads",
            ["33E28130-4E1E-4676-835A-98395C3BC3BB"] = "Pictures",
            ["4BD8D571-6D19-48D3-BE97-422220080E43"] = "Music",
            ["18989B1D-99B5-455B-841C-AB7C74E4DDFC"] = "Videos",
            ["5E6C858F-0E22-4760-9AFE-EA3317B67173"] = "Profile",
            ["AE50C081-EBD2-438A-8655-8A092E34987A"] = "Recent",
            ["1777F761-68AD-4D8A-87BD-30B759FA33DD"] = "Favorites",
            ["3EB685DB-65F9-4CF6-A03A-E3EF65729F3D"] = "RoamingAppData",
            ["F1B32785-6FBA-4FCF-9D55-7B8E7F157091"] = "LocalAppData",
            ["62AB5D82-FDC1-4DC3-A9DD-070D1D495D97"] = "ProgramData",
            ["905E63B6-C1BF-494E-B29C-65B732D3D21A"] = "ProgramFiles",
            ["F38BF404-1D43-42F2-9305-67DE0B28FC23"] = "Windows",
            ["1AC14E77-02E7-4E5D-B744-2EB1AE5198B7"] = "System",
            ["A52BBA46-E9E1-435F-B3D9-28DAA648C0F6"] = "OneDrive",
            ["DFDF76A2-C82A-4D63-906A-5644AC457385"] = "Public",
        };

        public static string GetFolderNameFromGuid(string guid)
        {
            return Folders.TryGetValue(guid.Trim('{', '}'), out var name) ? name : $"Unmapped GUID: {guid}";
        }
    }
}
