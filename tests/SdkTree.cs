using System.Collections.Generic;
using System.IO;
using SyriZo.Helper;
using SyriZo.Models;

namespace Backend.Tests
{
    /// <summary>
    /// A signed-in user and a classification tree stored locally, as sign-in and sync leave them:
    /// Acme / Client / Matter (10, task 100 "Draft" with sub-task 1000 "Review") and Acme / Client / Matter Extra (11);
    /// group Empty has a client without matters. Old tree: path nodes acme (1) / client (2) / matter (10).
    /// </summary>
    internal static class SdkTree
    {
        public static string Primary => Path.Combine(TestEnvironment.Root, "Primary");
        public static string Secondary => Path.Combine(TestEnvironment.Root, "Secondary");
        public static string MatterPath => Path.Combine("Acme", "Client", "Matter");

        /// <summary>A new database with a signed-in user; the primary base path is the default.</summary>
        public static void SignIn(string secondaryPath = null)
        {
            TestEnvironment.NewDatabase();
            using (var db = new DataServiceHelper().GetDBConnection())
            {
                db.User.Add(new UserDetails { UserId = 5, UserEmail = "ann@velveza.example", Token = "t0ken", Origin = "127.0.0.1", DropBoxPath = Primary, SecondaryPath = secondaryPath, IsPrimaryPathDefault = true });
                db.SaveChanges();
            }
        }

        public static void Seed()
        {
            using (var db = new DataServiceHelper().GetDBConnection())
            {
                var draft = new MatterTask { MatterTaskId = 100, MatterTaskName = "Draft", MatterSubTasks = new List<MatterSubTask> { new MatterSubTask { MatterSubTaskId = 1000, MatterSubTaskName = "Review" } } };
                var matters = new List<L3> { new L3 { MatterId = 10, MatterName = "Matter", MatterTasks = new List<MatterTask> { draft } }, new L3 { MatterId = 11, MatterName = "Matter Extra" } };
                db.L1.Add(new L1 { GroupId = 1, GroupName = "Acme", L2s = new List<L2> { new L2 { ClientId = 2, ClientName = "Client", L3s = matters } } });
                db.L1.Add(new L1 { GroupId = 3, GroupName = "Empty", L2s = new List<L2> { new L2 { ClientId = 4, ClientName = "None" } } });
                db.L3Path.Add(new L3Path { MatterId = 10, MatterPath = MatterPath });
                db.L3Path.Add(new L3Path { MatterId = 11, MatterPath = MatterPath + " Extra" });
                db.PathNode.AddRange(new[] {
                    new PathNode { Id = 1, LevelIndex = 0, LevelText = "acme", ServerId = 1 },
                    new PathNode { Id = 2, LevelIndex = 1, ParentId = 1, LevelText = "client", ServerId = 2 },
                    new PathNode { Id = 3, LevelIndex = 2, ParentId = 2, LevelText = "matter", ServerId = 10, IsTerminal = true } });
                db.TerminalNode.Add(new TerminalNode { NLevelId = 3, LevelIndex = 2, ServerId = 10, TerminalFullPath = MatterPath.ToLower() });
                db.SaveChanges();
            }
        }
    }
}
