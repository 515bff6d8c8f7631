/*
 * Wraps a serialized, inspector-editable value of type T in a MonoBehaviour and exposes it through
 * a plain get and set property.
 */
using UnityEngine;

namespace Uncle
{
	public class Statistic<T> : MonoBehaviour
	{
		[SerializeField]
		private T value;

		public T Value { get { return value; } set { this.value = value; } }
	}
}
