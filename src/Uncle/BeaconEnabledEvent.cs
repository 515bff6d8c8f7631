/*
 * Event payload carrying the mission beacon that has been enabled.
 */
namespace Uncle
{
    public class BeaconEnabledEvent
    {
        public BeaconEnabledEvent( MissionBeacon beacon )
        {
            Beacon = beacon;
        }

        public MissionBeacon Beacon { get; private set; }
    }
}
