// Stand-in for Unity's coroutine scheduler: resumes each coroutine at the point its yield names.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();
		static int fixedSteps;

		public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (owner.gameObject != null && !owner.gameObject.live)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.routine = routine;
			c.methodName = methodName;
			running.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			MonoBehaviour owner = c.owner;
			if (owner.destroyed || (owner.gameObject != null && !owner.gameObject.live))
			{
				Finish(c);
				return;
			}
			bool more;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (c.done) return;
			if (!more)
			{
				Finish(c);
				return;
			}
			object y = c.routine.Current;
			c.wait = y;
			c.waitFrame = Time.frameCount;
			c.waitingFor = null;
			if (y is WaitForSeconds) c.resumeTime = Time.time + ((WaitForSeconds)y).seconds;
			else if (y is WaitForFixedUpdate) c.waitFrame = fixedSteps;
			else if (y is Coroutine && !((Coroutine)y).done) c.waitingFor = (Coroutine)y;
		}

		// Ends a coroutine; those that waited for it go on at once.
		static void Finish(Coroutine c)
		{
			c.done = true;
			running.Remove(c);
			foreach (Coroutine w in running.ToArray())
				if (w.waitingFor == c && !w.done) Step(w);
		}

		public static void Stop(MonoBehaviour owner, string methodName)
		{
			List<Coroutine> stopped = running.FindAll(c => c.owner == (object)owner && (methodName == null || c.methodName == methodName));
			foreach (Coroutine c in stopped) c.done = true;
			foreach (Coroutine c in stopped) Finish(c);
		}

		public static void Clear()
		{
			running.Clear();
			fixedSteps = 0;
		}

		// After Update: next-frame waits (null, numbers, anything else) and WaitForSeconds that are due.
		public static void ResumeFrame()
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done || c.waitingFor != null || c.waitFrame >= Time.frameCount) continue;
				if (c.wait is WaitForFixedUpdate || c.wait is WaitForEndOfFrame) continue;
				if (c.wait is WaitForSeconds && Time.time < c.resumeTime) continue;
				Step(c);
			}
		}

		public static void ResumeFixed()
		{
			fixedSteps++;
			foreach (Coroutine c in running.ToArray())
				if (!c.done && c.wait is WaitForFixedUpdate && c.waitFrame < fixedSteps) Step(c);
		}

		public static void ResumeEndOfFrame()
		{
			foreach (Coroutine c in running.ToArray())
				if (!c.done && c.wait is WaitForEndOfFrame) Step(c);
		}
	}
}
