/*
 * Keeps application results in a private SQLite file, Results.db, through an async connection that
 * the constructor opens, creates a table in, and migrates into. Saves and updates pass each model
 * through SecureAttribute.WhileEncryptedAsync, and every row-returning read passes its rows
 * through SecureAttribute.Decrypted. Any legacy "results" files in the public and private paths
 * are read as OldApplicationResultModel rows, converted through the factory, saved, and then
 * deleted. Caller-supplied queries first have their IQueryModel arguments expanded into lists of
 * placeholders. Limits on stored, pending and aged results come from IResourceProxy resources,
 * with defaults in the code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using SOLTENOR.PluginFramework.LateralFlowContracts;
using SQLite;

namespace SOLTENOR.Plugin.ResultModelManager
{
    public class ResultRepository : SOLTENORPluginViewModel, IResultRepository<ApplicationResultModel>
    {
        private readonly IDocumentsPathSourceService pathSource;
        private readonly IFileService fileService;
        /// <summary>
        /// Holds the pending count at which the last alert fired, under the key
        /// "PendingResultsCount".
        /// </summary>
        private readonly IKeyStore keystore;
        private readonly SQLiteAsyncConnection database;
        /// <summary>
        /// This must be resolved before migration runs in the constructor, because ConvertOldResult
        /// builds each migrated model from it.
        /// </summary>
        private readonly IResultModelFactory<ApplicationResultModel> factory;

        private readonly string databaseName = "Results.db";

        private readonly string databasePath;

        /// <summary>
        /// Blocks with Wait() on table creation and migration, so the table exists and legacy rows
        /// are imported before any other method can run. A failure in either step surfaces from the
        /// constructor as an AggregateException.
        /// </summary>
        public ResultRepository()
        {
            pathSource = Soltenor.Resolve<IDocumentsPathSourceService>();
            fileService = Soltenor.Resolve<IFileService>();
            keystore = Soltenor.ResolveFirst<IKeyStore>();
            factory = Soltenor.ResolveFirst<IResultModelFactory<ApplicationResultModel>>();

            databasePath = pathSource.GetPrivateFilePath(databaseName);
            // The true argument is sqlite-net's storeDateTimeAsTicks flag, which decides how
            // Timestamp values are stored and compared.
            database = new SQLiteAsyncConnection(databasePath, true);
            // The table must exist before migration, because migration inserts into it through
            // SaveAsync.
            database.CreateTableAsync<ApplicationResultModel>().Wait();

            // Migrate any old result tables
            MigrateOldDatabaseFileAsync().Wait();
        }

        /// <summary>
        /// Checks two legacy locations in turn: the public "results" path, then the private one.
        /// For each file that exists, it reads all rows synchronously, newest first, converts each
        /// row and saves it through SaveAsync so it is stored like a new result. The file is
        /// deleted only after every row has been saved, so an exception while saving leaves the
        /// file in place.
        /// </summary>
        async Task MigrateOldDatabaseFileAsync()
        {
            string oldDatabasePath = pathSource.GetPublicFilePath("results");

            if (fileService.FileExists(oldDatabasePath))
            {
                // The using block closes the connection before DeleteFile runs, so the file is no
                // longer open when it is removed.
                using (var connection = new SQLiteConnection(oldDatabasePath, true))
                {
                    var results = connection.Table<OldApplicationResultModel>()
                        .OrderByDescending(m => m.Timestamp).ToList();

                    foreach (var result in results)
                    {
                        await SaveAsync(ConvertOldResult(result)).ConfigureAwait(false);
                    }
                }

                fileService.DeleteFile(oldDatabasePath);
            }

            // Migrate Android Private Path database file
            string oldAndroidDatabasePath = pathSource.GetPrivateFilePath("results");

            if (fileService.FileExists(oldAndroidDatabasePath))
            {
                using (var connection = new SQLiteConnection(oldAndroidDatabasePath, true))
                {
                    var results = connection.Table<OldApplicationResultModel>()
                        .OrderByDescending(m => m.Timestamp).ToList();

                    foreach (var result in results)
                    {
                        await SaveAsync(ConvertOldResult(result)).ConfigureAwait(false);
                    }
                }

                fileService.DeleteFile(oldAndroidDatabasePath);
            }
        }

        /// <summary>
        /// Performs a field-by-field copy onto a fresh factory model. Any column added to both
        /// models must also be added here, or its value is lost during migration.
        /// </summary>
        ApplicationResultModel ConvertOldResult(OldApplicationResultModel oldModel)
        {
            var returnModel = factory.GetModel();

            returnModel.AppVersion = oldModel.AppVersion;
            returnModel.AuthorisationID = oldModel.AuthorisationID;
            returnModel.BarcodeJson = oldModel.BarcodeJson;
            returnModel.Base64DashboardImage = oldModel.Base64DashboardImage;
            returnModel.BatchID = oldModel.BatchID;
            returnModel.BatchName = oldModel.BatchName;
            returnModel.BellelixResultJson = oldModel.BellelixResultJson;
            returnModel.ColdWaterValue = oldModel.ColdWaterValue;
            returnModel.CollectionDataJson = oldModel.CollectionDataJson;
            returnModel.DeviceMake = oldModel.DeviceMake;
            returnModel.DeviceModel = oldModel.DeviceModel;
            returnModel.DeviceOS = oldModel.DeviceOS;
            returnModel.Email = oldModel.Email;
            returnModel.FullImageBase64 = oldModel.FullImageBase64;
            returnModel.GeolocationLatitude = oldModel.GeolocationLatitude;
            returnModel.GeolocationLongitude = oldModel.GeolocationLongitude;
            returnModel.HotWaterValue = oldModel.HotWaterValue;
            returnModel.InterpretationJson = oldModel.InterpretationJson;
            returnModel.IsAnalysisOk = oldModel.IsAnalysisOk;
            returnModel.IsCollectionDone = oldModel.IsCollectionDone;
            returnModel.IsPending = oldModel.IsPending;
            returnModel.SOLTENORImagingVersion = oldModel.SOLTENORImagingVersion;
            returnModel.Notes = oldModel.Notes;
            returnModel.Operator = oldModel.Operator;
            returnModel.ReaderAnalysisType = oldModel.ReaderAnalysisType;
            returnModel.ReaderType = oldModel.ReaderType;
            returnModel.ReaderVersion = oldModel.ReaderVersion;
            returnModel.ResultDataJson = oldModel.ResultDataJson;
            returnModel.StringLocation = oldModel.StringLocation;
            returnModel.SVTResultJson = oldModel.SVTResultJson;
            returnModel.TemperatureFormat = oldModel.TemperatureFormat;
            returnModel.TestStripsJson = oldModel.TestStripsJson;
            returnModel.Timestamp = oldModel.Timestamp;
            returnModel.TimeStampInfoJson = oldModel.TimeStampInfoJson;
            returnModel.UniqueId = oldModel.UniqueId;
            returnModel.UUID = oldModel.UUID;

            return returnModel;
        }

        /// <summary>
        /// Matches on Id alone and ignores every other field, and an Id with no matching row
        /// deletes nothing without error. The lowercase "id" still matches the Id column because
        /// SQLite column names are case-insensitive.
        /// </summary>
        public async Task DeleteAsync(ApplicationResultModel resultModel)
        {
            // The table name comes from nameof, so this relies on the table being named after the
            // class.
            string query = $"DELETE FROM {nameof(ApplicationResultModel)} WHERE id = ? ";
            await database.ExecuteScalarAsync<int>(query, resultModel.Id).ConfigureAwait(false);
        }

        public async Task SaveAsync(ApplicationResultModel resultModel)
        {
            // The insert lambda receives the row from WhileEncryptedAsync and writes it.
            await SecureAttribute.WhileEncryptedAsync(resultModel, row => database.InsertAsync(row)).ConfigureAwait(false);
        }

        public async Task UpdateAsync(ApplicationResultModel resultModel)
        {
            await SecureAttribute.WhileEncryptedAsync(resultModel, row => database.UpdateAsync(row)).ConfigureAwait(false);
        }

        /// <summary>
        /// Decrypts the matching rows and returns the first one, or null through FirstOrDefault
        /// when no row has this id.
        /// </summary>
        public async Task<ApplicationResultModel> GetByIdAsync(string id)
        {
            string query = $"SELECT * FROM {nameof(ApplicationResultModel)} WHERE id = ? ";

            return SecureAttribute.Decrypted(await database.QueryAsync<ApplicationResultModel>(query, id).ConfigureAwait(false))
                .FirstOrDefault();
        }

        /// <summary>
        /// Runs the caller's SQL after IQueryModel expansion. The selected columns must map onto
        /// ApplicationResultModel, and the rows are decrypted before they are returned.
        /// </summary>
        public async Task<List<ApplicationResultModel>> ExecuteQueryAsync(string sqlQuery, params object[] args)
        {
            SeparateQueryModelArgs(ref sqlQuery, ref args);

            var entities = SecureAttribute.Decrypted(await database.QueryAsync<ApplicationResultModel>(sqlQuery, args).ConfigureAwait(false));

            return entities;
        }

        /// <summary>
        /// Uses the same argument expansion as ExecuteQueryAsync but returns the first column of
        /// the first row as an int. No decryption takes place.
        /// </summary>
        public async Task<int> ExecuteScalarAsync(string sqlQuery, params object[] args)
        {
            SeparateQueryModelArgs(ref sqlQuery, ref args);

            var entity = await database.ExecuteScalarAsync<int>(sqlQuery, args).ConfigureAwait(false);

            return entity;
        }

        public async Task<int> ResultCountAsync()
        {
            string query = $"SELECT COUNT(*) FROM {nameof(ApplicationResultModel)} ";
            int count = await database.ExecuteScalarAsync<int>(query).ConfigureAwait(false);
            return count;
        }

        public async Task<int> PendingResultsCountAsync()
        {
            string query = $"SELECT COUNT(*) FROM {nameof(ApplicationResultModel)} WHERE {nameof(ApplicationResultModel.IsPending)} = ? ";
            int count = await database.ExecuteScalarAsync<int>(query, true).ConfigureAwait(false);
            return count;
        }

        /// <summary>
        /// Returns true once the row count reaches MaximumLocalResults, which defaults to 1000.
        /// With the default, 1000 rows gives true and 999 gives false.
        /// </summary>
        public async Task<bool> MaximumResultsReachedAsync()
        {
            var maxTestResults = Soltenor.ResolveFirst<IResourceProxy>().GetResource<int>("MaximumLocalResults", 1000);

            return await ResultCountAsync().ConfigureAwait(false) >= maxTestResults;
        }

        /// <summary>
        /// Can return true only when at least MaximumPendingResults (default 500) results are
        /// pending and the keystore holds a parsable count. It fires when the count equals the
        /// maximum, or when the count has grown by PendingResultsAlertTrigger (default 5) since the
        /// stored count. It then records the new count.
        /// </summary>
        public async Task<bool> ShouldShowPendingResultsAlertAsync()
        {
            var maxPendingResults = Soltenor.ResolveFirst<IResourceProxy>().GetResource<int>("MaximumPendingResults", 500);
            var alertTrigger = Soltenor.ResolveFirst<IResourceProxy>().GetResource<int>("PendingResultsAlertTrigger", 5);
            var count = await PendingResultsCountAsync().ConfigureAwait(false);

            if (count >= maxPendingResults)
            {
                int lastResultCount = 0;
                if (keystore.HasKey("PendingResultsCount"))
                {
                    if (Int32.TryParse(keystore.GetKey("PendingResultsCount"), out lastResultCount))
                    {
                        // With the defaults and a stored 500: a count of 503 fails both tests and
                        // returns false, while 505 passes the second test, stores 505 and returns
                        // true.
                        if (count == maxPendingResults || count >= (lastResultCount + alertTrigger))
                        {
                            keystore.SetKey("PendingResultsCount", count.ToString());
                            return true;
                        }
                    }
                    else
                    {
                        // This call returns false after the reset. Because the stored value is now
                        // 0, the next call with 500 or more pending results passes count >= 0 + 5
                        // and returns true.
                        keystore.SetKey("PendingResultsCount", "0");
                        Soltenor.Resolve<ILoggerService>()
                            .Print("ERROR: Key \"NotUploadedResultTriggerCount\" contained an unparsable value, reset to 0");
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Removes rows whose Timestamp is earlier than the current UTC time minus
        /// MaximumResultAgeDays, which defaults to 60. With the default, a call made on day 100
        /// deletes rows stamped before day 40.
        /// </summary>
        public async Task DeleteOldResultsAsync()
        {
            var maxAge = Soltenor.ResolveFirst<IResourceProxy>().GetResource<int>("MaximumResultAgeDays", 60);
            var now = DateTime.UtcNow;
            var convertToAge = now.Subtract(new TimeSpan(maxAge, 0, 0, 0));
            // The value already has Utc kind from UtcNow, so ToUniversalTime returns it unchanged.
            var convertToUTC = convertToAge.ToUniversalTime();

            string query = $"DELETE FROM {nameof(ApplicationResultModel)} WHERE {nameof(ApplicationResultModel.Timestamp)} < ? ";

            await database.ExecuteScalarAsync<int>(query, convertToUTC).ConfigureAwait(false);
        }

        public async Task<List<ApplicationResultModel>> GetPendingResultsAsync()
        {
            string query = $"SELECT * FROM {nameof(ApplicationResultModel)} WHERE IsPending = ? ";

            return SecureAttribute.Decrypted(await database.QueryAsync<ApplicationResultModel>(query, true).ConfigureAwait(false));
        }

        public async Task<List<ApplicationResultModel>> GetUploadedResultsAsync()
        {
            // Uploaded results are simply those whose IsPending flag is false.
            string query = $"SELECT * FROM {nameof(ApplicationResultModel)} WHERE IsPending = ? ";

            return SecureAttribute.Decrypted(await database.QueryAsync<ApplicationResultModel>(query, false).ConfigureAwait(false));
        }

        public async Task<List<ApplicationResultModel>> GetAllResultsAsync()
        {
            string query = $"SELECT * FROM {nameof(ApplicationResultModel)}";

            return SecureAttribute.Decrypted(await database.QueryAsync<ApplicationResultModel>(query).ConfigureAwait(false));
        }

        public async Task<int> DeleteAllResultsAsync()
        {
            string query = $"DELETE FROM {nameof(ApplicationResultModel)}";

            // A DELETE yields no result row, so ExecuteScalarAsync gives the default int, 0,
            // rather than the number of rows deleted.
            return await database.ExecuteScalarAsync<int>(query);
        }

        /// <summary>
        /// Rebuilds the arguments so that each IQueryModel becomes its QueryValues in order, and
        /// replaces that argument's single "?" with one "?" per value; other arguments pass through
        /// unchanged. For example, "A = ? AND B IN (?)" with arguments (5, model of [1,2,3])
        /// becomes "A = ? AND B IN (?,?,?)" with arguments (5,1,2,3).
        /// </summary>
        private void SeparateQueryModelArgs(ref string sqlQuery, ref object[] args)
        {
            List<object> newArgs = new List<object>();
            int count = args.Length;

            for (int i = 0; i < count; i++)
            {
                object currentArgument = args[i];
                if (currentArgument is IQueryModel)
                {
                    IQueryModel queryModel = currentArgument as IQueryModel;

                    string argumentsForSql = string.Empty;
                    int placeholderIndex = newArgs.Count;
                    // An empty QueryValues list leaves argumentsForSql empty, so that argument's
                    // "?" is removed and no values are added.
                    for (int j = 0; j < queryModel.QueryValues.Count; j++)
                    {
                        if (j != queryModel.QueryValues.Count - 1)
                            argumentsForSql += "?,";
                        else
                            argumentsForSql += "?";

                        newArgs.Add(queryModel.QueryValues[j]);
                    }
                    Regex reg = new Regex(@"\?");
                    // Only the "?" that belongs to this argument is replaced; earlier arguments
                    // already account for placeholderIndex marks in the rewritten query.
                    int position = -1;
                    // Finds the mark at position placeholderIndex counting from 0. In the example,
                    // placeholderIndex is 1, so the loop stops on the second "?".
                    for (int k = 0; k <= placeholderIndex; k++)
                        position = sqlQuery.IndexOf('?', position + 1);
                    // When the query has too few marks, position stays -1: the query is left
                    // unchanged, but the values have already been added to newArgs.
                    if (position >= 0)
                        sqlQuery = reg.Replace(sqlQuery, argumentsForSql, 1, position);
                }
                else
                {
                    newArgs.Add(currentArgument);
                }
            }

            // Assigning through ref replaces the caller's array, so the calling method binds the
            // expanded argument list.
            args = newArgs.ToArray();
        }
    }
}
