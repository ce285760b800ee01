using System;
using System.Configuration;
using System.IO;
using System.Web;
using Mono.Data.Sqlite;
using Xunit;

// The site tests change the site's database while they run.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PSWebReports.Tests
{
    /// <summary>
    /// Databases made from the schema and the sample data in temporary folders, and requests as
    /// the pages receive them.
    /// </summary>
    internal static class TestDatabase
    {
        public static readonly string Root =
            Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", ".."));

        private static readonly Lazy<string> Shared = new Lazy<string>(() =>
        {
            string path = Create();
            AppDomain.CurrentDomain.SetData("DataDirectory", Path.GetDirectoryName(path) + Path.DirectorySeparatorChar);
            return ConfigurationManager.ConnectionStrings["connectionstring"].ConnectionString;
        });

        /// <summary>The configured connection string, pointed at the shared sample database.</summary>
        public static string ConnectionString
        {
            get { return Shared.Value; }
        }

        /// <summary>A new sample database, changed by the given statements.</summary>
        public static string Create(string changes = "")
        {
            string folder = Path.Combine(Path.GetTempPath(), "pswebreports-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "reporting.db");
            Execute("Data Source=" + path, File.ReadAllText(Path.Combine(Root, "src", "App_Data", "schema.sql"))
                + File.ReadAllText(Path.Combine(Root, "stubs", "sample-data.sql")) + changes);
            return path;
        }

        /// <summary>Runs the call with the configured connection string pointed at the given database.</summary>
        public static T With<T>(string database, Func<T> call)
        {
            // Reading the connection string first points DataDirectory at the shared database, which is put back after the call.
            string shared = ConnectionString;
            object sharedFolder = AppDomain.CurrentDomain.GetData("DataDirectory");
            AppDomain.CurrentDomain.SetData("DataDirectory", Path.GetDirectoryName(database) + Path.DirectorySeparatorChar);
            try
            {
                return call();
            }
            finally
            {
                AppDomain.CurrentDomain.SetData("DataDirectory", sharedFolder);
            }
        }

        public static object Execute(string connectionString, string sql)
        {
            using (var connection = new SqliteConnection(connectionString))
            using (SqliteCommand command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = sql;
                return command.ExecuteScalar();
            }
        }

        public static HttpRequest Request(string query)
        {
            return new HttpRequest("ShowReport.aspx", "http://127.0.0.1/ShowReport.aspx", query);
        }
    }
}
