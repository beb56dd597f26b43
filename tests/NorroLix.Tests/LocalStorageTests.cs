/*
 * Round-trips rows through two local storage repositories: the locations repository from the
 * registry, and a generic one for a type whose property is marked secure. For the secure property,
 * the stored column must hold encrypted text while the saved object keeps its plain value.
 */
using System.Threading.Tasks;
using SOLTENOR.Plugin.Locations;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xunit;

namespace NorroLix.Tests
{
    public class LocalStorageTests
    {
        public LocalStorageTests() => RunningApp.Ensure();

        [Fact]
        public async Task LocationsRepositorySavesAndReadsBack()
        {
            var repository = Soltenor.ResolveFirst<IGenericLocalStorage<BaseLocation>>();
            Assert.IsType<LocationsLocalRepository>(repository);

            // Starting from an empty table keeps earlier rows from changing the counts.
            await repository.DeleteAllRecordsAsync();
            await repository.SaveAsync(new BaseLocation { Name = "Ward 4", SerialNumber = "SN-0042", Description = "Cold tap" });
            await repository.SaveAsync(new BaseLocation { Name = "Kitchen", SerialNumber = "SN-0007", Description = "Hot tap" });

            // Only these two: the user data download of a sign-in may add the user's sites meanwhile.
            Assert.Equal(2, await repository.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM BaseLocation WHERE SerialNumber LIKE ?", "SN-%"));
            Assert.Equal("SN-0042", await repository.ExecuteScalarAsync<string>("SELECT SerialNumber FROM BaseLocation WHERE Name = ?", "Ward 4"));

            await repository.DeleteAllRecordsAsync();
            // DeleteAllRecordsAsync leaves the table empty, so the count is 0.
            Assert.Equal(0, await repository.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM BaseLocation"));
        }

        public class SecureRow
        {
            [Secure(nameof(Value))]
            public string Value { get; set; }
        }

        [Fact]
        public async Task ASecureValueIsStoredEncryptedAndTheItemKeepsItsPlainValue()
        {
            // Built directly rather than resolved, this repository stores into the SecureRow
            // table.
            var repository = new GenericLocalStorageRepository<SecureRow>();
            await repository.DeleteAllRecordsAsync();
            var row = new SecureRow { Value = "SN-0042" };
            await repository.SaveAsync(row);

            Assert.Equal("SN-0042", row.Value);
            var stored = await repository.ExecuteScalarAsync<string>("SELECT Value FROM SecureRow");
            // The column holds something other than the plain text, and the crypto service
            // decrypts it back to that text.
            Assert.NotEqual("SN-0042", stored);
            Assert.Equal("SN-0042", Soltenor.Resolve<ICryptoToolsService>().Decrypt(stored));
        }
    }
}
