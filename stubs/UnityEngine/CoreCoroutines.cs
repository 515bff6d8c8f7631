// Stand-in for the Unity engine: coroutines and what they can wait for.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float Seconds;

		public WaitForSeconds(float seconds)
		{
			this.Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Only isDone exists; Unity's AsyncOperation also has progress and allowSceneActivation.
		/// </summary>
		public bool isDone { get; private set; }

		internal AsyncOperation()
		{
			EngineHost.AsyncOperationNextFrame(this);
		}

		internal void EngineComplete() => this.isDone = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour Owner;
		internal IEnumerator Routine;
		internal string MethodName;
		internal bool Finished;
		internal readonly List<Coroutine> Waiters = new List<Coroutine>();
		internal object Waiting;
		internal float WaitUntil;
		internal int YieldFrame;
		internal int YieldEndOfFrame;

		internal bool Ready(bool endOfFrame)
		{
			if (this.Waiting is WaitForEndOfFrame)
			{
				return endOfFrame && this.YieldEndOfFrame < EngineCoroutines.EndOfFrameCount;
			}
			if (endOfFrame || this.YieldFrame >= Time.frameCount || this.Waiting is Coroutine)
			{
				return false;
			}
			switch (this.Waiting)
			{
				case WaitForSeconds _: return Time.time >= this.WaitUntil;
				case AsyncOperation op: return op.isDone;
				case WWW www: return www.isDone;
				default: return true;
			}
		}
	}

	internal static class EngineCoroutines
	{
		private static readonly List<Coroutine> running = new List<Coroutine>();
		internal static int EndOfFrameCount;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { Owner = owner, Routine = routine, MethodName = methodName };
			running.Add(c);
			Advance(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.Owner == (object)owner && match(c))
				{
					c.Finished = true;
					running.Remove(c);
				}
			}
		}

		internal static void Clear()
		{
			running.Clear();
			EndOfFrameCount = 0;
		}

		internal static void Resume(bool endOfFrame)
		{
			if (endOfFrame)
			{
				EndOfFrameCount++;
			}
			foreach (Coroutine c in running.ToArray())
			{
				if (!c.Finished && c.Ready(endOfFrame))
				{
					Advance(c);
				}
			}
		}

		private static void Advance(Coroutine c)
		{
			while (!c.Finished)
			{
				bool more;
				try
				{
					more = c.Routine.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
				}
				if (c.Finished)
				{
					return;
				}
				if (!more)
				{
					Finish(c);
					return;
				}
				object y = c.Routine.Current;
				c.Waiting = y;
				c.YieldFrame = Time.frameCount;
				c.YieldEndOfFrame = EndOfFrameCount;
				if (y is WaitForSeconds ws)
				{
					c.WaitUntil = Time.time + ws.Seconds;
				}
				else if (y is IEnumerator nested)
				{
					y = c.Waiting = Start(c.Owner, nested, null);
				}
				if (y is Coroutine other)
				{
					if (!other.Finished)
					{
						other.Waiters.Add(c);
						return;
					}
					continue;
				}
				return;
			}
		}

		private static void Finish(Coroutine c)
		{
			c.Finished = true;
			running.Remove(c);
			foreach (Coroutine waiter in c.Waiters)
			{
				if (!waiter.Finished)
				{
					Advance(waiter);
				}
			}
		}
	}
}
