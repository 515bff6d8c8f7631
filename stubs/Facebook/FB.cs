// Stand-in for the Facebook sign-in SDK (old Unity SDK surface): one local account, read at login from the JSON file named by the
// environment variable GAME_SOCIAL_ACCOUNT: { "id", "name", "picture" (URL), "access_token", "friends": [ { "id", "name" } ] }.
// Login succeeds for that account and fails with no file. The Graph API answers "/me" (or "/<id>") and "/me/friends". Answers come at once.
// EngineHost.Reset() puts the SDK back to not initialized and logged out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Facebook;
using UnityEngine;

public static class FB
{
	private const string AccountVariable = "GAME_SOCIAL_ACCOUNT";

	private static Account account;

	public static bool IsInitialized { get; private set; }

	public static bool IsLoggedIn => account != null;

	public static string UserId => account != null ? account.id : string.Empty;

	public static string AccessToken => account != null ? account.access_token : string.Empty;

	public static void Init(InitDelegate onInitComplete)
	{
		if (!IsInitialized)
		{
			GameObject go = new GameObject("UnityFacebookSDKPlugin");
			UnityEngine.Object.DontDestroyOnLoad(go);
			go.AddComponent<StandInLifetime>();
		}
		IsInitialized = true;
		if (onInitComplete != null)
		{
			onInitComplete();
		}
	}

	/// <summary>
	/// The scope is ignored and the account file alone decides, while the real SDK asks the user to
	/// grant those permissions.
	/// </summary>
	public static void Login(string scope, FacebookDelegate callback)
	{
		RequireInit();
		string error;
		account = ReadAccount(out error);
		FBResult result = account != null
			? new FBResult(JsonSerializer.Serialize(new Dictionary<string, object> { { "is_logged_in", true }, { "user_id", account.id }, { "access_token", account.access_token } }), null)
			: new FBResult(null, error);
		if (callback != null)
		{
			callback(result);
		}
	}

	public static void Logout()
	{
		RequireInit();
		account = null;
	}

	/// <summary>
	/// The method argument is ignored, while the real SDK sends the request with that HTTP method
	/// to the Graph API.
	/// </summary>
	public static void API(string query, HttpMethod method, FacebookDelegate callback)
	{
		RequireInit();
		callback(Answer(query));
	}

	internal static void StandInReset()
	{
		IsInitialized = false;
		account = null;
	}

	private static FBResult Answer(string query)
	{
		if (account == null)
		{
			return new FBResult(null, "An active access token must be used to query information about the current user.");
		}
		string path = query.Split('?')[0].Trim('/');
		string[] parts = path.Split('/');
		if (parts[0] != "me" && parts[0] != account.id)
		{
			return new FBResult(null, "Unsupported get request: " + query);
		}
		if (parts.Length == 1)
		{
			var me = new Dictionary<string, object>
			{
				{ "id", account.id },
				{ "name", account.name },
				{ "picture", new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", account.picture } } } } }
			};
			return new FBResult(JsonSerializer.Serialize(me), null);
		}
		if (parts.Length == 2 && parts[1] == "friends")
		{
			var friends = new List<Dictionary<string, object>>();
			foreach (Friend friend in account.friends ?? new Friend[0])
			{
				friends.Add(new Dictionary<string, object> { { "id", friend.id }, { "name", friend.name } });
			}
			return new FBResult(JsonSerializer.Serialize(new Dictionary<string, object> { { "data", friends } }), null);
		}
		return new FBResult(null, "Unsupported get request: " + query);
	}

	private static Account ReadAccount(out string error)
	{
		string path = Environment.GetEnvironmentVariable(AccountVariable);
		if (string.IsNullOrEmpty(path) || !File.Exists(path))
		{
			error = "Login failed: no account (set " + AccountVariable + " to the account settings file)";
			return null;
		}
		try
		{
			Account read = JsonSerializer.Deserialize<Account>(File.ReadAllText(path), new JsonSerializerOptions { IncludeFields = true });
			error = read != null && !string.IsNullOrEmpty(read.id) ? null : "Login failed: the account has no id";
			return error == null ? read : null;
		}
		catch (Exception e)
		{
			error = "Login failed: " + e.Message;
			return null;
		}
	}

	private static void RequireInit()
	{
		if (!IsInitialized)
		{
			throw new InvalidOperationException("FB.Init() has to be called first");
		}
	}

	private class Account
	{
		public string id;
		public string name;
		public string picture;
		public string access_token;
		public Friend[] friends;
	}

	private class Friend
	{
		public string id;
		public string name;
	}
}
