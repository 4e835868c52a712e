/*
 * Checks the widget repository's instance and key-value setting queries against a real SQLite
 * file. xUnit creates a new class instance for each test, so each test gets its own container,
 * data file and seeded defaults, and Dispose removes them. The Add helper stores an
 * ExtensionInstance and returns it, so that tests can compare records by Id. The tests cover
 * filtering and counting, updates that touch only one record, calls with unknown ids, inserting or
 * updating settings, the defaults written by SeedDb, and concurrent use from several threads.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Unity;
using WindowsWidgets.Standard.Repository.Main.Models.BLL.WindowsWidgets.Entities;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Contexts.Interfaces;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Queries.Interfaces;
using WindowsWidgets.Tests.Support;
using Xunit;

namespace WindowsWidgets.Tests.Repository
{
    /// <summary>
    /// The widget data store on a SQLite file in a temporary folder, as the launcher registers it.
    /// </summary>
    public sealed class WidgetRepositoryTests : IDisposable
    {
        private readonly LauncherContainer launcher = new LauncherContainer();

        private IExtensionInstanceQuery Instances => launcher.Instances;

        private IKeyValueSettingQuery Settings => launcher.Settings;

        /// <summary>
        /// isEnabled defaults to true, so only disabled records need the third argument.
        /// </summary>
        private ExtensionInstance Add(string widget, string skin, bool isEnabled = true)
        {
            var instance = new ExtensionInstance { WidgetCatalogId = widget, SkinCatalogId = skin, IsEnabled = isEnabled };
            Instances.AddInstance(instance);
            return instance;
        }

        public void Dispose() => launcher.Dispose();

        [Fact]
        public void GetAll_FiltersByEnabledAndCatalog_AndCountsAllRecordsOfAWidget()
        {
            var a = Add("clock", "dark");
            var b = Add("clock", "light", false);
            // c's skin id is "clock", which makes it match GetAll("clock") even though its widget
            // is weather.
            var c = Add("weather", "clock");

            // Both sides are sorted because the order of GetAll's results is not asserted.
            Assert.Equal(new[] { a.Id, c.Id }.OrderBy(x => x), Instances.GetAll(true).Select(e => e.Id).OrderBy(x => x));
            Assert.Equal(new[] { b.Id }, Instances.GetAll(false).Select(e => e.Id));
            // A skin id that matches counts as well as a widget id.
            Assert.Equal(3, Instances.GetAll("clock").Count);
            Assert.Equal(new[] { c.Id }, Instances.GetAll("weather").Select(e => e.Id));
            // Of a, b and c, only b is disabled, so it is the only match.
            Assert.Equal(new[] { b.Id }, Instances.GetAll("clock", false).Select(e => e.Id));
            // Enabled matches for "clock" are a (by widget) and c (by skin), which gives 2.
            Assert.Equal(2, Instances.GetAll("clock", true).Count);
            // NumberOfInstances counts only widget ids: a and b give 2, and "dark", which is only
            // a skin, gives 0.
            Assert.Equal(2, Instances.NumberOfInstances("clock"));
            Assert.Equal(0, Instances.NumberOfInstances("dark"));
        }

        [Fact]
        public void Updates_ChangeOnlyTheirInstance_AndUnknownIdsDoNothing()
        {
            var a = Add("clock", "dark");
            var b = Add("clock", "dark");

            // UpdateSkin sets both the skin id and the skin data.
            Instances.UpdateSkin(a.Id, "light", "{\"Opacity\":0.5}");
            Instances.UpdateWidgetData(a.Id, "data");
            Instances.ChangeEnable(a.Id, false);
            var found = Instances.FindInstance(a.Id);
            Assert.Equal(("light", "{\"Opacity\":0.5}", "data", false), (found.SkinCatalogId, found.SkinData, found.WidgetData, found.IsEnabled));
            var other = Instances.FindInstance(b.Id);
            // b is untouched: its skin is still dark, its widget data is still null and it is
            // still enabled.
            Assert.Equal(("dark", null, true), (other.SkinCatalogId, other.WidgetData, other.IsEnabled));

            var unknown = Guid.NewGuid();
            Instances.UpdateSkin(unknown, "x", "x");
            Instances.UpdateWidgetData(unknown, "x");
            Instances.ChangeEnable(unknown, false);
            // None of these calls throws for an id that has no record, and none of them creates
            // one.
            Instances.DeleteInstance(unknown);
            Assert.Null(Instances.FindInstance(unknown));

            Instances.DeleteInstance(a.Id);
            Assert.Null(Instances.FindInstance(a.Id));
            // Only b is left counting for clock.
            Assert.Equal(1, Instances.NumberOfInstances("clock"));
        }

        [Fact]
        public void Settings_MissingKeyIsNull_UpdateInsertsThenUpdates()
        {
            Assert.Null(Settings.GetSettingValue("Missing"));
            // The key does not exist yet, so this call inserts it; the second call updates it.
            Settings.UpdateSetting("Theme", "dark");
            Assert.Equal("dark", Settings.GetSettingValue("Theme"));
            Settings.UpdateSetting("Theme", "light");
            Assert.Equal("light", Settings.GetSettingValue("Theme"));
        }

        [Fact]
        public void SeedDb_FillsDefaults_AndKeepsChangedValues()
        {
            // These values come from the SeedDb call in LauncherContainer's constructor.
            Assert.Equal("3.3.39.0", Settings.GetSettingValue("SeenChangeLogVersion"));
            Assert.Equal("false", Settings.GetSettingValue("LoadedBaseWidgets"));
            Assert.Equal("false", Settings.GetSettingValue("LoadedProWidgets"));
            Assert.Equal("false", Settings.GetSettingValue("MigratedFromv3"));
            // NextReviewDate is stored as Unix seconds in a string, about fourteen days ahead; the
            // 0.1-day margin allows for the time between seeding and this check.
            var review = DateTimeOffset.FromUnixTimeSeconds(long.Parse(Settings.GetSettingValue("NextReviewDate")));
            Assert.InRange(review - DateTimeOffset.UtcNow, TimeSpan.FromDays(13.9), TimeSpan.FromDays(14.1));

            Settings.UpdateSetting("MigratedFromv3", "true");
            // Seeding again keeps a value that was changed and does not reset the other values.
            launcher.Container.Resolve<IWidgetRepository>().SeedDb();
            Assert.Equal("true", Settings.GetSettingValue("MigratedFromv3"));
            Assert.Equal("3.3.39.0", Settings.GetSettingValue("SeenChangeLogVersion"));
        }

        [Fact]
        public async Task ParallelCalls_FromSeveralThreads_AllSucceed()
        {
            // Eight tasks with 25 rounds each write 200 records, all of them with skin "s", and
            // each task uses its own setting key.
            var tasks = Enumerable.Range(0, 8).Select(t => Task.Run(() => {
                for (var i = 0; i < 25; i++) {
                    var instance = Add("w" + t, "s");
                    Instances.UpdateWidgetData(instance.Id, i.ToString());
                    Instances.GetAll(true);
                    Settings.UpdateSetting("k" + t, i.ToString());
                    Assert.Equal(i.ToString(), Instances.FindInstance(instance.Id).WidgetData);
                }
            })).ToArray();
            await Task.WhenAll(tasks);

            // Every record matches "s" by skin and is enabled, so the count is 8 × 25 = 200.
            Assert.Equal(200, Instances.GetAll("s", true).Count);
            Assert.All(Enumerable.Range(0, 8), t => Assert.Equal(25, Instances.NumberOfInstances("w" + t)));
            // Only task 7 writes k7, and its last round writes "24".
            Assert.Equal("24", Settings.GetSettingValue("k7"));
        }
    }
}
