// Stand-in for DOTween (DG.Tweening): a small tween engine of its own — Tween, Tweener and Sequence, the
// enums and delegates they take, and the hidden runner that advances them on the engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate void TweenCallback<in T>(T value);

	public enum Ease { Linear, InSine, OutSine, InOutSine, OutQuad, InOutQuad, OutCubic, OutQuart, InBack, OutBounce, OutFlash }
	public enum LoopType { Restart, Yoyo }
	public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
	public enum ScrambleMode { None, All, Uppercase, Lowercase, Numerals, Custom }
	public enum UpdateType { Normal, Late, Fixed, Manual }

	public abstract class Tween
	{
		internal object target;
		internal bool unityTarget;
		internal GameObject link;
		internal float duration, delay, delayLeft, elapsed;
		internal int loops = 1, loopIndex = -1, epoch;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal UpdateType updateType;
		internal bool independent, active = true, playing = true, started, playedOnce, complete;
		internal Sequence parent;
		internal TweenCallback onStart, onComplete;

		internal Tween() { }

		// Safe mode: a tween on a destroyed (or never given) Unity object dies quietly; so does one
		// whose linked GameObject was destroyed.
		internal bool TargetLost => (unityTarget && (target as UnityEngine.Object) == null) || (!ReferenceEquals(link, null) && link == null);
		internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

		internal virtual void Startup() { }
		// t: time inside the current loop (yoyo direction already applied), 0..duration.
		internal abstract void Apply(float t, bool update);

		internal void Advance(float dt)
		{
			if (!active || !playing) return;
			if (delayLeft > 0f)
			{
				delayLeft -= dt;
				if (delayLeft > 0f) return;
				dt = -delayLeft;
				delayLeft = 0f;
			}
			Goto(elapsed + dt, true);
			if (complete && active) KillNow();
		}

		// Moves to `to` seconds after the start (delay excluded). `update` false is a jump (Complete):
		// OnStart and a sequence's own callbacks are skipped, OnComplete still fires.
		internal void Goto(float to, bool update)
		{
			if (!active) return;
			if (TargetLost) { KillNow(); return; }
			int my = ++epoch;
			if (!started)
			{
				started = true;
				if (!Safe(Startup)) return;
			}
			if (!playedOnce && update)
			{
				playedOnce = true;
				Call(onStart);
				if (my != epoch || !active) return;
			}
			bool wasComplete = complete;
			elapsed = to;
			complete = loops >= 0 && to >= FullDuration;
			int idx = 0;
			float local = 0f;
			if (complete) { idx = Math.Max(loops - 1, 0); local = duration; }
			else if (duration > 0f) { idx = (int)(to / duration); local = to - idx * duration; }
			if (loopIndex >= 0 && idx > loopIndex)
			{
				// Finish the loop that was left before starting the new one.
				int last = loopIndex;
				if (!Safe(() => Apply(Backward(last) ? 0f : duration, update)) || my != epoch) return;
			}
			loopIndex = idx;
			if (!Safe(() => Apply(Backward(idx) ? duration - local : local, update))) return;
			if (my != epoch || !active) return;
			if (complete && !wasComplete) Call(onComplete);
		}

		bool Backward(int loop) { return loopType == LoopType.Yoyo && loop % 2 == 1; }

		bool Safe(Action action)
		{
			try { action(); return true; }
			catch (Exception e) { SafeModeCaught(e); KillNow(); return false; }
		}

		internal static void Call(TweenCallback callback)
		{
			if (callback == null) return;
			try { callback(); }
			catch (Exception e) { SafeModeCaught(e); }
		}

		// As DOTween's safe mode does, an error inside a tween is caught and logged as a warning.
		static void SafeModeCaught(Exception e)
		{
			Debug.LogWarning("DOTween safe mode caught an error inside a tween: " + e);
		}

		internal virtual void KillNow()
		{
			if (!active) return;
			active = playing = false;
			TweenManager.Remove(this);
		}
	}

	public sealed class Tweener : Tween
	{
		internal Action startup;
		internal Action<float> setter;

		internal Tweener() { }

		internal override void Startup() { startup?.Invoke(); }
		internal override void Apply(float t, bool update) { setter(duration > 0f ? Easing.Eval(ease, t / duration) : 1f); }
	}

	public sealed class Sequence : Tween
	{
		sealed class Item { public float at, end; public Tween tween; public TweenCallback callback; }

		readonly List<Item> items = new List<Item>();
		float lastInsert, pos = -1f;

		internal Sequence() { ease = Ease.Linear; }

		public Sequence Append(Tween t) { return Insert(duration, t); }
		public Sequence Join(Tween t) { return Insert(lastInsert, t); }
		public Sequence AppendInterval(float interval) { lastInsert = duration; duration += interval; return this; }
		public Sequence AppendCallback(TweenCallback callback) { return InsertCallback(duration, callback); }

		public Sequence Insert(float atPosition, Tween t)
		{
			if (t == null || !t.active || t.parent != null || t == this) return this;
			TweenManager.Remove(t);
			t.parent = this;
			// A nested tween's delay becomes an interval before it; it runs on the sequence's clock.
			atPosition += t.delay;
			t.delay = t.delayLeft = 0f;
			if (t.loops < 0) t.loops = 1;
			lastInsert = atPosition;
			return Add(new Item { at = atPosition, end = atPosition + t.FullDuration, tween = t });
		}

		public Sequence InsertCallback(float atPosition, TweenCallback callback)
		{
			lastInsert = atPosition;
			return callback == null ? this : Add(new Item { at = atPosition, end = atPosition, callback = callback });
		}

		Sequence Add(Item item)
		{
			// Kept in time order, insertion order among equal times.
			items.Insert(items.FindLastIndex(x => x.at <= item.at) + 1, item);
			duration = Math.Max(duration, item.end);
			return this;
		}

		internal override void Apply(float t, bool update)
		{
			float to = duration > 0f ? Easing.Eval(ease, t / duration) * duration : t;
			float from = pos;
			pos = to;
			bool forward = to >= from;
			int my = epoch;
			for (int k = 0; k < items.Count; k++)
			{
				Item it = items[forward ? k : items.Count - 1 - k];
				if (Math.Max(from, to) < it.at || Math.Min(from, to) > it.end) continue;
				if (it.callback != null)
				{
					if (forward && update && from < it.at) Call(it.callback);
				}
				else it.tween.Goto(Math.Min(Math.Max(to - it.at, 0f), it.end - it.at), update);
				// A callback may have completed or killed this sequence: stop here then.
				if (my != epoch || !active) return;
			}
		}

		internal override void KillNow()
		{
			if (!active) return;
			base.KillNow();
			foreach (Item it in items) it.tween?.KillNow();
		}
	}

	static class Easing
	{
		internal static float Eval(Ease ease, float x)
		{
			if (x >= 1f) return 1f;
			if (x <= 0f) return 0f;
			switch (ease)
			{
				case Ease.Linear: return x;
				case Ease.InSine: return 1f - (float)Math.Cos(x * Math.PI / 2);
				case Ease.OutSine: return (float)Math.Sin(x * Math.PI / 2);
				case Ease.InOutSine: return (1f - (float)Math.Cos(x * Math.PI)) / 2f;
				case Ease.InOutQuad: return x < 0.5f ? 2f * x * x : 1f - 2f * (1f - x) * (1f - x);
				case Ease.OutCubic: return 1f - (1f - x) * (1f - x) * (1f - x);
				case Ease.OutQuart: return 1f - (1f - x) * (1f - x) * (1f - x) * (1f - x);
				case Ease.InBack: return x * x * (2.70158f * x - 1.70158f);
				case Ease.OutBounce: return Bounce(x);
				// Reaches the end, flashes back halfway and settles again, fading out.
				case Ease.OutFlash: return 1f - (1f - x) * Math.Abs((float)Math.Cos(2 * Math.PI * x));
				default: return 1f - (1f - x) * (1f - x);
			}
		}

		static float Bounce(float x)
		{
			const float k = 7.5625f, d = 2.75f;
			if (x < 1f / d) return k * x * x;
			if (x < 2f / d) { x -= 1.5f / d; return k * x * x + 0.75f; }
			if (x < 2.5f / d) { x -= 2.25f / d; return k * x * x + 0.9375f; }
			x -= 2.625f / d;
			return k * x * x + 0.984375f;
		}
	}

	// The live root tweens (nested ones are driven by their sequence) and the runner that updates them.
	static class TweenManager
	{
		static readonly List<Tween> tweens = new List<Tween>();
		static Core.DOTweenComponent runner;

		static TweenManager()
		{
			StandIn.Host.Resetting += () =>
			{
				foreach (Tween t in tweens) t.active = t.playing = false;
				tweens.Clear();
				runner = null;
			};
		}

		internal static T Add<T>(T t) where T : Tween
		{
			if (t.TargetLost) { t.active = t.playing = false; return t; }
			tweens.Add(t);
			if (runner == null)
			{
				var go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<Core.DOTweenComponent>();
			}
			return t;
		}

		internal static void Remove(Tween t) { tweens.Remove(t); }

		internal static int Each(object target, Action<Tween> action)
		{
			int n = 0;
			foreach (Tween t in tweens.ToArray())
				if (t.active && ReferenceEquals(t.target, target)) { action(t); n++; }
			return n;
		}

		internal static void Update(UpdateType type, float dt, float unscaledDt)
		{
			if (tweens.Count == 0) return;
			foreach (Tween t in tweens.ToArray())
			{
				if (!t.active) continue;
				if (t.TargetLost) t.KillNow();
				else if (t.updateType == type) t.Advance(t.independent ? unscaledDt : dt);
			}
		}
	}
}

namespace DG.Tweening.Core
{
	internal sealed class DOTweenComponent : MonoBehaviour
	{
		void Update() { TweenManager.Update(UpdateType.Normal, Time.deltaTime, Time.unscaledDeltaTime); }
		void LateUpdate() { TweenManager.Update(UpdateType.Late, Time.deltaTime, Time.unscaledDeltaTime); }
		void FixedUpdate() { TweenManager.Update(UpdateType.Fixed, Time.fixedDeltaTime, Time.fixedDeltaTime); }
	}
}
