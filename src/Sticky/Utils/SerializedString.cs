/*
 * Wraps another StringItem, so one serialized field can hold either a localized or a plain text.
 * The factory methods choose which kind, and GetText forwards to the wrapped item.
 */
using System;
using Sticky.Utils.Localization;

namespace Sticky.Utils
{
    /// <summary>
    /// A text set in the editor, localized or not.
    /// </summary>
    [Serializable]
    public class SerializedString : StringItem
    {
        public StringItem value;

        public static SerializedString CreateLocalized(string sheet, string key, Effect effect = Effect.NoEffect)
        {
            return new SerializedString { value = new LocalizedStringItem(sheet, key, effect) };
        }

        public static SerializedString CreateUnlocalized(string text)
        {
            return new SerializedString { value = new UnlocalizedStringItem(text) };
        }

        /// <summary>
        /// The wrapped item's own effect is applied inside its Value, then this wrapper's effect on
        /// top; the factories leave the wrapper's effect at NoEffect.
        /// </summary>
        protected override string GetText()
        {
            return this.value.Value;
        }
    }
}
