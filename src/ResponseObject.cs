/*
 * Holds one socket API reply. Create reads the "code", "message" and "data" entries of a parsed
 * Hashtable, turns the code into a ResponseCode and stores all three in read-only properties.
 */
using System;
using System.Collections;

/// <summary>
/// Socket API Response Object
/// </summary>
public class ResponseObject {
	public enum ResponseCode {
		SUCCESS = 1,
		INVALID_PARAMETERS = -1,
		NOT_LOGGED_IN = -2,
		UNAUTHORIZED = -3
	}

	public ResponseCode code {
		get;
		private set;
	}

	public string message {
		get;
		private set;
	}

	public System.Object data {
		get;
		private set;
	}

	public ResponseObject(ResponseCode code, string message, System.Object data) {

		this.code = code;
		this.message = message;
		this.data = data;
	}

	public static ResponseObject Create(Hashtable obj) {

		int codeVal = int.Parse(obj["code"].ToString());
		// Enum.ToObject does not check the number, so a code such as 5 still gives a ResponseCode
		// whose value is 5.
		ResponseCode code = (ResponseCode)Enum.ToObject(typeof(ResponseCode), codeVal);
		string message = obj["message"].ToString();
		System.Object data = obj["data"];

		return new ResponseObject(code, message, data);
	}
}
