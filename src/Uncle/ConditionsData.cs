/*
 * Serializable record exposing an identifier, a list of condition type names and a cutscene flag
 * through read-only properties.
 */
using UnityEngine;

using Sticky.Utils;

namespace Uncle
{
    [System.Serializable]
    public class ConditionsData
    {
        [SerializeField]
        private string identifier;

        /// <summary>
        /// Each entry is a string chosen in the editor, not a condition object.
        /// </summary>
        [SerializeField]
        [TypeDropdown(typeof (ICondition), null)]
        private string[] conditions;

        [SerializeField]
        private bool endsWithCutscene;

        /// <summary>
        /// Returns the stored array itself, so callers can change its elements.
        /// </summary>
        public string[] Conditions { get { return conditions; } }
        public string Identifier { get { return identifier; } }
        public bool EndsWithCutscene { get { return endsWithCutscene; } }
    }                   
}
