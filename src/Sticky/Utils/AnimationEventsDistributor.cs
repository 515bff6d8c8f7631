/*
 * Sends Unity messages named by a string to lists of GameObjects. Awake copies the serialized
 * entries into a dictionary keyed by identifier, and Forward looks names up there. Add keeps the
 * entries and the dictionary in step, merging targets into an identifier that is already present.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sticky.Utils {

    [System.Serializable]
    public class DistributionDescription {
        public string identifier = string.Empty;
        public List<GameObject> forwardTo = new List<GameObject>();
        public DistributionDescription(string identifier, IEnumerable<GameObject> forwardTo) {
            this.identifier = string.Intern(identifier);
            this.forwardTo = new List<GameObject>(forwardTo);
        }
    }

    [AddComponentMenu("Animation/Player Animation Events")]
    public class AnimationEventsDistributor : MonoBehaviour {
        public SendMessageOptions mode = SendMessageOptions.DontRequireReceiver;
        public List<DistributionDescription> entries = new List<DistributionDescription>();
        public Dictionary<string, List<GameObject>> indexed = new Dictionary<string, List<GameObject>>();

        /// <summary>
        /// A repeated identifier goes through Add, which appends its unseen targets to the first
        /// entry's list, the very list object stored in the dictionary.
        /// </summary>
        void Awake() {   
            foreach (var desc in entries) {
                if (indexed.ContainsKey(desc.identifier)) {
                    Add(desc);
                } else {
                    indexed.Add(desc.identifier, desc.forwardTo);
                }
            }
        }

        public bool Add(string identifier, params GameObject[] forwardTo) {
            var desc = new DistributionDescription(identifier, forwardTo);
            return Add(desc);
        }

        /// <summary>
        /// Returns true if the identifier is new or any new target was appended; a known identifier
        /// adds no second entry.
        /// </summary>
        public bool Add(DistributionDescription desc) {
            if (!indexed.ContainsKey(desc.identifier)) {
                entries.Add(desc);
                indexed.Add(desc.identifier, desc.forwardTo);
                return true;
            } else {
                var present = indexed[desc.identifier];
                bool retVal = false;
                foreach (GameObject each in desc.forwardTo) {
                    if (!present.Contains(each)) {
                        retVal = true;
                        present.Add(each);
                    }
                }
                return retVal;
            }
        }

        /// <summary>
        /// Example: "Hit&gt;&gt;3" sends Hit with the string "3" to each Hit target; plain "Hit"
        /// sends null as the value.
        /// </summary>
        public void Forward(string func) {
            // parse for value attribute
            string actualFunc = func;
            string value = null;
            if (func.Contains(">>")) {
                var funcAndValue = func.Split(new[] { ">>" }, System.StringSplitOptions.RemoveEmptyEntries);
                actualFunc = funcAndValue[0];
                value = funcAndValue[1];
            }

            // check if we know this function
            if (!indexed.ContainsKey(actualFunc)) {
                return;
            }

            // great, forward
            var forwardTargets = indexed[actualFunc];
            foreach (var each in forwardTargets) {
                // With the default mode, a target lacking that method raises no error.
                each.SendMessage(actualFunc, value, mode);
            }
        }
    }   
}
