// Replacement for System.Data.SqlClient: the reporting database is SQL Server, which cannot run
// here, so these types hand every call on to SQLite through Mono.Data.Sqlite. Compiled into the
// web assembly, they shadow System.Data's types. Only the members the project calls. Values come
// back with SQL Server's types: declared column types already map right, and a column with no
// declared type that SQLite returns as Int64 (such as SUM of an int column) comes back as Int32.
using System;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlClient
{
    public class SqlException : DbException
    {
        public SqlException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public class SqlConnection : IDisposable
    {
        internal readonly SqliteConnection Connection;

        public SqlConnection(string connectionString)
        {
            Connection = new SqliteConnection(connectionString);
        }

        public void Open()
        {
            try
            {
                Connection.Open();
            }
            catch (Exception e)
            {
                // Any failure is wrapped, with the provider's message appended after the fixed
                // text.
                throw new SqlException("Cannot open the reporting database: " + e.Message, e);
            }
        }

        public void Dispose()
        {
            Connection.Dispose();
        }
    }

    public class SqlParameter
    {
        public SqlParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public string ParameterName { get; private set; }
        public object Value { get; private set; }
    }

    public class SqlParameterCollection
    {
        private readonly SqliteCommand _command;

        internal SqlParameterCollection(SqliteCommand command)
        {
            _command = command;
        }

        public SqlParameter Add(SqlParameter parameter)
        {
            _command.Parameters.Add(new SqliteParameter(parameter.ParameterName, parameter.Value));
            return parameter;
        }

        public SqlParameter AddWithValue(string parameterName, object value)
        {
            return Add(new SqlParameter(parameterName, value));
        }
    }

    public class SqlCommand : IDisposable
    {
        private readonly SqliteCommand _command = new SqliteCommand();
        private SqlConnection _connection;

        public SqlCommand()
        {
            Parameters = new SqlParameterCollection(_command);
        }

        public SqlCommand(string commandText, SqlConnection connection)
            : this()
        {
            CommandText = commandText;
            Connection = connection;
        }

        public SqlParameterCollection Parameters { get; private set; }

        public string CommandText
        {
            get { return _command.CommandText; }
            set { _command.CommandText = value; }
        }

        public SqlConnection Connection
        {
            get { return _connection; }
            set
            {
                _connection = value;
                // Assigning null throws here, since value.Connection is read; the library's
                // SqlCommand accepts a null connection.
                _command.Connection = value.Connection;
            }
        }

        public SqlDataReader ExecuteReader()
        {
            return new SqlDataReader(_command.ExecuteReader());
        }

        public void Dispose()
        {
            _command.Dispose();
        }
    }

    public class SqlDataReader : IDisposable
    {
        private readonly SqliteDataReader _reader;

        internal SqlDataReader(SqliteDataReader reader)
        {
            _reader = reader;
        }

        public object this[int ordinal]
        {
            get
            {
                object value = _reader.GetValue(ordinal);
                if (value is long && String.IsNullOrEmpty(_reader.GetDataTypeName(ordinal)))
                {
                    return (int)(long)value;
                }
                return value;
            }
        }

        public object this[string name]
        {
            get { return this[_reader.GetOrdinal(name)]; }
        }

        public bool Read()
        {
            return _reader.Read();
        }

        public void Close()
        {
            _reader.Close();
        }

        public void Dispose()
        {
            _reader.Dispose();
        }
    }
}
