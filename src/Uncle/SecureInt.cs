namespace Uncle
{
	/// <summary>
	/// An int kept masked in memory, so that a score cannot simply be searched for and changed.
	/// </summary>
	public struct SecureInt
	{
		private readonly int key;
		private readonly int masked;

		public SecureInt(int value)
		{
			this.key = UnityEngine.Random.Range(1, int.MaxValue);
			this.masked = value ^ this.key;
		}

		public static implicit operator SecureInt(int value)
		{
			return new SecureInt(value);
		}

		public static implicit operator int(SecureInt value)
		{
			return value.masked ^ value.key;
		}
	}
}
