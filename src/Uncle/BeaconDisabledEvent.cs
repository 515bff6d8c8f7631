/*
 * Event payload carrying the mission beacon that has been disabled.
 */
namespace Uncle
{
    public class BeaconDisabledEvent
    {
        public BeaconDisabledEvent( MissionBeacon beacon )
        {
            Beacon = beacon;
        }

        public MissionBeacon Beacon { get; private set; }
    }
}
