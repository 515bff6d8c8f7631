/*
 * A Unity property attribute that carries lower and upper limits and a hardLimit flag, which
 * defaults to true; the constructor only stores these values.
 */
using UnityEngine;

namespace Sticky.Utils {
    public class MinMaxRangeAttribute : PropertyAttribute {
        public readonly float minLimit = 0f;
        public readonly float maxLimit = 1f;
        public readonly bool hardLimit = true;

        public MinMaxRangeAttribute(float minLimit, float maxLimit, bool hardLimit = true) {
            this.minLimit = minLimit;
            this.maxLimit = maxLimit;
            this.hardLimit = hardLimit;
        }
    }
}
