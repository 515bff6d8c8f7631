// Stand-in for the Photon client and server (PUN 1.x classic API), in process: this client is the only player in its rooms.
// Server answers and callback messages arrive on a later frame (sent to every GameObject, as PUN does); RPCs to this client run at once.
// Test-facing: PhotonNetwork.StandInServerAnswers (default true; false: the server answers nothing more and its clock
// PhotonNetwork.time stops), PhotonNetwork.StandInConnectionFail(cause) (the connection drops: OnConnectionFail, OnLeftRoom
// if in a room, OnDisconnectedFromPhoton), PhotonNetwork.StandInReset() (back to disconnected, no messages; EngineHost.Reset() does it too).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class PhotonNetwork
{
	private enum State
	{
		Disconnected,
		Connecting,
		OnMaster,
		Joining,
		Joined,
		Leaving,
		Disconnecting
	}

	private const int MaxViewIds = 1000;
	private const int StandInPing = 30;

	private static State state;
	private static bool serverAnswers = true;
	private static double clockOffset;
	private static double stoppedClock;
	private static Room currentRoom;
	private static string joiningRoom;
	private static PhotonPlayer localPlayer = new PhotonPlayer();
	private static int lastViewId;
	private static readonly List<GameObject> instantiated = new List<GameObject>();
	private static readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();
	private static Photon.StandInPump pump;
	private static bool spawning;
	private static int spawnOwner;
	private static object[] spawnData;

	public static bool autoJoinLobby { get; set; } = true;

	/// <summary>
	/// Only stored and reset here; nothing sends at this rate or at sendRateOnSerialize, unlike
	/// PUN, which uses both in its send loop.
	/// </summary>
	public static int sendRate { get; set; } = 20;

	public static int sendRateOnSerialize { get; set; } = 10;

	public static bool StandInServerAnswers
	{
		get { return serverAnswers; }
		set
		{
			if (value == serverAnswers)
			{
				return;
			}
			if (value)
			{
				clockOffset = stoppedClock - Time.realtimeSinceStartup;
			}
			else
			{
				stoppedClock = time;
			}
			serverAnswers = value;
		}
	}

	/// <summary>
	/// PUN gives the server's synchronized time; here it is the local realtime clock, with no
	/// server sync.
	/// </summary>
	public static double time => serverAnswers ? Time.realtimeSinceStartup + clockOffset : stoppedClock;

	public static bool connectedAndReady => state == State.OnMaster || state == State.Joined || state == State.Leaving;

	public static bool inRoom => state == State.Joined;

	public static Room room => currentRoom;

	public static bool isMasterClient => currentRoom != null;

	public static PhotonPlayer player => localPlayer;

	public static PhotonPlayer[] playerList => currentRoom != null ? new[] { localPlayer } : new PhotonPlayer[0];

	/// <summary>
	/// PUN counts the players on the whole server; here it is 1 when connected and 0 otherwise.
	/// </summary>
	public static int countOfPlayers => connectedAndReady ? 1 : 0;

	/// <summary>
	/// A fixed value, where PUN measures the round-trip time to the server.
	/// </summary>
	public static int GetPing() => StandInPing;

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (state != State.Disconnected)
		{
			Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
			return false;
		}
		state = State.Connecting;
		Later(ReachMaster);
		return true;
	}

	public static void Disconnect()
	{
		if (state == State.Disconnected)
		{
			Debug.LogWarning("Can't execute Disconnect() while not connected. Nothing changed.");
			return;
		}
		state = State.Disconnecting;
		Later(() => Drop(null));
	}

	public static void StandInConnectionFail(DisconnectCause cause)
	{
		if (state == State.Disconnected)
		{
			return;
		}
		state = State.Disconnecting;
		Later(() => Drop(cause));
	}

	/// <summary>
	/// roomOptions and typedLobby are ignored here, while PUN applies them, such as the room's
	/// player limit and the lobby it is listed in.
	/// </summary>
	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (state != State.OnMaster)
		{
			Debug.LogError("JoinOrCreateRoom failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
			return false;
		}
		if (string.IsNullOrEmpty(roomName))
		{
			Debug.LogError("JoinOrCreateRoom failed. A roomname is required. If you don't know one, how will you join?");
			return false;
		}
		state = State.Joining;
		joiningRoom = roomName;
		Later(() =>
		{
			// Rooms live only in this process and only while this client is in one: the room is always created.
			if (state != State.Joining || !serverAnswers)
			{
				return;
			}
			currentRoom = new Room(joiningRoom);
			localPlayer.ID = 1;
			lastViewId = 0;
			state = State.Joined;
			SendMonoMessage("OnCreatedRoom", null);
			SendMonoMessage("OnJoinedRoom", null);
		});
		return true;
	}

	public static bool LeaveRoom()
	{
		if (state != State.Joined)
		{
			Debug.LogWarning("Not sending leave operation. State is not 'Joined': " + state);
			return false;
		}
		state = State.Leaving;
		Later(() =>
		{
			if (state != State.Leaving || !serverAnswers)
			{
				return;
			}
			LeftRoomCleanup();
			state = State.Connecting;
			Later(ReachMaster);
		});
		return true;
	}

	/// <summary>
	/// The group argument is ignored, while PUN uses it as the interest group for the object's
	/// updates.
	/// </summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
	{
		if (!inRoom)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current state: " + state);
			return null;
		}
		return Spawn(prefabName, position, rotation, localPlayer.ID, data);
	}

	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, int group, object[] data)
	{
		if (!inRoom)
		{
			Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client should be in a room. Current state: " + state);
			return null;
		}
		return Spawn(prefabName, position, rotation, 0, data);
	}

	public static void Destroy(PhotonView targetView)
	{
		if (targetView == null)
		{
			Debug.LogError("Destroy(targetPhotonView) failed, cause targetPhotonView is null.");
			return;
		}
		Destroy(targetView.gameObject);
	}

	public static void Destroy(GameObject targetGo)
	{
		if (targetGo == null)
		{
			Debug.LogError("Failed to 'network-remove' GameObject because it's null.");
			return;
		}
		// Any GameObject is removed here without checks, while PUN first requires a PhotonView and
		// that this client controls the object.
		instantiated.Remove(targetGo);
		UnityEngine.Object.Destroy(targetGo);
	}

	public static void StandInReset()
	{
		state = State.Disconnected;
		serverAnswers = true;
		clockOffset = 0;
		currentRoom = null;
		localPlayer = new PhotonPlayer();
		instantiated.Clear();
		queue.Clear();
		spawning = false;
		autoJoinLobby = true;
		sendRate = 20;
		sendRateOnSerialize = 10;
	}

	internal static void StandInUpdate()
	{
		int frame = Time.frameCount;
		List<KeyValuePair<int, Action>> due = queue.FindAll(entry => entry.Key < frame);
		queue.RemoveAll(entry => entry.Key < frame);
		foreach (KeyValuePair<int, Action> entry in due)
		{
			entry.Value();
		}
	}

	// Gives a view its network identity once: the one being instantiated (readable in Awake of its siblings) or a plain scene view.
	internal static void SetUpView(PhotonView view)
	{
		if (view.StandInSetUp)
		{
			return;
		}
		view.StandInSetUp = true;
		if (spawning)
		{
			view.StandInViewId = spawnOwner * MaxViewIds + ++lastViewId;
			view.StandInOwnerId = spawnOwner;
			view.StandInData = spawnData;
		}
	}

	internal static void RPC(PhotonView view, string methodName, PhotonTargets target, object[] parameters)
	{
		if (currentRoom == null)
		{
			Debug.LogWarning("Cannot send RPCs in Lobby! RPC dropped.");
			return;
		}
		// Others reach nobody: this client is alone in the room.
		if (target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered)
		{
			ExecuteRpc(view, methodName, parameters);
		}
	}

	internal static void RPC(PhotonView view, string methodName, PhotonPlayer targetPlayer, object[] parameters)
	{
		if (currentRoom == null)
		{
			Debug.LogWarning("Cannot send RPCs in Lobby, only processed locally");
			return;
		}
		if (targetPlayer == null)
		{
			Debug.LogError("Cannot send RPC " + methodName + " to a null player.");
			return;
		}
		if (targetPlayer == localPlayer)
		{
			ExecuteRpc(view, methodName, parameters);
		}
	}

	// As with OwnershipOption.Request: the owner (or the master for a scene object), this client here, is asked.
	internal static void RequestOwnership(PhotonView view)
	{
		if (currentRoom == null)
		{
			return;
		}
		PhotonPlayer requester = localPlayer;
		Later(() =>
		{
			if (view != null && inRoom && requester == localPlayer)
			{
				SendMonoMessage("OnOwnershipRequest", new object[] { view, requester });
			}
		});
	}

	private static void ReachMaster()
	{
		if (state != State.Connecting || !serverAnswers)
		{
			return;
		}
		state = State.OnMaster;
		SendMonoMessage(autoJoinLobby ? "OnJoinedLobby" : "OnConnectedToMaster", null);
	}

	private static void Drop(object cause)
	{
		if (state != State.Disconnecting)
		{
			return;
		}
		if (cause != null)
		{
			SendMonoMessage("OnConnectionFail", cause);
		}
		LeftRoomCleanup();
		state = State.Disconnected;
		SendMonoMessage("OnDisconnectedFromPhoton", null);
	}

	private static void LeftRoomCleanup()
	{
		if (currentRoom == null)
		{
			return;
		}
		foreach (GameObject go in instantiated)
		{
			if (go != null)
			{
				UnityEngine.Object.Destroy(go);
			}
		}
		instantiated.Clear();
		currentRoom = null;
		localPlayer.ID = -1;
		SendMonoMessage("OnLeftRoom", null);
	}

	private static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int owner, object[] data)
	{
		GameObject prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
			return null;
		}
		if (prefab.GetComponent<PhotonView>() == null)
		{
			Debug.LogError("Failed to Instantiate prefab:" + prefabName + ". Prefab must have a PhotonView component.");
			return null;
		}
		GameObject go;
		bool outerSpawning = spawning;
		int outerOwner = spawnOwner;
		object[] outerData = spawnData;
		spawning = true;
		spawnOwner = owner;
		spawnData = data;
		try
		{
			go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
			foreach (PhotonView view in go.GetComponentsInChildren<PhotonView>(true))
			{
				SetUpView(view);
			}
		}
		finally
		{
			spawning = outerSpawning;
			spawnOwner = outerOwner;
			spawnData = outerData;
		}
		instantiated.Add(go);
		return go;
	}

	private static void ExecuteRpc(PhotonView view, string methodName, object[] parameters)
	{
		object[] args = parameters ?? new object[0];
		bool found = false;
		foreach (MonoBehaviour behaviour in view.GetComponents<MonoBehaviour>())
		{
			for (Type type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
			{
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (method.Name != methodName || !method.IsDefined(typeof(RPC), true))
					{
						continue;
					}
					ParameterInfo[] ps = method.GetParameters();
					object[] callArgs = args;
					if (ps.Length == args.Length + 1 && ps[args.Length].ParameterType == typeof(PhotonMessageInfo))
					{
						callArgs = new object[args.Length + 1];
						args.CopyTo(callArgs, 0);
						callArgs[args.Length] = new PhotonMessageInfo(localPlayer, view);
					}
					if (!Fits(ps, callArgs))
					{
						continue;
					}
					found = true;
					method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, callArgs, null);
				}
			}
		}
		if (!found)
		{
			Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + methodName + "\" marked with the [RPC](C#) property that takes " + args.Length + " argument(s).");
		}
	}

	private static bool Fits(ParameterInfo[] ps, object[] args)
	{
		if (ps.Length != args.Length)
		{
			return false;
		}
		for (int i = 0; i < ps.Length; i++)
		{
			Type t = ps[i].ParameterType;
			if (args[i] == null ? t.IsValueType : !t.IsInstanceOfType(args[i]))
			{
				return false;
			}
		}
		return true;
	}

	private static void Later(Action action)
	{
		if (pump == null)
		{
			GameObject go = new GameObject("PhotonMono");
			UnityEngine.Object.DontDestroyOnLoad(go);
			pump = go.AddComponent<Photon.StandInPump>();
		}
		queue.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
	}

	// PUN's SendMonoMessage: the message goes to each GameObject that has a MonoBehaviour.
	private static void SendMonoMessage(string methodName, object parameter)
	{
		List<GameObject> targets = new List<GameObject>();
		HashSet<GameObject> seen = new HashSet<GameObject>();
		foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
		{
			if (seen.Add(behaviour.gameObject))
			{
				targets.Add(behaviour.gameObject);
			}
		}
		foreach (GameObject go in targets)
		{
			if (go != null)
			{
				go.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
