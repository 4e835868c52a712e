/*
 * Runs the widget jobs of the save service and the extension repository end to end against a
 * launcher container whose folders hold a shell script standing in for a widget executable. Each
 * launch shows up as an args file that the test reads back. Widgets that are already running are
 * served by the test over IPC and record the calls they receive. Each test stores records,
 * triggers one job, and then checks the launch arguments, the IPC calls, the stored records and
 * any dialog that was opened. Because the jobs run asynchronously, results are awaited by polling
 * with WaitFor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Unity;
using WindowsWidgets.Standard.Common.Models.Controls.Entities.Dialog;
using WindowsWidgets.Standard.Common.Models.Core.Enumerators;
using WindowsWidgets.Standard.Common.Models.Extension.Core;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;
using WindowsWidgets.Standard.Core.Models.Core.Interfaces;
using WindowsWidgets.Standard.Core.Models.Repository.Interfaces;
using WindowsWidgets.Standard.Core.ViewModels.Pages.PopupPages.Dialogs;
using WindowsWidgets.Standard.Repository.Main.Models.BLL.WindowsWidgets.Entities;
using WindowsWidgets.Tests.Support;
using Xunit;

namespace WindowsWidgets.Tests.Extension
{
    /// <summary>
    /// The widget jobs through SaveService and ExtensionRepository, with the real ExtensionController
    /// starting a small widget executable and calling widgets that the test serves over IPC.
    /// </summary>
    public class ExtensionControllerTests : IDisposable
    {
        private readonly LauncherContainer launcher = new LauncherContainer();
        /// <summary>
        /// The clock widget and the light skin both live in this folder, so light.xaml resolves to
        /// a path inside it.
        /// </summary>
        private readonly string widgetFolder;
        /// <summary>
        /// A MaximumInstances of 2 means the third user launch in the limit test must be refused.
        /// </summary>
        private readonly WidgetExtensionCatalog clock = new WidgetExtensionCatalog { GuidIdentifier = "clock", DisplayName = "Clock", Version = "1.0.0", MaximumInstances = 2, FileName = "clock.sh" };
        /// <summary>
        /// Light and dark belong to different add-ons, so their skin files resolve to different
        /// folders.
        /// </summary>
        private readonly SkinExtensionCatalog light = new SkinExtensionCatalog { GuidIdentifier = "light", FileName = "light.xaml", PackageFamilyName = "Skins_a" };
        private readonly SkinExtensionCatalog dark = new SkinExtensionCatalog { GuidIdentifier = "dark", FileName = "dark.xaml", PackageFamilyName = "Skins_b" };
        /// <summary>
        /// Filled by the DialogOpened hook, so a test can assert that exactly one dialog was opened
        /// and check its buttons and content.
        /// </summary>
        private readonly List<(string PageName, IFullDialogControlViewModel Content, MessageButton Buttons)> dialogs = new List<(string, IFullDialogControlViewModel, MessageButton)>();

        public ExtensionControllerTests()
        {
            // The widget executable writes the arguments it was started with next to itself.
            widgetFolder = Path.Combine(launcher.Folder, "Clock", "netcoreapp3.0");
            Directory.CreateDirectory(widgetFolder);
            var executable = Path.Combine(widgetFolder, "clock.sh");
            // The script writes its arguments one per line to a temporary file, then renames it to
            // the first argument plus .args, so a reader never sees a half-written file. The first
            // argument is the instance id.
            File.WriteAllText(executable, "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$(dirname \"$0\")/$1.tmp\" && mv \"$(dirname \"$0\")/$1.tmp\" \"$(dirname \"$0\")/$1.args\"\n");
            // Marks the script as executable for its owner; like the shell script itself, this
            // step depends on a Unix-like system.
            File.SetUnixFileMode(executable, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            launcher.AddAddOn(widgetFolder, clock, light);
            launcher.AddAddOn(Path.Combine(launcher.Folder, "Dark"), dark);
            launcher.Container.Resolve<IDialogService>().DialogOpened = (title, pageName, content, buttons) => dialogs.Add((pageName, content, buttons));
        }

        private ISaveService SaveService => launcher.Container.Resolve<ISaveService>();

        private IExtensionRepository ExtensionRepository => launcher.Container.Resolve<IExtensionRepository>();

        /// <summary>
        /// Polls until the file appears. The rename in the script ensures the lines then hold the
        /// complete list: id, widget data, skin file, skin data and the user-launched flag.
        /// </summary>
        private string[] LaunchArguments(Guid id)
        {
            var file = Path.Combine(widgetFolder, id + ".args");
            LauncherContainer.WaitFor(() => File.Exists(file));
            return File.ReadAllLines(file);
        }

        /// <summary>
        /// The Id used afterwards is read from this same object once AddInstance has stored it. The
        /// widget data carries an old note so that overwrites can be told apart.
        /// </summary>
        private ExtensionInstance Store(string widgetCatalogId, bool isEnabled = true, string skinCatalogId = "light")
        {
            var instance = new ExtensionInstance { WidgetCatalogId = widgetCatalogId, SkinCatalogId = skinCatalogId, WidgetData = "{\"Note\":\"old\"}", SkinData = "{}", IsEnabled = isEnabled };
            launcher.Instances.AddInstance(instance);
            return instance;
        }

        [Fact]
        public void RestoringStartsValidWidgetsEnablesDisabledOnesAndReportsTheRest()
        {
            var enabled = Store("clock");
            var disabled = Store("clock", isEnabled: false);
            var uninstalled = Store("weather");

            SaveService.ExecuteLoad();

            // The expected values follow LaunchWidget's argument order, and the last one is
            // "False" because restoring is not a user launch.
            Assert.Equal(new[] { enabled.Id.ToString(), enabled.WidgetData, Path.Combine(widgetFolder, "light.xaml"), "{}", "False" }, LaunchArguments(enabled.Id));
            // The disabled record is launched as well, and its record is enabled afterwards.
            Assert.NotEmpty(LaunchArguments(disabled.Id));
            Assert.True(launcher.Instances.FindInstance(disabled.Id).IsEnabled);
            var (pageName, content, buttons) = Assert.Single(dialogs);
            var failed = Assert.Single(Assert.IsType<WidgetLoadErrorDialogViewModel>(content).ValidatedOutputs);
            Assert.Equal(uninstalled.Id, failed.ExtensionInstance.Id);
            // "weather" has no catalog, so it is reported in the dialog and never started.
            Assert.Equal("Widget(s) not found. It may have been uninstalled from your machine.", Assert.Single(failed.Messages));
            Assert.False(File.Exists(Path.Combine(widgetFolder, uninstalled.Id + ".args")));
        }

        [Fact]
        public void AUserLaunchStoresAndStartsTheWidgetUntilItsLimit()
        {
            var first = new ExtensionInstance { WidgetCatalogId = "clock" };
            SaveService.LoadSingle(first);
            SaveService.LoadSingle(new ExtensionInstance { WidgetCatalogId = "clock" });
            // This is the third clock launch, one past the limit of 2, so it is stored nowhere and
            // produces the single error dialog.
            SaveService.LoadSingle(new ExtensionInstance { WidgetCatalogId = "clock" });

            // Index 4 holds the user-launched flag.
            Assert.Equal("True", LaunchArguments(first.Id)[4]);
            Assert.Equal(2, launcher.Instances.NumberOfInstances("clock"));
            var (pageName, content, buttons) = Assert.Single(dialogs);
            Assert.Equal(MessageButton.Okay, buttons);
            Assert.Equal("Could not launch Clock. Exceeded maximum allowed.", Assert.Single(Assert.IsType<WidgetUserErrorDialogViewModel>(content).ValidatedOutputs).Messages.Single());
        }

        [Fact]
        public async Task TheTimedSaveStoresWhatWidgetsReturnAndKeepsDataOnAnEmptyReply()
        {
            var saved = Store("clock");
            var silent = Store("clock");
            launcher.ServeWidget(saved.Id.ToString(), "{\"Note\":\"new\"}");
            // A reply that is only whitespace must leave the stored widget data unchanged.
            launcher.ServeWidget(silent.Id.ToString(), " ");

            await SaveService.ExecuteSave();

            Assert.Equal("{\"Note\":\"new\"}", launcher.Instances.FindInstance(saved.Id).WidgetData);
            Assert.Equal("{\"Note\":\"old\"}", launcher.Instances.FindInstance(silent.Id).WidgetData);
        }

        [Fact]
        public void SkinsReachTheWidgetAndTheRecord()
        {
            var first = Store("clock");
            var second = Store("clock");
            var firstWidget = launcher.ServeWidget(first.Id.ToString());
            var secondWidget = launcher.ServeWidget(second.Id.ToString());

            // Every widget first gets dark, and then the second one alone switches to light, so
            // the first keeps dark.
            ExtensionRepository.ApplyAllSkin("dark", "{\"Opacity\":\"1\"}");
            ExtensionRepository.ApplySingleSkin(second.Id.ToString(), "light", "{\"Opacity\":\"0.5\"}");

            // Recorded calls read "ApplySkin", the skin file and the skin data, separated by
            // spaces.
            LauncherContainer.WaitFor(() => firstWidget.Calls.Contains($"ApplySkin {Path.Combine(launcher.Folder, "Dark", "dark.xaml")} {{\"Opacity\":\"1\"}}"));
            LauncherContainer.WaitFor(() => secondWidget.Calls.Contains($"ApplySkin {Path.Combine(widgetFolder, "light.xaml")} {{\"Opacity\":\"0.5\"}}"));
            Assert.Equal("dark", launcher.Instances.FindInstance(first.Id).SkinCatalogId);
            Assert.Equal("{\"Opacity\":\"0.5\"}", launcher.Instances.FindInstance(second.Id).SkinData);
        }

        [Fact]
        public void UninstallingExitsAndDeletesItsWidgetsAndReskinsWidgetsOfARemovedSkin()
        {
            var clockInstance = Store("clock", skinCatalogId: "dark");
            var otherWidget = Store("notes", skinCatalogId: "dark");
            var clockWidget = launcher.ServeWidget(clockInstance.Id.ToString());
            var otherWidgetServer = launcher.ServeWidget(otherWidget.Id.ToString());

            ExtensionRepository.DeleteInstance("clock");
            // Removing the skin add-on moves the widgets that used it over to light. The trailing
            // space in the expected call below shows that the skin data sent with it is empty.
            ExtensionRepository.DeleteInstance("dark");

            LauncherContainer.WaitFor(() => clockWidget.Calls.Contains("Exit"));
            Assert.Null(launcher.Instances.FindInstance(clockInstance.Id));
            LauncherContainer.WaitFor(() => otherWidgetServer.Calls.Contains($"ApplySkin {Path.Combine(widgetFolder, "light.xaml")} "));
            Assert.Equal("light", launcher.Instances.FindInstance(otherWidget.Id)?.SkinCatalogId);
        }

        [Fact]
        public void UnloadingDisablesAndExitsWidgetsAndReloadingRelaunchesThem()
        {
            var instance = Store("clock");
            var widget = launcher.ServeWidget(instance.Id.ToString());

            // Unloading must exit the running widget and store it as disabled. Reloading then
            // starts a process again, with "False" as the user-launched flag.
            ExtensionRepository.UnloadInstance("clock");

            LauncherContainer.WaitFor(() => widget.Calls.Contains("Exit"));
            Assert.False(launcher.Instances.FindInstance(instance.Id).IsEnabled);

            ExtensionRepository.ReloadInstance("clock");

            Assert.Equal("False", LaunchArguments(instance.Id)[4]);
            Assert.True(launcher.Instances.FindInstance(instance.Id).IsEnabled);
        }

        public void Dispose()
        {
            // Releases the launcher container once the test is done.
            launcher.Dispose();
        }
    }
}
