using Sticky.Utils.Services;

namespace Uncle
{
	/// <summary>
	/// The kind of weapon recommended for the coming mission; pistols until a briefing says otherwise.
	/// </summary>
	public class RecommendedWeaponService : IService
	{
		public RecommendedWeaponService()
		{
			this.RecommendedAmmoType = AmmoType.PistolAmmo;
		}

		public AmmoType? RecommendedAmmoType { get; private set; }

		public void Set(AmmoType ammoType)
		{
			this.RecommendedAmmoType = ammoType;
		}
	}
}
