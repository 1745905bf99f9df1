// Stand-in helper (no Unity or package counterpart): a hidden, scene-surviving MonoBehaviour on
// which the package stand-ins (Heyzap, TrashMan, Purchasing) run their later-frame work.
using System;
using System.Collections;
using UnityEngine;

namespace StandIn
{
	internal sealed class PackageRunner : MonoBehaviour
	{
		static PackageRunner live;

		static PackageRunner Live
		{
			get
			{
				// Re-created after a Reset or a Destroy (Unity null).
				if (live == null)
				{
					var go = new GameObject("StandIn.PackageRunner");
					go.hideFlags = HideFlags.HideAndDontSave;
					DontDestroyOnLoad(go);
					live = go.AddComponent<PackageRunner>();
				}
				return live;
			}
		}

		// Runs the steps one per frame, starting next frame.
		internal static void Frames(params Action[] steps)
		{
			Live.StartCoroutine(RunFrames(steps));
		}

		// Runs the action after that many seconds of scaled time.
		internal static void After(float seconds, Action action)
		{
			Live.StartCoroutine(RunAfter(seconds, action));
		}

		static IEnumerator RunFrames(Action[] steps)
		{
			foreach (Action step in steps)
			{
				yield return null;
				step();
			}
		}

		static IEnumerator RunAfter(float seconds, Action action)
		{
			yield return new WaitForSeconds(seconds);
			action();
		}
	}
}
