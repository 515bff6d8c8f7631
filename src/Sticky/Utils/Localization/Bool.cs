namespace Sticky.Utils.Localization
{
    /// <summary>
    /// A yes/no setting of a localization sheet, such as whether the language uses metric units.
    /// </summary>
    public class Bool
    {
        private readonly string sheet;
        private readonly string key;
        private readonly bool defaultValue;

        public Bool(string sheet, string key, bool defaultValue)
        {
            this.sheet = sheet;
            this.key = key;
            this.defaultValue = defaultValue;
        }

        public static implicit operator bool(Bool setting)
        {
            bool value;
            return global::Localization.TryGet(setting.sheet, setting.key, out string text) && bool.TryParse(text, out value)
                ? value
                : setting.defaultValue;
        }
    }
}
