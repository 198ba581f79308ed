// Stand-in for Serilog.Sinks.SQLite (not served): WriteTo.SQLite(...) writes log events in batches
// into a table of an SQLite file through System.Data.SQLite.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Debugging;
using Serilog.Events;
using Serilog.Formatting.Json;

// In the global namespace: the callers import Serilog (004, 005, 008) or only Serilog.Events (007),
// and extension methods of the global namespace are found from every file.
public static class SQLiteLoggerConfigurationExtensions
{
    public static LoggerConfiguration SQLite(this LoggerSinkConfiguration loggerConfiguration, string sqliteDbPath, string encryptionKey = null,
        string tableName = "Logs", LogEventLevel restrictedToMinimumLevel = LogEventLevel.Verbose, IFormatProvider formatProvider = null,
        bool storeTimestampInUtc = false, TimeSpan? retentionPeriod = null, TimeSpan? retentionCheckInterval = null,
        LoggingLevelSwitch levelSwitch = null, uint batchSize = 100, uint maxDatabaseSize = 10, bool rollOver = true)
    {
        // encryptionKey is accepted and ignored: the SQLite library served here has no encryption.
        var sink = new Serilog.Sinks.SQLite.SQLiteSink(Path.GetFullPath(sqliteDbPath), tableName, formatProvider, storeTimestampInUtc,
            retentionPeriod, retentionCheckInterval ?? TimeSpan.FromHours(1), (int)Math.Max(1, batchSize), maxDatabaseSize * 1024L * 1024L, rollOver);
        return loggerConfiguration.Sink(sink, restrictedToMinimumLevel, levelSwitch);
    }
}

namespace Serilog.Sinks.SQLite
{
    internal sealed class SQLiteSink : ILogEventSink, IDisposable
    {
        private readonly string path, table;
        private readonly IFormatProvider formatProvider;
        private readonly bool utc, rollOver;
        private readonly TimeSpan? retention;
        private readonly TimeSpan retentionCheck;
        private readonly int batchSize;
        private readonly long maxBytes;
        private readonly List<LogEvent> queue = new List<LogEvent>();
        private readonly object writing = new object();
        private readonly Timer timer;
        private DateTime lastRetentionCheck = DateTime.MinValue;

        public SQLiteSink(string path, string table, IFormatProvider formatProvider, bool utc, TimeSpan? retention, TimeSpan retentionCheck, int batchSize, long maxBytes, bool rollOver)
        {
            this.path = path; this.table = table; this.formatProvider = formatProvider; this.utc = utc; this.retention = retention;
            this.retentionCheck = retentionCheck; this.batchSize = batchSize; this.maxBytes = maxBytes; this.rollOver = rollOver;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            Execute(CreateTable);
            timer = new Timer(_ => Flush(), null, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(1));
        }

        public void Emit(LogEvent logEvent)
        {
            bool full;
            lock (queue) { queue.Add(logEvent); full = queue.Count >= batchSize; }
            if (full) Flush();
        }

        public void Dispose()
        {
            timer.Dispose();
            Flush();
        }

        private void Flush()
        {
            lock (writing)
            {
                LogEvent[] events;
                lock (queue) { events = queue.ToArray(); queue.Clear(); }
                if (events.Length == 0) return;
                try { Write(events); }
                catch (Exception e) { SelfLog.WriteLine("SQLite sink: {0}", e); }
            }
        }

        private void Write(LogEvent[] events)
        {
            if (File.Exists(path) && new FileInfo(path).Length > maxBytes)
            {
                if (rollOver) File.Move(path, Path.Combine(Path.GetDirectoryName(path), $"{Path.GetFileNameWithoutExtension(path)}-{DateTime.Now:yyyyMMdd_HHmmss_fff}{Path.GetExtension(path)}"));
                Execute(rollOver ? CreateTable : $"DELETE FROM [{table}]");
            }
            using (var connection = Open())
            using (var transaction = connection.BeginTransaction())
            {
                foreach (var e in events)
                {
                    using (var command = new SQLiteCommand($"INSERT INTO [{table}] (Timestamp, Level, Exception, RenderedMessage, Properties) VALUES (@t, @l, @e, @m, @p)", connection, transaction))
                    {
                        var properties = new StringWriter();
                        new JsonValueFormatter().Format(new StructureValue(e.Properties.Select(p => new LogEventProperty(p.Key, p.Value))), properties);
                        command.Parameters.AddWithValue("@t", (utc ? e.Timestamp.UtcDateTime : e.Timestamp.LocalDateTime).ToString("yyyy-MM-ddTHH:mm:ss.fff"));
                        command.Parameters.AddWithValue("@l", e.Level.ToString());
                        command.Parameters.AddWithValue("@e", e.Exception?.ToString() ?? "");
                        command.Parameters.AddWithValue("@m", e.RenderMessage(formatProvider));
                        command.Parameters.AddWithValue("@p", properties.ToString());
                        command.ExecuteNonQuery();
                    }
                }
                if (retention.HasValue && DateTime.Now - lastRetentionCheck > retentionCheck)
                {
                    lastRetentionCheck = DateTime.Now;
                    using (var command = new SQLiteCommand($"DELETE FROM [{table}] WHERE Timestamp < @t", connection, transaction))
                    {
                        command.Parameters.AddWithValue("@t", (utc ? DateTime.UtcNow : DateTime.Now).Subtract(retention.Value).ToString("yyyy-MM-ddTHH:mm:ss.fff"));
                        command.ExecuteNonQuery();
                    }
                }
                transaction.Commit();
            }
        }

        private string CreateTable => $"CREATE TABLE IF NOT EXISTS [{table}] (id INTEGER PRIMARY KEY AUTOINCREMENT, Timestamp TEXT, Level VARCHAR(10), Exception TEXT, RenderedMessage TEXT, Properties TEXT)";

        private SQLiteConnection Open() => new SQLiteConnection($"Data Source={path}").OpenAndReturn();

        private void Execute(string sql)
        {
            using (var connection = Open())
            using (var command = new SQLiteCommand(sql, connection)) command.ExecuteNonQuery();
        }
    }
}
