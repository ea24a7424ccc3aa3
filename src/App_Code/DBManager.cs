/*
 * Wraps one connection, opened lazily by Open, and one parameter array that every command built by
 * CreateCommand takes along, so parameters stay in force across Execute calls until
 * CreateParameters replaces them. Each Execute call first disposes the previous reader, and
 * CreateCommand uses the connection as it stands, so Open comes before any Execute call.
 */
using System;
using System.Data;
using MySqlConnector;

/// <summary>
/// Runs the application's stored procedures and statements on MariaDB, as the pages call it:
/// CreateParameters, AddParameters by index, then one Execute call; Parameters keeps the output values.
/// </summary>
public class DBManager : IDisposable
{
    private readonly string connectionString;
    private MySqlConnection connection;
    /// <summary>
    /// Starts empty so that a command run before CreateParameters carries no parameters.
    /// </summary>
    private MySqlParameter[] parameters = new MySqlParameter[0];

    public DBManager(string connectionString)
    {
        this.connectionString = connectionString;
    }

    public MySqlParameter[] Parameters
    {
        get { return parameters; }
    }

    /// <summary>The reader of the last ExecuteReader; the next command, Close or Dispose closes it.</summary>
    public MySqlDataReader DataReader { get; private set; }

    public void Open()
    {
        // The connection is made on the first Open, or again after Dispose nulled it, and is
        // opened only when not already open, so repeated Open calls do no harm.
        if (connection == null)
            connection = new MySqlConnection(connectionString);
        if (connection.State != ConnectionState.Open)
            connection.Open();
    }

    public void Close()
    {
        CloseReader();
        if (connection != null)
            connection.Close();
    }

    public void Dispose()
    {
        // Close runs first so the reader is disposed before the connection.
        Close();
        if (connection != null)
            connection.Dispose();
        connection = null;
    }

    public void CreateParameters(int count)
    {
        // Replaces the whole array, so slots stay null until AddParameters fills each index, and
        // an index of count or more throws IndexOutOfRangeException.
        parameters = new MySqlParameter[count];
    }

    public void AddParameters(int index, string name, object value, ParameterDirection direction)
    {
        parameters[index] = new MySqlParameter(name, value) { Direction = direction };
    }

    public void AddParameters(int index, string name, object value, ParameterDirection direction, int size)
    {
        AddParameters(index, name, value, direction);
        parameters[index].Size = size;
    }

    public int ExecuteNonQuery(CommandType commandType, string commandText)
    {
        return CreateCommand(commandType, commandText).ExecuteNonQuery();
    }

    public object ExecuteScalar(CommandType commandType, string commandText)
    {
        return CreateCommand(commandType, commandText).ExecuteScalar();
    }

    public DataSet ExecuteDataSet(CommandType commandType, string commandText)
    {
        DataSet dataSet = new DataSet();
        new MySqlDataAdapter(CreateCommand(commandType, commandText)).Fill(dataSet);
        return dataSet;
    }

    public MySqlDataReader ExecuteReader(CommandType commandType, string commandText)
    {
        // Kept so the next command, Close or Dispose can dispose it; the caller must finish
        // reading before any of those.
        DataReader = CreateCommand(commandType, commandText).ExecuteReader();
        return DataReader;
    }

    private MySqlCommand CreateCommand(CommandType commandType, string commandText)
    {
        // A connection carries one open reader at a time, so the previous reader is disposed
        // before a new command runs.
        CloseReader();
        MySqlCommand command = new MySqlCommand(commandText, connection);
        command.CommandType = commandType;
        // The same parameter objects are attached, so output values written by the command can be
        // read back through Parameters.
        command.Parameters.AddRange(parameters);
        return command;
    }

    private void CloseReader()
    {
        if (DataReader != null)
            DataReader.Dispose();
        DataReader = null;
    }
}
