/*
 * Supplies the launch checks used when stored widget instances are reloaded. The widget catalog
 * must exist, its version must be supported for the app's extension version, and the number of
 * instances of that widget must stay within the widget's maximum.
 */
using System.Collections.Generic;

using WindowsWidgets.Standard.Common.Models.Extension.Interfaces;
using WindowsWidgets.Standard.Common.Models.Services.Interfaces;
using WindowsWidgets.Standard.Common.Utilities.Extensions;
using WindowsWidgets.Standard.Core.Models.Repository.Core;
using WindowsWidgets.Standard.Repository.Main.Models.BLL.WindowsWidgets.Entities;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Contexts.Interfaces;
using WindowsWidgets.Standard.Repository.Main.Models.DAL.WindowsWidgets.Queries.Interfaces;

using Unity;

namespace WindowsWidgets.WPF.Core.Models.Repository.Validation
{
    public class LoadWidgetLaunchValidation : LaunchValidationBase
    {
        #region Constructor

        public LoadWidgetLaunchValidation(IUnityContainer unityContainer)
            : base(unityContainer)
        {
            // The base class keeps its container private, so this class stores its own reference
            // for the services its checks resolve.
            UnityContainer = unityContainer;
        }

        #endregion Constructor

        #region Property Injection

        private IUnityContainer UnityContainer { get; set; }

        #endregion Property Injection

        #region Private Properties

        private IWidgetRepository WidgetRepository {
            get => UnityContainer.Resolve<IWidgetRepository>();
        }

        private ICommonConstants CommonConstants {
            get => UnityContainer.Resolve<ICommonConstants>();
        }

        #endregion Private Properties
        /// <summary>
        /// A new list is built on each access, and the base reads it once per Validate call. The
        /// count check subtracts one before comparing: with MaximumInstances 3, a count of 3 gives
        /// 2 &lt; 3 and passes, while a count of 4 gives 3 &lt; 3 and fails.
        /// </summary>
        public override List<ValidationInput> WidgetValidations => new List<ValidationInput> {
            new ValidationInput() {
                // This check must stay first, because the later checks and their messages read
                // widget without testing it for null.
                IsValidCondition = (ExtensionInstance ext, ISkinExtensionCatalog skin, IWidgetExtensionCatalog widget) => widget != null,
                ErrorMsg = (IWidgetExtensionCatalog widget) => "Widget(s) not found. It may have been uninstalled from your machine."
            },
            new ValidationInput() {
                IsValidCondition = (ExtensionInstance ext, ISkinExtensionCatalog skin, IWidgetExtensionCatalog widget) => widget.Version.IsSupportedVersion(this.CommonConstants.ExtensionVersion),
                ErrorMsg = (IWidgetExtensionCatalog widget) => $"Could not launch {widget.DisplayName}. Unsupported widget version."
            },
            new ValidationInput() {
                IsValidCondition = (ExtensionInstance ext, ISkinExtensionCatalog skin, IWidgetExtensionCatalog widget) => this.WidgetRepository.GetQuery<IExtensionInstanceQuery>().NumberOfInstances(ext.WidgetCatalogId) - 1 < widget.MaximumInstances,
                ErrorMsg = (IWidgetExtensionCatalog widget) => $"Could not launch {widget.DisplayName}. Exceeded maximum allowed."
            }
        };
    }
}
