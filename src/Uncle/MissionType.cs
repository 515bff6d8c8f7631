/*
 * The kinds of mission; Intro and Tutorial count as tutorial missions.
 */
namespace Uncle
{
	public enum MissionType
	{
		Elimination,
		Delivery,
		Prevention,
		LastManStanding,
		Intro,
		Tutorial
	}
}
