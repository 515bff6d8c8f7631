// Stand-in for the Photon client: PhotonPlayer. Only the local player exists; its ID is its actor number in the room (-1 outside).
using ExitGames.Client.Photon;
using UnityEngine;

public class PhotonPlayer
{
	private readonly Hashtable properties = new Hashtable();
	private string nameField = string.Empty;

	internal PhotonPlayer()
	{
		this.ID = -1;
	}

	public int ID { get; internal set; }

	public bool isLocal => this == PhotonNetwork.player;

	public string name
	{
		get { return this.nameField; }
		set
		{
			if (!this.isLocal)
			{
				Debug.LogError("Error: Cannot change the name of a remote player!");
				return;
			}
			this.nameField = value;
		}
	}

	public Hashtable customProperties => this.properties;

	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet != null)
		{
			this.properties.StandInMerge(propertiesToSet);
		}
	}

	public static PhotonPlayer Find(int ID)
	{
		PhotonPlayer local = PhotonNetwork.player;
		// Only the local player can be found, and only inside a room; real PUN finds every player
		// in the room.
		return PhotonNetwork.room != null && local.ID == ID ? local : null;
	}

	public override string ToString() => string.IsNullOrEmpty(this.nameField) ? string.Format("#{0:00}", this.ID) : string.Format("#{0:00} '{1}'", this.ID, this.nameField);
}
