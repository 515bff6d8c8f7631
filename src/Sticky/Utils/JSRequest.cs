/*
 * Runs JavaScript in the hosting page from Unity and turns the page's reply into a typed result.
 * RunRequest wraps the subclass's script so that it can call cb(msg), creates a temporary
 * GameObject for the reply to reach, and waits until OnResponse parses the reply and destroys that
 * object. In the editor no script runs, and GetEditorResponse supplies the reply. RawJSRequest
 * hands the reply back unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Sticky.Utils
{
	public abstract class JSRequest<T> : Request<T>
	{
		public const string CALLBACK_FUNCTION_NAME = "cb";

		/// <summary>
		/// CreateJavascript and EscapeString both clear and reuse this buffer, so each must take
		/// ToString before the other runs. Static fields are per closed generic type.
		/// </summary>
		protected static StringBuilder codeBuilder = new StringBuilder();

		private GameObject receiver;

		protected abstract string GetScript();
		protected abstract T ParseResponse(string message);
		protected sealed override IEnumerator RunRequest() {
			if (Application.isEditor) {
				result = ParseResponse(GetEditorResponse());
				yield break;
			}
			receiver = new GameObject();
			receiver.name = "JSRequest" + receiver.GetHashCode();
			receiver.AddComponent<JSResponseReceiver>().onResponse = OnResponse;
			Application.ExternalEval(CreateJavascript(receiver.name, GetScript()));
			// Unity reports a destroyed object as null, and OnResponse destroys it. The script
			// must call cb(msg) for this loop to end.
			while (receiver != null) {
				yield return null;
			}
		}
		protected JSRequest() {

		}

		protected virtual string GetEditorResponse() {
			return string.Empty;
		}

		void OnComplete (Request<T> req )
		{
		}

		void OnResponse (string message )
		{
			result = ParseResponse(message);
			GameObject.Destroy(receiver);
		}

		private static string CreateJavascript(string receiver, string script) {
			codeBuilder.Length = 0;
			codeBuilder.Append("(function() { var go = '");
			codeBuilder.Append(receiver);
			codeBuilder.Append("'; var fn = '");
			codeBuilder.Append("OnJSResponse");
			codeBuilder.Append("'; var ");
			codeBuilder.Append(CALLBACK_FUNCTION_NAME);
			// cb forwards its argument to the receiver's OnJSResponse. The user script runs in an
			// inner function, so it can see cb.
			codeBuilder.Append(" = function(msg) { u.getUnity().SendMessage(go, fn, msg); }; (function() { ");
			codeBuilder.Append(script);
			codeBuilder.Append(" })(); })();");
			return codeBuilder.ToString();
		}

		private static readonly Dictionary<string, string> escapeSequences = new Dictionary<string, string> {
			{"\\", "\\\\"},
			{"'", "\\'"},
			{"\"", "\\\""},
			{"\r", "\\r"},
			{"\n", "\\n"},
			{"</", "<\\/"}
		};

		/// <summary>
		/// Replaces each key everywhere in the string. For example, a newline becomes \n and
		/// "&lt;/" is split, so the text cannot close a script tag.
		/// </summary>
		public static string EscapeString(string str) {
			codeBuilder.Length = 0;
			codeBuilder.Append(str);
			foreach (KeyValuePair<string, string> sequence in escapeSequences) {
				codeBuilder.Replace(sequence.Key, sequence.Value);
			}
			return codeBuilder.ToString();
		}
	}

	public class RawJSRequest : JSRequest<string>
	{
		private string script;

		public RawJSRequest (string script)
		{
			this.script = script;
		}

		protected override string GetScript ()
		{
			return script;
		}

		protected override string ParseResponse (string message)
		{
			return message;
		}

		public static void Run(string script, Action<string> callback=null) {
			var req = new RawJSRequest(script);
			req.onComplete+= delegate(Request<string> obj) {
				if(callback!=null) {
					callback(obj.result);
				}
			};
			req.Start();
		}
	}
}
