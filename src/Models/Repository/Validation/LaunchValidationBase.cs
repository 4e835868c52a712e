/*
 * Validates a stored extension instance before it is launched. Validate looks up the instance's
 * skin and widget catalogs, wraps them with the instance in a ValidatedOutput, and applies the
 * checks a subclass supplies through WidgetValidations. Subclasses define the rules, while this
 * class defines the lookup and the stop-at-first-failure order.
 */
using System.Collections.Generic;
using System.Linq;

using WindowsWidgets.Standard.Common.Models.Extension.Interfaces;
using WindowsWidgets.Standard.Core.Models.Repository.Core;
using WindowsWidgets.Standard.Core.Models.Repository.Interfaces;
using WindowsWidgets.Standard.Repository.Main.Models.BLL.WindowsWidgets.Entities;

using Unity;

namespace WindowsWidgets.WPF.Core.Models.Repository.Validation
{
    public abstract class LaunchValidationBase
    {
        #region Constructor

        public LaunchValidationBase(IUnityContainer unityContainer)
        {
            UnityContainer = unityContainer;
        }

        #endregion Constructor

        #region Property Injection

        private IUnityContainer UnityContainer { get; set; }

        #endregion Property Injection

        #region Private Properties
        private IAddOnRepository AddOnRepository {
            get => UnityContainer.Resolve<IAddOnRepository>();
        }
        #endregion Private Properties
        /// <summary>
        /// Checks run in list order, so a check can rely on earlier checks having passed.
        /// </summary>
        public abstract List<ValidationInput> WidgetValidations { get; }

        /// <summary>
        /// Master Validator
        /// </summary>
        /// <param name="extensionInstance"></param>
        /// <returns></returns>
        public ValidatedOutput Validate(ExtensionInstance extensionInstance)
        {
            // An unknown SkinCatalogId falls back to the first skin catalog, and the result is
            // null only when no skin catalogs exist. The widget catalog has no fallback and may be
            // null.
            var skinCatalog = AddOnRepository.GetExtensionCatalogs<ISkinExtensionCatalog>().FirstOrDefault(p => p.GuidIdentifier == extensionInstance.SkinCatalogId) ??
                              AddOnRepository.GetExtensionCatalogs<ISkinExtensionCatalog>().FirstOrDefault();
            var widgetCatalog = AddOnRepository.GetExtensionCatalogs<IWidgetExtensionCatalog>().FirstOrDefault(p => p.GuidIdentifier == extensionInstance.WidgetCatalogId);
            ValidatedOutput validatedOutput = new ValidatedOutput(extensionInstance, skinCatalog, widgetCatalog);

            // Only the first failing check adds a message and sets IsError; the remaining checks
            // are not evaluated.
            foreach (var item in WidgetValidations) {
                if (!item.IsValidCondition(extensionInstance, skinCatalog, widgetCatalog)) {
                    validatedOutput.Messages.Add(item.ErrorMsg(widgetCatalog));
                    validatedOutput.IsError = true;
                    break;
                }
            }

            return validatedOutput;
        }
    }
}
