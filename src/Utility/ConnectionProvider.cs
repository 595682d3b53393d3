using Administration.Data.Contracts;

namespace Administration.Data.Utility
{
    /// <summary>
    /// Gives the connection string that the caller hands in.
    /// </summary>
    public class ConnectionProvider : IConnectionProvider
    {
        public ConnectionProvider(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; }
    }
}
