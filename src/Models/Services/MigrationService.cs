/*
 * Moves widget layouts from an older encrypted JSON save file into the extension store, one time,
 * behind key-value flags. The public entry points clear the shared instance list and call one of
 * two private passes. Each pass reads the file, decrypts and parses it, and records the old skin
 * setting. It then maps each matching old widget entry to an extension instance with a catalog id,
 * position data, widget-specific settings and a skin. Only after every entry has been converted
 * does it write the instances and mark the migration done, so the order of these steps matters.
 */
using ExtensionHosting.Models.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unity;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;
using WindowsWidgets.Standard.Repository.Main.Models.BLL.WindowsWidgets.Entities;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Contexts.Interfaces;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Queries.Interfaces;
using WindowsWidgets.Standard.Common.Utilities.Helpers;
using Windows.Storage;

namespace WindowsWidgets.WPF.Core.Models.Services
{
    /// <summary>
    /// Calls are not guarded against running at the same time: the instance list and skin value are
    /// fields shared by every pass, so two migrations must not overlap on one instance.
    /// </summary>
    public class MigrationService : IMigrationService
    {
        /// <summary>
        /// The container supplies the repository and error log on demand, and is the only state
        /// this class takes from outside.
        /// </summary>
        private IUnityContainer UnityContainer { get; set; }

        /// <summary>
        /// Each read of these query properties resolves the repository from the container again,
        /// and this class keeps no cached copy.
        /// </summary>
        private IKeyValueSettingQuery KeyValueSettingQuery => UnityContainer.Resolve<IWidgetRepository>().GetQuery<IKeyValueSettingQuery>();
        private IExtensionInstanceQuery ExtensionInstanceQuery => UnityContainer.Resolve<IWidgetRepository>().GetQuery<IExtensionInstanceQuery>();

        private IErrorLogService ErrorLogService => UnityContainer.Resolve<IErrorLogService>();

        /// <summary>
        /// The skin setting read from the old file, which SetSkin uses for every instance added
        /// afterwards. If the file has no readable value it stays 0 on first use, which falls to
        /// SetSkin's default branch, or keeps the value from an earlier pass on this object.
        /// </summary>
        private int skinType;

        /// <summary>
        /// Collects converted instances during one pass so that none are stored until every entry
        /// has been converted. Each public method replaces it first; otherwise a second call on the
        /// same object would store the earlier pass's instances again.
        /// </summary>
        private List<ExtensionInstance> ExtensionInstances = new List<ExtensionInstance>();

        public MigrationService(IUnityContainer unityContainer)
        {
            UnityContainer = unityContainer;
        }

        /// <summary>
        /// Runs a migration at most once per tier, using the stored flags. The base pass runs when
        /// LoadedBaseWidgets is exactly "false" and migratePro is false. The pro pass runs when
        /// migratePro is true and LoadedProWidgets is exactly "false", whatever the base flag says.
        /// With migratePro false and the base flag already set, the else branch is entered but its
        /// inner check does nothing. Any other stored value, such as null, counts as already done.
        /// </summary>
        public void TryMigrate(bool migratePro)
        {
            ExtensionInstances = new List<ExtensionInstance>();
            try
            {
                if (KeyValueSettingQuery.GetSettingValue("LoadedBaseWidgets") == "false" && !migratePro)
                {
                    BeginMigration(false);
                    // Set only after BeginMigration returns. If it throws, the catch below leaves
                    // the flag at "false" and the next call tries again. A missing save file still
                    // returns normally, so the flag is set even then.
                    KeyValueSettingQuery.UpdateSetting("LoadedBaseWidgets", "true");
                }
                else if (KeyValueSettingQuery.GetSettingValue("LoadedProWidgets") == "false")
                {
                    if (migratePro)
                    {
                        BeginMigration(true);
                        KeyValueSettingQuery.UpdateSetting("LoadedProWidgets", "true");
                    }
                }
            }
            catch (Exception exception)
            {
                // Every failure in flag reads, parsing or storing ends here and is logged, not
                // rethrown, so callers cannot tell success from failure.
                ErrorLogService.LogException(SenderName: nameof(MigrationService), Action: $"TryMigrate Pro: { migratePro}", exception);
            }
        }

        /// <summary>
        /// Runs a pass without checking or updating either Loaded flag, so calling it twice stores
        /// every widget twice.
        /// </summary>
        public void Migrate(bool migratePro)
        {
            ExtensionInstances = new List<ExtensionInstance>();
            try
            {
                BeginMigration(migratePro);
            }
            catch (Exception exception)
            {
                ErrorLogService.LogException(SenderName: nameof(MigrationService), Action: $"Migrate Pro: {migratePro}", exception);
            }
        }

        /// <summary>
        /// Restores only note widgets and, like Migrate, does not check any flag first.
        /// </summary>
        public void MigrateNotes()
        {
            ExtensionInstances = new List<ExtensionInstance>();
            try
            {
                BeginMigrateNotesOnly();
            }
            catch (Exception exception)
            {
                ErrorLogService.LogException(SenderName: nameof(MigrationService), Action: nameof(MigrateNotes), exception);
            }
        }

        /// <summary>
        /// Follows the same read, decrypt and parse steps as BeginMigration, but keeps only note
        /// entries. Unlike the base pass it does not disable them.
        /// </summary>
        private void BeginMigrateNotesOnly()
        {
            // Both passes build the same path under the app's local cache folder. If the file is
            // absent, nothing is stored and MigratedFromv3 is left unchanged.
            string path = Path.Combine(ApplicationData.Current.LocalCacheFolder.Path, "Local", "WidgetsHD", "data_init180311.json");
            if (File.Exists(path))
            {
                string text = File.ReadAllText(path);
                // The file text goes through BasicHashFunction.Decrypt before parsing. An
                // exception from decryption or JSON parsing leaves the method before anything is
                // stored.
                string raw = BasicHashFunction.Decrypt(text);
                JObject jObject = JObject.Parse(raw);
                // Widget entries are read from the "$values" array under WidgetViewModels, the
                // form Json.NET uses when it writes a list with type information.
                JToken jToken = jObject["WidgetViewModels"]["$values"];
                try
                {
                    // A missing or non-integer SkinType is ignored on purpose, so the pass goes on
                    // with whatever skinType already holds.
                    skinType = jObject["ApplicationSettings"]["SkinType"].Value<int>();
                }
                catch
                {
                }
                // Each entry's "$type" string picks its converter. Entries of any other type match
                // no case and are skipped.
                foreach (JToken item in jToken.ToList())
                {
                    string typeString = item["$type"].Value<string>();
                    switch (typeString)
                    {
                        case "WidgetsDesktop.ViewModel.Widgets.NotesViewModel, WidgetsDesktop":
                            AddExtension(NotesViewModel(item), "dcef6cb8-fb6c-4427-acda-2cc6cad8ba3b");
                            break;
                    }
                }

                // Storing waits until the whole loop has finished, so an entry that fails to
                // convert stops the pass before any instance is written.
                foreach (ExtensionInstance extensionInstance in ExtensionInstances)
                {
                   ExtensionInstanceQuery.AddInstance(extensionInstance);
                }

                // Set after every instance has been handed to AddInstance.
                KeyValueSettingQuery.UpdateSetting("MigratedFromv3", "true");
            }
        }

        /// <summary>
        /// Converts one tier of old widgets: each case's when-guard admits a type only for the base
        /// tier (migratePro false) or only for the pro tier (true). A type that does not match the
        /// requested tier is skipped silently.
        /// </summary>
        private void BeginMigration(bool migratePro)
        {
            string path = Path.Combine(ApplicationData.Current.LocalCacheFolder.Path, "Local", "WidgetsHD", "data_init180311.json");
            if (File.Exists(path))
            {
                string text = File.ReadAllText(path);
                string raw = BasicHashFunction.Decrypt(text);
                JObject jObject = JObject.Parse(raw);
                JToken jToken = jObject["WidgetViewModels"]["$values"];
                // As in the notes pass, skinType must be set before the loop because AddExtension
                // applies the skin as each entry is added.
                try
                {
                    skinType = jObject["ApplicationSettings"]["SkinType"].Value<int>();
                }
                catch
                {
                }
                // These caps limit how many of one type are migrated. With 3, the first three
                // forecast entries in file order are converted and a fourth goes to no case. With
                // 1, only the first currency converter entry is kept.
                int forecastViewModelCounter = 3;
                int currencyConverterViewModelCounter = 1;
                foreach (JToken item in jToken.ToList())
                {
                    string typeString = item["$type"].Value<string>();
                    // Several old types share one converter, and the same old type under different
                    // tiers maps to different catalog ids, so each case pairs a converter with its
                    // target id.
                    switch (typeString)
                    {
                        case "WidgetsDesktop.ViewModel.Widgets.SquareClockViewModel, WidgetsDesktop" when !migratePro:
                            AddExtension(SquareDigitalClockViewModel(item), "ae59837d-9f46-454a-949c-c17688bf75bf");
                            break;
                        case "WidgetsDesktop.ViewModel.Widgets.DigitalClockViewModel, WidgetsDesktop" when !migratePro:
                            AddExtension(SquareDigitalClockViewModel(item), "52cef5c7-0023-4fd8-b911-22a75bc366e1");
                            break;
                        case "WidgetsDesktop.ViewModel.Widgets.DateCalendarViewModel, WidgetsDesktop" when !migratePro:
                            AddExtension(OtherWidgetSaveRepository(item), "82cd9e09-409a-4828-89f2-5b28d78d5ccb");
                            break;
                        case "WidgetsDesktop.ViewModel.Widgets.WorldClockViewModel, WidgetsDesktop" when !migratePro:
                            AddExtension(WorldClockViewModel(item), "712f8426-5e82-4d4f-8503-9ac2d27b3343");
                            break;
                        case "WidgetsDesktop.ViewModel.Widgets.CustomWorldClockViewModel, WidgetsDesktop" when migratePro:
                            AddExtension(CustomWorldClockViewModel(item), "567ecc85-036f-4e51-8cad-f7991df1b34a");
                            break;
                        // The counter is checked in the guard and lowered only when the case runs,
                        // so entries beyond the cap are never converted.
                        case "WidgetsDesktop.ViewModel.Widgets.ForecastViewModel, WidgetsDesktop" when forecastViewModelCounter > 0 && !migratePro:
                            forecastViewModelCounter--;
                            AddExtension(WeatherViewModel(item), "c918cac1-312e-4338-8c41-e630f399ad2e");
                            break;
                        case "WidgetsDesktop.ViewModel.Widgets.RSSFeedViewModel, WidgetsDesktop" when !migratePro:
                            AddExtension(RSSViewModel(item), "cd6ac5a0-257e-4a05-8c8c-1bd00077dadf");
                            break;
                        case "WidgetsDesktop.ViewModel.Widgets.CPUMeterViewModel, WidgetsDesktop" when !migratePro:
                            AddExtension(OtherWidgetSaveRepository(item), "f61a5513-bb48-43bd-8f7f-100f4630b49b");
                            break;
                        case "WidgetsDesktop.ViewModel.Widgets.ResourceSummaryViewModel, WidgetsDesktop" when migratePro:
                            AddExtension(OtherWidgetSaveRepository(item), "d252d98c-d03f-4692-897a-a85e3fda3d36");
                            break;
                        case "WidgetsDesktop.ViewModel.Widgets.SlideshowViewModel, WidgetsDesktop" when !migratePro:
                            AddExtension(PictureSlideViewModel(item), "37891309-1042-4336-8b0b-f8d7f0487c6f");
                            break;
                        case "WidgetsDesktop.ViewModel.Widgets.PictureGalleryViewModel, WidgetsDesktop" when migratePro:
                            AddExtension(PictureSlideViewModel(item), "272880e5-a9e9-4480-8f53-e3a97ff403f0");
                            break;
                        case "WidgetsDesktop.ViewModel.Widgets.CurrencyConverterViewModel, WidgetsDesktop" when currencyConverterViewModelCounter > 0 && !migratePro:
                            currencyConverterViewModelCounter--;
                            AddExtension(CurrencyConverterViewModel(item), "64f238d8-a5e0-4380-9ef4-335cdb1b4a8a");
                            break;
                        case "WidgetsDesktop.ViewModel.Widgets.UnitConverterViewModel, WidgetsDesktop" when !migratePro:
                            AddExtension(UnitConverterViewModel(item), "764f688c-ff04-4eab-be5e-4b494d7ef21f");
                            break;
                        case "WidgetsDesktop.ViewModel.Widgets.DictionaryViewModel, WidgetsDesktop" when migratePro:
                            AddExtension(OtherWidgetSaveRepository(item), "ca485ed9-a86e-4dd6-a6ff-2732ad6fac8f");
                            break;
                        case "WidgetsDesktop.ViewModel.Widgets.TranslatorViewModel, WidgetsDesktop" when migratePro:
                            AddExtension(TranslatorViewModel(item), "3200fa54-8d8b-4b98-ad29-2f5fcffaa90f");
                            break;
                        // Notes are part of the base tier here; MigrateNotes is the way to bring
                        // them over on their own.
                        case "WidgetsDesktop.ViewModel.Widgets.NotesViewModel, WidgetsDesktop" when !migratePro:
                            AddExtension(NotesViewModel(item), "dcef6cb8-fb6c-4427-acda-2cc6cad8ba3b");
                            break;
                        case "WidgetsDesktop.ViewModel.Widgets.CalculatorViewModel, WidgetsDesktop" when !migratePro:
                            AddExtension(OtherWidgetSaveRepository(item), "4f4b567d-0be5-43a5-bc44-e05655a8b7af");
                            break;
                        case "WidgetsDesktop.ViewModel.Widgets.WallpaperRotatorViewModel, WidgetsDesktop" when migratePro:
                            AddExtension(WallpaperRotatorViewModel(item), "94d041ce-0dc5-468c-80ca-b02a4435409e");
                            break;
                    }
                }

                // The pro tier stores its instances with IsEnabled false, while base-tier
                // instances keep whatever value ExtensionInstance starts with.
                foreach (ExtensionInstance extensionInstance in ExtensionInstances)
                {
                    if (migratePro)
                    {
                        extensionInstance.IsEnabled = false;
                    }
                    ExtensionInstanceQuery.AddInstance(extensionInstance);
                }

                // Both tiers set the same MigratedFromv3 key, so it records that some pass
                // finished and not which tier ran.
                KeyValueSettingQuery.UpdateSetting("MigratedFromv3", "true");
            }
        }

        /// <summary>
        /// Each converter below copies the window position and packs only the settings its widget
        /// needs into a JSON string. A missing or mistyped field fails the whole pass, not just
        /// this one entry.
        /// </summary>
        private WidgetSaveRepository WallpaperRotatorViewModel(JToken jToken)
        {
            // IsMinimized is always written as true, whatever the old entry held.
            return new WidgetSaveRepository
            {
                WindowLeft = jToken["WindowLeft"].Value<int>(),
                WindowTop = jToken["WindowTop"].Value<int>(),
                WidgetExtensionSaveableData = JsonConvert.SerializeObject(new { SelectedRefreshRate = jToken["SelectedRefreshRate"].Value<int>(), SelectedTag = jToken["SelectedTag"].Value<string>(), IsMinimized = true })
            };
        }
    
        /// <summary>
        /// Only NoteText is carried over besides the window position.
        /// </summary>
        private WidgetSaveRepository NotesViewModel(JToken jToken)
        {
            return new WidgetSaveRepository
            {
                WindowLeft = jToken["WindowLeft"].Value<int>(),
                WindowTop = jToken["WindowTop"].Value<int>(),
                WidgetExtensionSaveableData = JsonConvert.SerializeObject(new { NoteText = jToken["NoteText"].Value<string>()}),
            };
        }
        private WidgetSaveRepository TranslatorViewModel(JToken jToken)
        {
            return new WidgetSaveRepository
            {
                WindowLeft = jToken["WindowLeft"].Value<int>(),
                WindowTop = jToken["WindowTop"].Value<int>(),
                WidgetExtensionSaveableData = JsonConvert.SerializeObject(new { SelectedFrom = jToken["SelectedFrom"].Value<string>(), SelectedTo = jToken["SelectedTo"].Value<string>() }),
            };
        }
        /// <summary>
        /// The unit converter keeps its choices as integer indexes, while the currency and
        /// translator converters keep From and To as strings.
        /// </summary>
        private WidgetSaveRepository UnitConverterViewModel(JToken jToken)
        {
            return new WidgetSaveRepository
            {
                WindowLeft = jToken["WindowLeft"].Value<int>(),
                WindowTop = jToken["WindowTop"].Value<int>(),
                WidgetExtensionSaveableData = JsonConvert.SerializeObject(new { SelectedQuantityIndex = jToken["SelectedQuantityIndex"].Value<int>(), SelectedFromIndex = jToken["SelectedFromIndex"].Value<int>(), SelectedToIndex = jToken["SelectedToIndex"].Value<int>() }),
            };
        }
        private WidgetSaveRepository CurrencyConverterViewModel(JToken jToken)
        {
            return new WidgetSaveRepository
            {
                WindowLeft = jToken["WindowLeft"].Value<int>(),
                WindowTop = jToken["WindowTop"].Value<int>(),
                WidgetExtensionSaveableData = JsonConvert.SerializeObject(new { SelectedFrom = jToken["SelectedFrom"].Value<string>(), SelectedTo = jToken["SelectedTo"].Value<string>() }),
            };
        }
        private WidgetSaveRepository PictureSlideViewModel(JToken jToken)
        {
            return new WidgetSaveRepository
            {
                WindowLeft = jToken["WindowLeft"].Value<int>(),
                WindowTop = jToken["WindowTop"].Value<int>(),
                WidgetExtensionSaveableData = JsonConvert.SerializeObject(new { SelectedFolder = jToken["SelectedFolder"].Value<string>(), SelectedRefreshRate = jToken["SelectedRefreshRate"].Value<int>() }),
            };
        }
        private WidgetSaveRepository RSSViewModel(JToken jToken)
        {
            return new WidgetSaveRepository
            {
                WindowLeft = jToken["WindowLeft"].Value<int>(),
                WindowTop = jToken["WindowTop"].Value<int>(),
                WidgetExtensionSaveableData = JsonConvert.SerializeObject(new { Url = jToken["Url"].Value<string>() }),
            };
        }
        /// <summary>
        /// Nothing but position is read from the old entry. The saved WOEID is the fixed text
        /// "Please Redo Search", so the weather widget starts without a location.
        /// </summary>
        private WidgetSaveRepository WeatherViewModel(JToken jToken)
        {
            return new WidgetSaveRepository
            {
                WindowLeft = jToken["WindowLeft"].Value<int>(),
                WindowTop = jToken["WindowTop"].Value<int>(),
                WidgetExtensionSaveableData = JsonConvert.SerializeObject(new { WOEID = "Please Redo Search" }),
            };
        }
        /// <summary>
        /// Builds a nested SelectedGauge object with Type and Name next to the location fields that
        /// WorldClockViewModel also copies.
        /// </summary>
        private WidgetSaveRepository CustomWorldClockViewModel(JToken jToken)
        {
            return new WidgetSaveRepository
            {
                WindowLeft = jToken["WindowLeft"].Value<int>(),
                WindowTop = jToken["WindowTop"].Value<int>(),
                WidgetExtensionSaveableData = JsonConvert.SerializeObject(new { SelectedGauge = new {Type=jToken["SelectedGauge"]["Type"].Value<string>(), Name = jToken["SelectedGauge"]["Name"].Value<string>() }, ClockLocation = jToken["ClockLocation"].Value<string>(), Latitude = jToken["Latitude"].Value<double>(), Longitude = jToken["Longitude"].Value<double>() }),
            };
        }
        /// <summary>
        /// Latitude and Longitude are read as doubles and ClockLocation as a string. A null or
        /// non-numeric coordinate makes the pass fail.
        /// </summary>
        private WidgetSaveRepository WorldClockViewModel(JToken jToken)
        {
            return new WidgetSaveRepository
            {
                WindowLeft = jToken["WindowLeft"].Value<int>(),
                WindowTop = jToken["WindowTop"].Value<int>(),
                WidgetExtensionSaveableData = JsonConvert.SerializeObject(new { ClockLocation = jToken["ClockLocation"].Value<string>(), Latitude = jToken["Latitude"].Value<double>(), Longitude = jToken["Longitude"].Value<double>() }),
            };
        }
        /// <summary>
        /// Used for both square and digital clocks. Only the 24-hour setting is kept.
        /// </summary>
        private WidgetSaveRepository SquareDigitalClockViewModel(JToken jToken)
        {
            return new WidgetSaveRepository
            {
                WindowLeft = jToken["WindowLeft"].Value<int>(),
                WindowTop = jToken["WindowTop"].Value<int>(),
                WidgetExtensionSaveableData = JsonConvert.SerializeObject(new { Is24Hour = jToken["Is24Hour"].Value<bool>() }),
            };
        }
        /// <summary>
        /// For widgets whose old settings are not carried over: just the position, with an empty
        /// string as saved data.
        /// </summary>
        private WidgetSaveRepository OtherWidgetSaveRepository(JToken jToken)
        {
            return new WidgetSaveRepository
            {
                WindowLeft = jToken["WindowLeft"].Value<int>(),
                WindowTop = jToken["WindowTop"].Value<int>(),
                WidgetExtensionSaveableData = ""
            };
        }
        /// <summary>
        /// The whole WidgetSaveRepository, including its inner JSON string, is serialized again
        /// into WidgetData, so the widget settings end up as JSON nested inside a JSON string.
        /// </summary>
        private void AddExtension(WidgetSaveRepository widgetSaveRepository, string widgetCatalogId)
        {
            ExtensionInstances.Add(SetSkin(new ExtensionInstance
            {
                WidgetCatalogId = widgetCatalogId,
                WidgetData = JsonConvert.SerializeObject(widgetSaveRepository)
            }));
        }

        /// <summary>
        /// Picks a skin catalog id and colour set from skinType. The instance is changed in place
        /// and returned so AddExtension can add it in one expression.
        /// </summary>
        private ExtensionInstance SetSkin(ExtensionInstance extensionInstance)
        {
            // Next(1, 10) returns 1 through 9. Below, 3, 6 and 9 take the first palette; 2, 4 and
            // 8 the second; 1, 5 and 7 the third. That gives each an equal share. A new Random is
            // made on every call.
            int randomNumber = new Random().Next(1, 10);
            switch (skinType)
            {
                // Values 2 and 4 pick one of three palettes at random per widget, so widgets from
                // the same file can look different. The other values always give the same skin.
                case 2:
                    extensionInstance.SkinCatalogId = "8e3329b7-a7f1-4b9c-99dd-c67a7dc9e0ef";
                    if (randomNumber % 3 == 0)
                    {
                        extensionInstance.SkinData = JsonConvert.SerializeObject(new {Opacity = "0.9", BackgroundColor = "#F6DDCC", PrimaryColor = "#FFFFFF", SecondaryColor = "#FFFFFF" });
                    }
                    else if (randomNumber % 2 == 0)
                    {
                        extensionInstance.SkinData = JsonConvert.SerializeObject(new { Opacity = "0.9", BackgroundColor = "#FFFFFF", PrimaryColor = "#FFFFFF", SecondaryColor = "#D1F2EB" });
                    }
                    else
                    {
                        extensionInstance.SkinData = JsonConvert.SerializeObject(new { Opacity = "0.9", BackgroundColor = "#D1F2EB", PrimaryColor = "#FFFFFF", SecondaryColor = "#ABEBC6" });
                    }
                    break;
                // Values 3, 1 and 5 use the same skin catalog id but different colours.
                case 3:
                    extensionInstance.SkinCatalogId = "77b75d53-e938-48bb-9874-e66570c38a6f";
                    extensionInstance.SkinData = JsonConvert.SerializeObject(new { Opacity = "0.9", BackgroundColor = "#0E6696", PrimaryColor = "#FFFFFF", SecondaryColor = "#FFFFFF" });
                    break;
                case 4:
                    extensionInstance.SkinCatalogId = "8e3329b7-a7f1-4b9c-99dd-c67a7dc9e0ef";
                    if (randomNumber % 3 == 0)
                    {
                        extensionInstance.SkinData = JsonConvert.SerializeObject(new {Opacity = "1", BackgroundColor = "#b2ebf2", PrimaryColor = "#FFFFFF", SecondaryColor = "#FFFFFF" });
                    }
                    else if (randomNumber % 2 == 0)
                    {
                        extensionInstance.SkinData = JsonConvert.SerializeObject(new { Opacity = "1", BackgroundColor = "#f8bbd0", PrimaryColor = "#FFFFFF", SecondaryColor = "#f48fb1" });
                    }
                    else
                    {
                        extensionInstance.SkinData = JsonConvert.SerializeObject(new { Opacity = "1", BackgroundColor = "#FFFFFF", PrimaryColor = "#f48fb1", SecondaryColor = "#f8bbd0" });
                    }
                    break;
                case 1:
                case 5:
                    extensionInstance.SkinCatalogId = "77b75d53-e938-48bb-9874-e66570c38a6f";
                    extensionInstance.SkinData = JsonConvert.SerializeObject(new { Opacity = "0.9", BackgroundColor = "#292E33", PrimaryColor = "#4D5257", SecondaryColor = "#000000" });
                    break;
                // 0, 6 and any value not listed share this light palette, which also covers a file
                // with no readable SkinType on a new object.
                case 0:
                case 6:
                default:
                    extensionInstance.SkinCatalogId = "8e3329b7-a7f1-4b9c-99dd-c67a7dc9e0ef";
                    extensionInstance.SkinData = JsonConvert.SerializeObject(new {Opacity = "0.8", BackgroundColor = "#F0F0F0", PrimaryColor = "#BDC3C7", SecondaryColor = "#E5E7E9" });
                    break;
            }
            return extensionInstance;
        }
    }
}
