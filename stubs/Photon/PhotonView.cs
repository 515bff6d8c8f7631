// Stand-in for the Photon client: PhotonView (network identity of a GameObject, instantiation data, RPCs, ownership).
using System;
using UnityEngine;

public class PhotonView : MonoBehaviour
{
	[NonSerialized] internal bool StandInSetUp;
	[NonSerialized] internal int StandInViewId;
	[NonSerialized] internal int StandInOwnerId;
	[NonSerialized] internal object[] StandInData;

	public int viewID
	{
		get
		{
			PhotonNetwork.SetUpView(this);
			return this.StandInViewId;
		}
	}

	public int ownerId
	{
		get
		{
			PhotonNetwork.SetUpView(this);
			return this.StandInOwnerId;
		}
	}

	public bool isMine => this.ownerId == PhotonNetwork.player.ID || (PhotonPlayer.Find(this.ownerId) == null && PhotonNetwork.isMasterClient);

	public object[] instantiationData
	{
		get
		{
			PhotonNetwork.SetUpView(this);
			return this.StandInData;
		}
	}

	private void Awake()
	{
		PhotonNetwork.SetUpView(this);
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.RPC(this, methodName, target, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		PhotonNetwork.RPC(this, methodName, targetPlayer, parameters);
	}

	public void RequestOwnership()
	{
		PhotonNetwork.RequestOwnership(this);
	}

	public void TransferOwnership(int newOwnerId)
	{
		PhotonNetwork.SetUpView(this);
		// Only the local owner ID changes; PUN also sends the transfer to the other players in the
		// room.
		this.StandInOwnerId = newOwnerId;
	}

	public override string ToString() => string.Format("View ({0}) on {1}{2}", this.viewID, this.gameObject != null ? this.gameObject.name : "GO==null", this.ownerId == 0 ? " (scene)" : string.Empty);
}
