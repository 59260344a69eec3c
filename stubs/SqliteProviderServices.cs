// Stand-in for SQL Server, which can't run here: the EF6 provider behind "Microsoft.Data.Sqlite" in
// App.config. EF6's own SQL Server provider writes each command; this runs it on SQLite instead.
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.SqlServer;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace CRUD_CodeFirst
{
    public class SqliteConfiguration : DbConfiguration
    {
        public SqliteConfiguration()
        {
            SetProviderFactory("Microsoft.Data.Sqlite", SqliteFactory.Instance);
            SetProviderServices("Microsoft.Data.Sqlite", new SqliteProviderServices());
        }
    }

    public class SqliteProviderServices : DbProviderServices
    {
        static readonly DbProviderServices SqlServer = SqlProviderServices.Instance;

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            // The token is fixed at "2008" whatever the connection, where EF6's SQL Server
            // provider reads the server's version to choose it.
            return "2008";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return SqlServer.GetProviderManifest(manifestToken);
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            return new SqliteCommandDefinition(SqlServer.CreateCommandDefinition(providerManifest, commandTree));
        }

        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            // This only checks for the Data Source file on disk, where the SQL Server provider
            // asks the server whether the database exists.
            return File.Exists(new SqliteConnectionStringBuilder(connection.ConnectionString).DataSource);
        }

        protected override string DbCreateDatabaseScript(string providerManifestToken, StoreItemCollection storeItemCollection)
        {
            return ToSqlite(SqlServer.CreateDatabaseScript(providerManifestToken, storeItemCollection))
                .Replace("(max)", "").Replace("[int] not null identity", "INTEGER");
        }

        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            // No CREATE DATABASE is sent here, unlike SQL Server's provider; the table script runs
            // directly on this connection.
            connection.Open();
            var command = connection.CreateCommand();
            command.CommandText = DbCreateDatabaseScript("2008", storeItemCollection);
            command.ExecuteNonQuery();
            connection.Close();
        }

        internal static string ToSqlite(string sql)
        {
            sql = sql.Replace("[dbo].", "").Replace("INSERT [", "INSERT INTO [").Replace("DELETE [", "DELETE FROM [")
                .Replace("\nSELECT", ";\nSELECT").Replace("@@ROWCOUNT", "changes()").Replace("scope_identity()", "last_insert_rowid()");
            var top = Regex.Match(sql, @"^SELECT TOP \((\d+)\)");
            return top.Success ? "SELECT" + sql.Substring(top.Length) + " LIMIT " + top.Groups[1].Value : sql;
        }
    }

    class SqliteCommandDefinition : DbCommandDefinition
    {
        readonly DbCommandDefinition sqlServerDefinition;

        public SqliteCommandDefinition(DbCommandDefinition sqlServerDefinition)
        {
            this.sqlServerDefinition = sqlServerDefinition;
        }

        public override DbCommand CreateCommand()
        {
            var sqlServerCommand = sqlServerDefinition.CreateCommand();
            var command = new SqliteCommand(SqliteProviderServices.ToSqlite(sqlServerCommand.CommandText));
            foreach (DbParameter parameter in sqlServerCommand.Parameters)
            {
                command.Parameters.AddWithValue(parameter.ParameterName, parameter.Value);
            }
            return command;
        }
    }
}
