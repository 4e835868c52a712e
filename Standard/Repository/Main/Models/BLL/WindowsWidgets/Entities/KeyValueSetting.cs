/*
 * A string key and value pair; SeedDb finds settings by Key.
 */
namespace WindowsWidgets.Standard.Repository.Main.Models.BLL.WindowsWidgets.Entities
{
    public class KeyValueSetting
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
