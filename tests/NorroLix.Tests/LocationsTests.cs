/*
 * Adds a location through its page, then runs the location download. The added site must be
 * stored, and the download must replace the locally stored rows with the server's list. That list
 * must include the added site.
 */
using System;
using SOLTENOR.PluginFramework;
using SOLTENOR.PluginFramework.BaseContracts;
using Xunit;

namespace NorroLix.Tests
{
    /// <summary>SOLTENOR.Plugin.Locations's locations, as a calling part gets them from the registry: the download and the add-location page.</summary>
    public class LocationsTests
    {
        [Fact]
        public void AnAddedLocationReachesTheServerAndTheDownloadReplacesTheStoredOnes()
        {
            RunningApp.Restart();
            RunningApp.SignIn();
            var storage = RunningApp.OnMainThread(() => Soltenor.ResolveFirst<IGenericLocalStorage<BaseLocation>>());
            // This row is saved only locally, so the download is expected to remove it.
            storage.SaveAsync(new BaseLocation { Name = "Stale site" }).GetAwaiter().GetResult();
            int Stored(string name) => storage.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM BaseLocation WHERE Name = ?", name).GetAwaiter().GetResult();

            RunningApp.OnMainThread(() => { Soltenor.ResolveFirst<IAddLocations>().ShowAddLocation(); return true; });
            var page = RunningApp.DoUntil("wait 0.5", "Reference: []");
            Assert.Contains("Description: []", page);
            RunningApp.Do("type Description Cold tap");
            RunningApp.Do("type Reference SN-0099");
            // Saving without a name is refused with an alert, and dismissing the alert stays on
            // the page.
            Assert.Contains("Please enter a name for the location.", RunningApp.Do("tap Save"));
            Assert.Contains("[ Save ]", RunningApp.Do("tap OK"));

            // A fresh name for every run keeps rows left by earlier runs out of the counts.
            var name = "Site " + Guid.NewGuid().ToString("N").Substring(0, 8);
            RunningApp.Do("type Name " + name);
            Assert.DoesNotContain("[ Save ]", RunningApp.DoUntil("tap Save", "Welcome Demo"));
            Assert.Equal(1, Stored(name));

            var download = RunningApp.OnMainThread(() => Soltenor.ResolveFirst<ILocationDownload>().RunTask());
            Assert.True(download.GetAwaiter().GetResult());
            // The stale row is gone while the added site remains, so the added site came back in
            // the server's list.
            Assert.Equal(0, Stored("Stale site"));
            Assert.Equal(1, Stored(name));
            Assert.Equal(1, Stored("Main site"));
            Assert.Equal("SN-0099", storage.ExecuteScalarAsync<string>("SELECT SerialNumber FROM BaseLocation WHERE Name = ?", name).GetAwaiter().GetResult());
        }
    }
}
