// Stand-in for DOTween's shortcut extensions (DG.Tweening): the DO* tweens on Transform, RectTransform,
// AudioSource, Material and UI graphics that the game calls. Start values are read when a tween starts.
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		static Tweener To(UnityEngine.Object target, float duration, Action startup, Action<float> setter)
		{
			return DOTween.To(target, true, duration, startup, setter);
		}

		// p == 1 lands exactly on the end value.
		static float Lerp(float a, float b, float p) { return p == 1f ? b : a + (b - a) * p; }
		static Vector2 Lerp(Vector2 a, Vector2 b, float p) { return p == 1f ? b : a + (b - a) * p; }
		static Vector3 Lerp(Vector3 a, Vector3 b, float p) { return p == 1f ? b : a + (b - a) * p; }
		static Color Lerp(Color a, Color b, float p) { return p == 1f ? b : a + (b - a) * p; }

		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
		{
			Vector3 from = default(Vector3);
			return To(target, duration, () => from = target.position, p => target.position = Lerp(from, endValue, p));
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			Vector3 from = default(Vector3);
			return To(target, duration, () => from = target.localPosition, p => target.localPosition = Lerp(from, endValue, p));
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
		{
			float from = 0f;
			return To(target, duration, () => from = target.localPosition.x, p =>
			{
				Vector3 v = target.localPosition;
				target.localPosition = new Vector3(Lerp(from, endValue, p), v.y, v.z);
			});
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
		{
			float from = 0f;
			return To(target, duration, () => from = target.localPosition.y, p =>
			{
				Vector3 v = target.localPosition;
				target.localPosition = new Vector3(v.x, Lerp(from, endValue, p), v.z);
			});
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			Vector3 from = default(Vector3);
			return To(target, duration, () => from = target.localScale, p => target.localScale = Lerp(from, endValue, p));
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			Quaternion from = Quaternion.identity;
			Vector3 fromEuler = default(Vector3);
			return To(target, duration, () => { from = target.rotation; fromEuler = from.eulerAngles; }, p =>
			{
				switch (mode)
				{
					case RotateMode.WorldAxisAdd: target.rotation = Quaternion.Euler(endValue * p) * from; break;
					case RotateMode.LocalAxisAdd: target.rotation = from * Quaternion.Euler(endValue * p); break;
					case RotateMode.FastBeyond360: target.rotation = Quaternion.Euler(Lerp(fromEuler, endValue, p)); break;
					default: target.rotation = p == 1f ? Quaternion.Euler(endValue) : Quaternion.SlerpUnclamped(from, Quaternion.Euler(endValue), p); break;
				}
			});
		}

		// Blendable tweens apply only their own change since their last update, so several on one
		// target add up.
		public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			Vector3 done = default(Vector3);
			return To(target, duration, () => done = Vector3.zero, p =>
			{
				Vector3 now = byValue * p;
				Quaternion step = Quaternion.Euler(now - done);
				done = now;
				target.localRotation = mode == RotateMode.LocalAxisAdd ? target.localRotation * step : step * target.localRotation;
			});
		}

		public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration)
		{
			Vector3 done = default(Vector3);
			return To(target, duration, () => done = Vector3.zero, p =>
			{
				Vector3 now = byValue * p;
				target.localPosition += now - done;
				done = now;
			});
		}

		public static Tweener DOBlendableScaleBy(this Transform target, Vector3 byValue, float duration)
		{
			Vector3 done = default(Vector3);
			return To(target, duration, () => done = Vector3.zero, p =>
			{
				Vector3 now = byValue * p;
				target.localScale += now - done;
				done = now;
			});
		}

		// Shakes the local position in x,y through random points around the start (vibrato per second,
		// each turning up to `randomness` degrees from the way back), shrinking with fadeOut; ends on the start.
		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
		{
			Vector3 from = default(Vector3);
			Vector3[] points = null;
			Tweener t = To(target, duration, () =>
			{
				from = target.localPosition;
				int n = Math.Max(2, (int)(vibrato * duration));
				points = new Vector3[n + 1];
				float angle = Random.Range(0f, 360f);
				for (int i = 1; i < n; i++)
				{
					float s = fadeOut ? strength * (n - i) / n : strength;
					float rad = angle * Mathf.Deg2Rad;
					points[i] = new Vector3(Mathf.Cos(rad) * s, Mathf.Sin(rad) * s, 0f);
					angle += 180f + Random.Range(-randomness, randomness);
				}
			}, p =>
			{
				float f = Mathf.Clamp01(p) * (points.Length - 1);
				int i = Math.Min((int)f, points.Length - 2);
				Vector3 o = Lerp(points[i], points[i + 1], f - i);
				if (snapping) o = new Vector3(Mathf.Round(o.x), Mathf.Round(o.y), 0f);
				target.localPosition = from + o;
			});
			return t.SetEase(Ease.Linear);
		}

		// Swings the scale about its start towards `punch` and back, vibrato times, dying out to the start.
		public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
		{
			Vector3 from = default(Vector3);
			Tweener t = To(target, duration, () => from = target.localScale, p =>
			{
				float k = p >= 1f ? 0f : (1f - p) * Mathf.Sin(Mathf.PI * p * (2 * vibrato + 1));
				if (k < 0f) k *= elasticity;
				target.localScale = from + punch * k;
			});
			return t.SetEase(Ease.Linear);
		}

		public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
		{
			float from = 0f;
			return To(target, duration, () => from = target.anchoredPosition.x,
				p => target.anchoredPosition = new Vector2(Lerp(from, endValue, p), target.anchoredPosition.y));
		}

		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
		{
			float from = 0f;
			return To(target, duration, () => from = target.anchoredPosition.y,
				p => target.anchoredPosition = new Vector2(target.anchoredPosition.x, Lerp(from, endValue, p)));
		}

		public static Tweener DOFade(this AudioSource target, float endValue, float duration)
		{
			float from = 0f;
			endValue = Mathf.Clamp01(endValue);
			return To(target, duration, () => from = target.volume, p => target.volume = Lerp(from, endValue, p));
		}

		// Completes the live tweens whose target is this component; returns how many.
		public static int DOComplete(this Component target, bool withCallbacks = false)
		{
			// withCallbacks is ignored in this stub, so each tween completes in the same way
			// whatever is passed, unlike DOTween, which passes it on to decide whether callbacks
			// inside sequences fire.
			return TweenManager.Each(target, t => t.Complete());
		}

		public static Tweener DOOffset(this Material target, Vector2 endValue, string property, float duration)
		{
			Vector2 from = default(Vector2);
			return To(target, duration, () => from = target.GetTextureOffset(property),
				p => target.SetTextureOffset(property, Lerp(from, endValue, p)));
		}

		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		{
			Color from = default(Color);
			return To(target, duration, () => from = target.color, p => target.color = Lerp(from, endValue, p));
		}

		public static Tweener DOFillAmount(this Image target, float endValue, float duration)
		{
			float from = 0f;
			endValue = Mathf.Clamp01(endValue);
			return To(target, duration, () => from = target.fillAmount, p => target.fillAmount = Lerp(from, endValue, p));
		}

		// Writes endValue in from the left; the rest shows the old text, or random characters of the
		// scramble set. Rich-text tags are not treated specially.
		public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
		{
			string from = "", end = endValue ?? "", chars = ScrambleSet(scrambleMode, scrambleChars);
			return To(target, duration, () => from = target.text ?? "", p =>
			{
				if (p >= 1f) { target.text = end; return; }
				int n = Mathf.Clamp((int)(end.Length * p), 0, end.Length);
				var sb = new StringBuilder(end, 0, n, end.Length);
				if (chars == null) { if (from.Length > n) sb.Append(from, n, from.Length - n); }
				else for (int i = n; i < end.Length; i++) sb.Append(chars[Random.Range(0, chars.Length)]);
				target.text = sb.ToString();
			});
		}

		static string ScrambleSet(ScrambleMode mode, string custom)
		{
			const string upper = "ABCDEFGHIJKLMNOPQRSTUVWXYZ", lower = "abcdefghijklmnopqrstuvwxyz", digits = "0123456789";
			switch (mode)
			{
				case ScrambleMode.All: return upper + lower + digits;
				case ScrambleMode.Uppercase: return upper;
				case ScrambleMode.Lowercase: return lower;
				case ScrambleMode.Numerals: return digits;
				case ScrambleMode.Custom: return string.IsNullOrEmpty(custom) ? null : custom;
				default: return null;
			}
		}
	}
}
