/*
 * Renders a serialized string item into the sibling Text component, substituting named variables,
 * and mirrors its own enabled state onto that Text. UpdateText, SetVariable and OnEnable all
 * re-render at once, so the label follows changes without a per-frame update.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Sticky.Utils
{
    /// <summary>
    /// Shows a text item on the Text beside it, which shows only while this is enabled; "{name}" in it is replaced by
    /// the variable of that name.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class LocalizedText : MonoBehaviour
    {
        [SerializeField]
        private SerializedString text;

        /// <summary>
        /// Kept across UpdateText calls, so variables set earlier also apply to a newly set item.
        /// </summary>
        private readonly Dictionary<string, StringItem> variables = new Dictionary<string, StringItem>();

        public void UpdateText(StringItem item)
        {
            this.text = new SerializedString { value = item };
            this.Refresh();
        }

        public void SetVariable(string name, StringItem value)
        {
            this.variables[name] = value;
            this.Refresh();
        }

        protected void OnEnable()
        {
            this.GetComponent<Text>().enabled = true;
            this.Refresh();
        }

        protected void OnDisable()
        {
            // The Text may already be destroyed when this is disabled during teardown, so it is
            // checked before use.
            var label = this.GetComponent<Text>();
            if (label != null)
            {
                label.enabled = false;
            }
        }

        private void Refresh()
        {
            // Until an item is set there is nothing to render, and the Text keeps whatever it
            // showed.
            if (this.text == null || this.text.value == null)
            {
                return;
            }

            var value = this.text.Value;
            foreach (var variable in this.variables)
            {
                // Same rule as LocalizedStringItem's parameters: replacements apply in dictionary
                // order to the growing string.
                value = value.Replace("{" + variable.Key + "}", variable.Value.Value);
            }

            this.GetComponent<Text>().text = value;
        }
    }
}
