using System;
using System.Globalization;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WindowsWidgets.Standard.Core.ViewModels.Controls.Entities.Windows
{
    /// <summary>
    /// Edits the skin data of one widget: its opacity and its three colours.
    /// </summary>
    public class ResourceColorChooserViewModel : ViewModelBase
    {
        #region Private Fields

        private string opacity = string.Empty;
        private string backgroundColor = string.Empty;
        private string primaryColor = string.Empty;
        private string secondaryColor = string.Empty;

        #endregion

        #region Public Properties

        public string Opacity { get => opacity; set => Set(ref opacity, value); }

        public string BackgroundColor { get => backgroundColor; set => Set(ref backgroundColor, value); }

        public string PrimaryColor { get => primaryColor; set => Set(ref primaryColor, value); }

        public string SecondaryColor { get => secondaryColor; set => Set(ref secondaryColor, value); }

        /// <summary>
        /// Gets or sets the skin data JSON { Opacity, BackgroundColor, PrimaryColor, SecondaryColor }.
        /// Empty or invalid JSON gives empty values; when every value is empty the JSON is empty.
        /// </summary>
        public string SkinSettings
        {
            get
            {
                if (string.IsNullOrEmpty(Opacity) && string.IsNullOrEmpty(BackgroundColor) && string.IsNullOrEmpty(PrimaryColor) && string.IsNullOrEmpty(SecondaryColor))
                {
                    return string.Empty;
                }

                // A number stays a number, so the widget reads the opacity as it wrote it.
                var json = new JObject
                {
                    ["Opacity"] = double.TryParse(Opacity, NumberStyles.Float, CultureInfo.InvariantCulture, out double opacityValue) ? new JValue(opacityValue) : new JValue(Opacity ?? string.Empty),
                    ["BackgroundColor"] = BackgroundColor ?? string.Empty,
                    ["PrimaryColor"] = PrimaryColor ?? string.Empty,
                    ["SecondaryColor"] = SecondaryColor ?? string.Empty
                };
                return json.ToString(Formatting.None);
            }
            set
            {
                JObject json = null;
                try
                {
                    json = string.IsNullOrWhiteSpace(value) ? null : JObject.Parse(value);
                }
                catch (JsonException)
                {
                }

                Opacity = ReadValue(json, "Opacity");
                BackgroundColor = ReadValue(json, "BackgroundColor");
                PrimaryColor = ReadValue(json, "PrimaryColor");
                SecondaryColor = ReadValue(json, "SecondaryColor");
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Private Methods

        private static string ReadValue(JObject json, string name)
            => json?[name] is JValue value ? Convert.ToString(value.Value, CultureInfo.InvariantCulture) ?? string.Empty : string.Empty;

        #endregion
    }
}
