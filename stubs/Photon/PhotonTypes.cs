// Stand-in for the Photon client: the small types of the PUN 1.x classic API (targets, causes, room options, lobby, RPC info, stream).
using System.Collections.Generic;
using UnityEngine;

public enum PhotonTargets
{
	All,
	Others,
	MasterClient,
	AllBuffered,
	OthersBuffered
}

public enum DisconnectCause
{
	ExceptionOnConnect,
	Exception,
	TimeoutDisconnect,
	DisconnectByServer
}

/// <summary>
/// Only maxPlayers exists here; PUN's RoomOptions also has fields such as isVisible, isOpen and
/// customRoomProperties.
/// </summary>
public class RoomOptions
{
	public int maxPlayers;
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
}

public struct PhotonMessageInfo
{
	public PhotonPlayer sender;
	public PhotonView photonView;

	public PhotonMessageInfo(PhotonPlayer player, PhotonView view)
	{
		this.sender = player;
		this.photonView = view;
	}
}

public class PhotonStream
{
	private readonly bool write;
	private readonly List<object> data;
	private int currentItem;

	public PhotonStream(bool write, object[] incomingData)
	{
		this.write = write;
		this.data = incomingData == null ? new List<object>() : new List<object>(incomingData);
	}

	public bool isWriting => this.write;

	public bool isReading => !this.write;

	public void SendNext(object obj)
	{
		if (!this.write)
		{
			Debug.LogError("Error: you cannot write/send to a stream that you are reading from!");
			return;
		}
		this.data.Add(obj);
	}

	public object ReceiveNext()
	{
		if (this.write)
		{
			Debug.LogError("Error: you cannot read this stream that you are writing!");
			return null;
		}
		return this.data[this.currentItem++];
	}

	public object[] ToArray() => this.data.ToArray();
}
