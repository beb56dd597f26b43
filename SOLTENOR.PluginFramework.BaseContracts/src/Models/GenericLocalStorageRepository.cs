using System;
using System.Threading.Tasks;
using SQLite;

namespace SOLTENOR.PluginFramework.BaseContracts
{
    /// <summary>
    /// Keeps the rows of T in the table typeof(T).Name of the app's private local storage database, [Secure]
    /// values encrypted.
    /// </summary>
    public class GenericLocalStorageRepository<T> : IGenericLocalStorage<T> where T : new()
    {
        private const string DatabaseName = "LocalStorage.db";

        private readonly SQLiteAsyncConnection _database;
        private readonly Lazy<Task> _table;

        public GenericLocalStorageRepository()
        {
            string databasePath = Soltenor.Resolve<IDocumentsPathSourceService>().GetPrivateFilePath(DatabaseName);
            _database = new SQLiteAsyncConnection(databasePath, true);
            // The table is made on first use, so building the repository does not touch the file.
            _table = new Lazy<Task>(() => _database.CreateTableAsync<T>());
        }

        public async Task SaveAsync(T item)
        {
            await _table.Value.ConfigureAwait(false);
            await SecureAttribute.WhileEncryptedAsync(item, row => _database.InsertAsync(row)).ConfigureAwait(false);
        }

        public async Task DeleteAllRecordsAsync()
        {
            await _table.Value.ConfigureAwait(false);
            await _database.DeleteAllAsync<T>().ConfigureAwait(false);
        }

        public async Task<TResult> ExecuteScalarAsync<TResult>(string query, params object[] args)
        {
            await _table.Value.ConfigureAwait(false);
            return await _database.ExecuteScalarAsync<TResult>(query, args).ConfigureAwait(false);
        }
    }
}
