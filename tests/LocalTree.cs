using System;
using System.Collections.Generic;
using System.IO;
using SyriZo;
using SyriZo.Helper;
using SyriZo.Models;

namespace Backend.Tests
{
    /// <summary>
    /// A signed-in user without the server: a fresh database with the user (default path: a new folder with the
    /// matters' folders) and the local classification tree Acme > Contoso > Audit (301) and Tax (302).
    /// </summary>
    internal static class LocalTree
    {
        public const int Audit = 301, Tax = 302;

        /// <summary>Signs the user in locally; returns the user's default path.</summary>
        public static string SignIn()
        {
            TestEnvironment.NewDatabase();
            var basePath = Path.Combine(TestEnvironment.Root, "documents-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            using (var context = new DataServiceHelper().GetDBConnection())
            {
                context.User.Add(new UserDetails { UserEmail = "user@example.com", Token = "token", Origin = "localhost", DropBoxPath = basePath, IsPrimaryPathDefault = true });
                var matters = new List<L3> { new L3 { MatterId = Audit, MatterName = "Audit" }, new L3 { MatterId = Tax, MatterName = "Tax" } };
                context.L1.Add(new L1 { GroupId = 101, GroupName = "Acme", L2s = new List<L2> { new L2 { ClientId = 201, ClientName = "Contoso", L3s = matters } } });
                foreach (var matter in matters)
                {
                    context.L3Path.Add(new L3Path { MatterId = matter.MatterId, MatterPath = Path.Combine("Acme", "Contoso", matter.MatterName) });
                    Directory.CreateDirectory(Path.Combine(basePath, "Acme", "Contoso", matter.MatterName));
                }
                context.SaveChanges();
            }
            AssignedMattersClass.AssignedMattersList = null;
            return basePath;
        }

        /// <summary>The folder where the add-ins file documents of the matter.</summary>
        public static string Folder(string basePath, string matter) => Path.Combine(basePath, "Acme", "Contoso", matter);
    }
}
