using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.IO;
using System.Linq;
using System.Reflection;

namespace SyriZo.Models
{
    /// <summary>
    /// EF6 on SQLite for TORRIDORClassificationContext, set up in code.
    /// </summary>
    public class TORRIDORDbConfiguration : DbConfiguration
    {
        public TORRIDORDbConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
            SetProviderFactoryResolver(new SQLiteProviderFactoryResolver());
            SetDefaultConnectionFactory(new SQLiteConnectionFactory());
            SetDatabaseInitializer(new SchemaInitializer());
        }

        private class SQLiteProviderFactoryResolver : IDbProviderFactoryResolver
        {
            public DbProviderFactory ResolveProviderFactory(DbConnection connection)
            {
                return connection is EntityConnection ? (DbProviderFactory)EntityProviderFactory.Instance : SQLiteFactory.Instance;
            }
        }

        private class SQLiteConnectionFactory : IDbConnectionFactory
        {
            public DbConnection CreateConnection(string nameOrConnectionString)
            {
                Directory.CreateDirectory(Constants.TORRIDORDataDirectory);
                // The served SQLite build has no encryption extension (SEE): the password is not applied.
                var builder = new SQLiteConnectionStringBuilder(nameOrConnectionString);
                builder.Remove("Password");
                return new SQLiteConnection(builder.ConnectionString);
            }
        }

        /// <summary>
        /// EF6's SQLite provider runs no migrations: a database gets the tables of Schema.sql that it lacks,
        /// then the seed of the migrations' Configuration.
        /// </summary>
        private class SchemaInitializer : IDatabaseInitializer<TORRIDORClassificationContext>
        {
            public void InitializeDatabase(TORRIDORClassificationContext context)
            {
                using (var stream = typeof(TORRIDORDbConfiguration).Assembly.GetManifestResourceStream("SyriZo.Schema.sql"))
                using (var reader = new StreamReader(stream))
                {
                    foreach (var statement in reader.ReadToEnd().Split(';').Select(s => s.Trim()).Where(s => s.Length > 0))
                    {
                        context.Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction, statement);
                    }
                }
                typeof(Migrations.Configuration).GetMethod("Seed", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(new Migrations.Configuration(), new object[] { context });
                context.SaveChanges();
            }
        }
    }
}
