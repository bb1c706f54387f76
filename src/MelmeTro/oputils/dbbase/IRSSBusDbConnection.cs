/*
 * A database connection of the operations: its settings, its state and the ADO.NET connection
 * that commands run on once it is open.
 */
namespace MelmeTro.oputils.dbbase
{
    using System.Data;

    public interface IRSSBusDbConnection
    {
        MelmeTroDbCommand CreateCommand();
        string GetDriver();
        void SetDriver(string value);
        string GetDBUrl();
        void SetDBUrl(string value);
        string GetUser();
        void SetUser(string value);
        string GetPassword();
        void SetPassword(string value);
        int GetState();
        void SetState(int value);
        string GetConnectionCatalog();
        void Open();
        void Close();
        IDbConnection GetInnerConnection();
    }
}
