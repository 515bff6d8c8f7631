using System;

namespace Sticky.Utils
{
    /// <summary>
    /// A text to show, with an effect applied to it.
    /// </summary>
    [Serializable]
    public abstract class StringItem
    {
        public enum Effect
        {
            NoEffect,
            ForcedUpper
        }

        public Effect effect;

        public string Value
        {
            get
            {
                var text = this.GetText();
                return this.effect == Effect.ForcedUpper ? text.ToUpperInvariant() : text;
            }
        }

        protected abstract string GetText();
    }
}
