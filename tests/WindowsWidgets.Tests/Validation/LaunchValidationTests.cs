/*
 * Runs the two launch validations, the one for a stored widget restored at load and the one for a
 * user's launch, against one added add-on that holds the skins light and dark and the widget
 * clock, limited to one instance. Each test gets a new LauncherContainer. The catalogs are fields,
 * so a test can change one, such as the clock's version, and the validations see the change
 * through the AddOnRepository.
 */
using System;
using Unity;
using WindowsWidgets.Standard.Common.Models.Extension.Core;
using WindowsWidgets.Standard.Repository.Main.Models.BLL.WindowsWidgets.Entities;
using WindowsWidgets.Tests.Support;
using WindowsWidgets.WPF.Core.Models.Repository.Validation;
using Xunit;

namespace WindowsWidgets.Tests.Validation
{
    /// <summary>
    /// The launch checks as SaveService resolves them, over the catalogs of the AddOnRepository.
    /// </summary>
    public class LaunchValidationTests : IDisposable
    {
        private readonly LauncherContainer launcher = new LauncherContainer();
        /// <summary>
        /// Version 1.0.0 equals the host's ExtensionVersion, and MaximumInstances 1 drives the
        /// count test.
        /// </summary>
        private readonly WidgetExtensionCatalog clock = new WidgetExtensionCatalog { GuidIdentifier = "clock", DisplayName = "Clock", Version = "1.0.0", MaximumInstances = 1, FileName = "clock" };
        private readonly SkinExtensionCatalog light = new SkinExtensionCatalog { GuidIdentifier = "light", FileName = "light.xaml" };
        private readonly SkinExtensionCatalog dark = new SkinExtensionCatalog { GuidIdentifier = "dark", FileName = "dark.xaml" };

        public LaunchValidationTests()
        {
            // light comes before dark, which makes it the first installed skin used as the
            // fallback.
            launcher.AddAddOn(launcher.Folder, light, clock, dark);
        }

        /// <summary>
        /// Resolved through Unity each time, which builds it with its dependencies from the
        /// container.
        /// </summary>
        private LoadWidgetLaunchValidation Load => launcher.Container.Resolve<LoadWidgetLaunchValidation>();

        private UserWidgetLaunchValidation User => launcher.Container.Resolve<UserWidgetLaunchValidation>();

        [Fact]
        public void MissingWidgetIsRejectedBeforeTheOtherChecks()
        {
            var output = Load.Validate(new ExtensionInstance { WidgetCatalogId = "uninstalled" });

            Assert.True(output.IsError);
            // Only the missing-widget message appears, so no later check adds its own.
            Assert.Equal(new[] { "Widget(s) not found. It may have been uninstalled from your machine." }, output.Messages);
            Assert.Single(User.Validate(new ExtensionInstance { WidgetCatalogId = "uninstalled" }).Messages);
        }

        [Fact]
        public void OnlyTheHostsMajorVersionUpToTheHostVersionIsSupported()
        {
            // 2.0.0 and 0.9.0 have another major version, 1.1.0 is above the host's 1.0.0, and
            // null has no version; each one is rejected by both validations.
            foreach (var version in new[] { "2.0.0", "1.1.0", "0.9.0", null })
            {
                clock.Version = version;
                Assert.Equal(new[] { "Could not launch Clock. Unsupported widget version." }, User.Validate(new ExtensionInstance { WidgetCatalogId = "clock" }).Messages);
                Assert.True(Load.Validate(new ExtensionInstance { WidgetCatalogId = "clock" }).IsError);
            }

            clock.Version = "1.0.0";
            Assert.False(User.Validate(new ExtensionInstance { WidgetCatalogId = "clock" }).IsError);
        }

        [Fact]
        public void RestoringCountsTheStoredRecordWhileAUserLaunchCountsOnlyTheOthers()
        {
            var stored = new ExtensionInstance { WidgetCatalogId = "clock" };
            launcher.Instances.AddInstance(stored);

            // The stored record counts as one of the maximum of one, so restoring it passes, while
            // a new user launch would make two and is refused.
            Assert.False(Load.Validate(stored).IsError);
            var refused = User.Validate(new ExtensionInstance { WidgetCatalogId = "clock" });
            Assert.Equal(new[] { "Could not launch Clock. Exceeded maximum allowed." }, refused.Messages);

            launcher.Instances.AddInstance(new ExtensionInstance { WidgetCatalogId = "clock", IsEnabled = false });
            // The disabled second record also counts, which makes two against the maximum of one.
            Assert.True(Load.Validate(stored).IsError);
        }

        [Fact]
        public void AnUnknownSkinFallsBackToTheFirstInstalledSkin()
        {
            Assert.Same(dark, Load.Validate(new ExtensionInstance { WidgetCatalogId = "clock", SkinCatalogId = "dark" }).SkinExtensionCatalog);
            // "removed" matches no installed skin, so the first one, light, is returned.
            Assert.Same(light, Load.Validate(new ExtensionInstance { WidgetCatalogId = "clock", SkinCatalogId = "removed" }).SkinExtensionCatalog);
        }

        public void Dispose() => launcher.Dispose();
    }
}
