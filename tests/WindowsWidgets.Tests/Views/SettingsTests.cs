/*
 * Checks the settings tab's commands against two stored clock instances, each served as a
 * TestWidget on an endpoint named after its instance id. The test does not await the IPC calls
 * that the commands send, so each check polls the widgets' recorded calls, or the store, through
 * LauncherContainer.WaitFor.
 */
using System;
using System.Linq;
using Unity;
using WindowsWidgets.Standard.Core.ViewModels.Pages.MainPages;
using WindowsWidgets.Standard.Repository.Main.Models.BLL.WindowsWidgets.Entities;
using WindowsWidgets.Tests.Support;
using Xunit;

namespace WindowsWidgets.Tests.Views
{
    /// <summary>
    /// The settings tab's commands and widget setting, through the MainViewModel, reaching
    /// widgets that the test serves over IPC.
    /// </summary>
    public class SettingsTests : IDisposable
    {
        private readonly LauncherContainer launcher = new LauncherContainer();
        private readonly MainViewModel main;
        private readonly TestWidget[] widgets;

        public SettingsTests()
        {
            main = launcher.Container.Resolve<MainViewModel>();
            widgets = Enumerable.Range(0, 2).Select(i =>
            {
                var instance = new ExtensionInstance { WidgetCatalogId = "clock", SkinCatalogId = "light" };
                launcher.Instances.AddInstance(instance);
                // The instance id in string form is the endpoint that the launcher calls this
                // widget on.
                return launcher.ServeWidget(instance.Id.ToString());
            }).ToArray();
        }

        private void WaitForEveryWidget(string call)
            => Array.ForEach(widgets, widget => LauncherContainer.WaitFor(() => widget.Calls.Contains(call)));

        [Fact]
        public void CloseAllExitsEveryWidgetAndDeletesItsRecord()
        {
            main.CloseAllWidgetsCommand.Execute(null);

            WaitForEveryWidget("Exit");
            // Besides exiting the widgets, closing all of them must also delete their records.
            LauncherContainer.WaitFor(() => launcher.Instances.GetAll(true).Count == 0);
        }

        [Fact]
        public void BringToFrontAndMoveReachEveryWidget()
        {
            main.BringWidgetsToFrontCommand.Execute(null);
            main.MoveWidgetsToTopLeftCommand.Execute(null);

            WaitForEveryWidget("SetWindowForeground");
            WaitForEveryWidget("SetWindowPosition 0 0");
            // Moving the widgets and bringing them to the front leave both records in place.
            Assert.Equal(2, launcher.Instances.GetAll(true).Count);
        }

        [Fact]
        public void KeepWidgetsOnTopIsSavedAndReachesEveryWidget()
        {
            // Setting the property is what saves the choice and sends SetWindowTopMost to each
            // widget.
            main.WidgetsOnTop = true;

            Assert.True(main.WidgetsOnTop);
            WaitForEveryWidget("SetWindowTopMost True");
        }

        public void Dispose()
        {
            launcher.Dispose();
        }
    }
}
