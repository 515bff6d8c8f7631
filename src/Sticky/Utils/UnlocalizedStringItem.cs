/*
 * A StringItem holding literal text, returned as it is before the effect, so ForcedUpper still
 * upper-cases it.
 */
using System;

namespace Sticky.Utils
{
    [Serializable]
    public class UnlocalizedStringItem : StringItem
    {
        public string text;

        public UnlocalizedStringItem(string text, Effect effect = Effect.NoEffect)
        {
            this.text = text;
            this.effect = effect;
        }

        protected override string GetText()
        {
            return this.text;
        }
    }
}
