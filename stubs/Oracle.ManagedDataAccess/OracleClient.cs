// Stand-in for the Oracle database and its client (no Oracle server can be had on these machines).
// Each statement runs as given on SQLite; the connection string is SQLite's ("Data Source=demo.db").
using System;
using Microsoft.Data.Sqlite;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleConnection : IDisposable
    {
        internal SqliteConnection Connection { get; }

        public OracleConnection(string connectionString)
        {
            Connection = new SqliteConnection(connectionString);
        }

        public void Open()
        {
            Connection.Open();
        }

        public void Dispose()
        {
            Connection.Dispose();
        }
    }

    public class OracleCommand : IDisposable
    {
        private readonly SqliteCommand command;

        public OracleCommand(string commandText, OracleConnection connection)
        {
            command = new SqliteCommand(commandText, connection.Connection);
        }

        public int ExecuteNonQuery()
        {
            try
            {
                return command.ExecuteNonQuery();
            }
            catch (SqliteException e)
            {
                // A missing table is Oracle's ORA-00942; any other error keeps SQLite's own code.
                int number = e.Message.Contains("no such table") ? 942 : e.SqliteErrorCode;
                throw new OracleException(number, e.Message);
            }
        }

        public void Dispose()
        {
            command.Dispose();
        }
    }

    public class OracleException : Exception
    {
        public int Number { get; }

        public OracleException(int number, string message) : base(message)
        {
            Number = number;
        }
    }
}
