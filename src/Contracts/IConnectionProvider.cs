namespace Administration.Data.Contracts
{
    public interface IConnectionProvider
    {
        /// <summary>The connection string of the administration database.</summary>
        string ConnectionString { get; }
    }
}
