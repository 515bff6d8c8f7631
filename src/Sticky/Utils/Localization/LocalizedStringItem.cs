/*
 * Builds its text from a localization sheet entry, filling named "{name}" placeholders with other
 * string items each time the text is requested.
 */
using System;
using System.Collections.Generic;

namespace Sticky.Utils.Localization
{
    /// <summary>
    /// A text of a localization sheet; "{name}" in it is replaced by the parameter of that name.
    /// </summary>
    [Serializable]
    public class LocalizedStringItem : StringItem
    {
        public string sheet;
        public string key;

        /// <summary>
        /// Filled by SetParameter, where a second call with the same name replaces the earlier
        /// value.
        /// </summary>
        private readonly Dictionary<string, StringItem> parameters = new Dictionary<string, StringItem>();

        public LocalizedStringItem(string sheet, string key, Effect effect = Effect.NoEffect)
        {
            this.sheet = sheet;
            this.key = key;
            this.effect = effect;
        }

        public void SetParameter(string name, StringItem value)
        {
            this.parameters[name] = value;
        }

        protected override string GetText()
        {
            var text = global::Localization.Get(this.sheet, this.key);
            // Each replacement runs on the text as changed by the ones before, in dictionary
            // order, so a value that itself contains a placeholder may be filled by a later
            // parameter. Example: "Score {points}" with points = "12" gives "Score 12".
            foreach (var parameter in this.parameters)
            {
                text = text.Replace("{" + parameter.Key + "}", parameter.Value.Value);
            }

            return text;
        }
    }
}
