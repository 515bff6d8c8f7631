// Stand-in for the Photon client and server: the room this client is in (it is alone in it).
using ExitGames.Client.Photon;

public class Room
{
	private readonly Hashtable properties = new Hashtable();

	internal Room(string name)
	{
		this.name = name;
	}

	public string name { get; }

	public int playerCount => PhotonNetwork.playerList.Length;

	public Hashtable customProperties => this.properties;

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet != null)
		{
			this.properties.StandInMerge(propertiesToSet);
		}
	}
}
