// Stand-in for DOTween (DG.Tweening): the DOTween and DOVirtual entry points and the fluent settings and
// control extensions on tweens, over the small engine in Tween.cs.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public static class DOTween
	{
		public static Sequence Sequence() { return TweenManager.Add(new Sequence()); }

		// Pauses the live tweens whose target is that object; returns how many.
		public static int Pause(object targetOrId) { return TweenManager.Each(targetOrId, t => t.playing = false); }

		internal static Tweener To(object target, bool unityTarget, float duration, Action startup, Action<float> setter)
		{
			return TweenManager.Add(new Tweener { target = target, unityTarget = unityTarget, duration = duration, startup = startup, setter = setter });
		}
	}

	public static class DOVirtual
	{
		public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
		{
			return DOTween.To(null, false, duration, null, p => onVirtualUpdate(p == 1f ? to : from + (to - from) * p));
		}

		public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
		{
			return DOTween.Sequence().AppendInterval(delay).OnComplete(callback).SetUpdate(UpdateType.Normal, ignoreTimeScale);
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			if (t != null) t.ease = ease;
			return t;
		}

		public static T SetLoops<T>(this T t, int loops) where T : Tween { return t.SetLoops(loops, LoopType.Restart); }

		// -1 loops for ever.
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			if (t == null || t.started || t.parent != null) return t;
			t.loops = loops < 0 ? -1 : Math.Max(loops, 1);
			t.loopType = loopType;
			return t;
		}

		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (t == null || t.started || t.parent != null) return t;
			t.delay = t.delayLeft = delay;
			return t;
		}

		// Kills the tween once that GameObject is destroyed.
		public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween
		{
			if (t != null) t.link = gameObject;
			return t;
		}

		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null) t.onStart = action;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null) t.onComplete = action;
			return t;
		}

		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { return t.SetUpdate(UpdateType.Normal, isIndependentUpdate); }

		public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
		{
			if (t == null) return t;
			t.updateType = updateType;
			t.independent = isIndependentUpdate;
			return t;
		}
	}

	public static class TweenExtensions
	{
		public static void Kill(this Tween t, bool complete = false)
		{
			if (t == null || !t.active) return;
			if (complete) t.Complete();
			t.KillNow();
		}

		// Jumps to the end (not for endless loops): OnComplete fires, a sequence's own callbacks don't.
		public static void Complete(this Tween t)
		{
			if (t == null || !t.active || t.loops < 0 || t.parent != null) return;
			t.delayLeft = 0f;
			t.Goto(t.FullDuration, false);
			t.KillNow();
		}

		public static bool IsComplete(this Tween t) { return t != null && t.active && t.complete; }

		public static bool IsPlaying(this Tween t) { return t != null && t.active && t.playing && !t.complete; }

		public static float Duration(this Tween t, bool includeLoops = true)
		{
			if (t == null || !t.active) return 0f;
			return includeLoops ? t.FullDuration : t.duration;
		}
	}
}
