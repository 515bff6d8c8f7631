/*
 * A Lookup over cover points that stores the include condition and the optional source collection
 * on the base and fills itself at once; UpdateLookup runs the same Refresh again.
 */
using System.Collections.Generic;
using Sticky.Utils;

namespace Uncle {

    public class CoverPointLookup : Lookup<CoverPoint> {

		public CoverPointLookup( IncludeCondition condition, IEnumerable<CoverPoint> collection = null )
            : base() {

			this.condition = condition;
			this.collection = collection;

            Refresh();
        }

        public void UpdateLookup() {
            Refresh();
        }
    }
}
