using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Placeholder assets (blank sprites, silent clips, empty animator controllers) and the small
/// helpers the scene builders use to make objects as the editor would.
/// </summary>
public static class Art {

	/// <summary>
	/// A blank sprite of the given size in world units, centred on its pivot (100 pixels a unit).
	/// </summary>
	public static Sprite Sprite(string name, float width = 1f, float height = 1f) {
		int w = Mathf.Max(1, Mathf.RoundToInt(width * 100f)), h = Mathf.Max(1, Mathf.RoundToInt(height * 100f));
		Texture2D texture = new Texture2D(w, h) { name = name };
		Sprite sprite = UnityEngine.Sprite.Create(texture, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f), 100f);
		sprite.name = name;
		return sprite;
	}

	/// <summary>
	/// A silent mono clip of the given length at 44.1 kHz.
	/// </summary>
	public static AudioClip Clip(string name, float seconds) {
		return AudioClip.Create(name, Mathf.RoundToInt(seconds * 44100), 1, 44100, false);
	}

	public static RuntimeAnimatorController Controller(string name) {
		return new RuntimeAnimatorController { name = name };
	}

	public static Material Material(string name, string shader = "Sprites/Default") {
		return new Material(Shader.Find(shader)) { name = name };
	}

	/// <summary>
	/// Sets a private [SerializeField] field, as the inspector does.
	/// </summary>
	public static void SetSerialized(object target, string field, object value) {
		FieldInfo info = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
		if (info == null) {
			throw new ArgumentException(target.GetType().Name + " has no field " + field);
		}
		info.SetValue(target, value);
	}

	// ---- scene objects ----

	public static GameObject Object(string name, Transform parent, Vector3 position) {
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.transform.position = position;
		return go;
	}

	/// <summary>
	/// A sprite with a box collider, sized and turned in the world.
	/// </summary>
	public static GameObject Block(string name, Transform parent, Vector2 centre, Vector2 size, float angle = 0f, string tag = "Untagged", string layer = "Wall", bool trigger = false) {
		GameObject go = Object(name, parent, centre);
		go.tag = tag;
		go.layer = LayerMask.NameToLayer(layer);
		go.transform.localScale = new Vector3(size.x, size.y, 1f);
		go.transform.rotation = Quaternion.Euler(0, 0, angle);
		go.AddComponent<SpriteRenderer>().sprite = Sprite(name);
		go.AddComponent<BoxCollider2D>().isTrigger = trigger;
		return go;
	}

	public static SpriteRenderer SpriteObject(string name, Transform parent, Vector3 position, float width = 1f, float height = 1f) {
		SpriteRenderer renderer = Object(name, parent, position).AddComponent<SpriteRenderer>();
		renderer.sprite = Sprite(name, width, height);
		return renderer;
	}

	public static ParticleSystem Particles(string name, Transform parent) {
		return Object(name, parent, parent.position).AddComponent<ParticleSystem>();
	}

	// ---- UI ----

	public static RectTransform Rect(string name, Transform parent, float x = 0f, float y = 0f, float width = 100f, float height = 100f) {
		GameObject go = new GameObject(name, typeof(RectTransform));
		RectTransform rt = (RectTransform)go.transform;
		rt.SetParent(parent, false);
		rt.anchoredPosition = new Vector2(x, y);
		rt.sizeDelta = new Vector2(width, height);
		return rt;
	}

	public static Image Image(string name, Transform parent, float x = 0f, float y = 0f, float width = 100f, float height = 100f) {
		Image image = Rect(name, parent, x, y, width, height).gameObject.AddComponent<Image>();
		image.sprite = Sprite(name);
		return image;
	}

	public static Text Text(string name, Transform parent, string text, float x = 0f, float y = 0f) {
		Text label = Rect(name, parent, x, y, 300f, 80f).gameObject.AddComponent<Text>();
		label.text = text;
		return label;
	}

	/// <summary>
	/// A button: its image, an icon image and a label, with the handler wired to onClick.
	/// </summary>
	public static Button Button(string name, Transform parent, UnityAction onClick, string label = null, float x = 0f, float y = 0f) {
		Image image = Image(name, parent, x, y, 300f, 120f);
		Button button = image.gameObject.AddComponent<Button>();
		Image(name + "Icon", image.transform, 0, 0, 60f, 60f);
		if (label != null) {
			Text(name + "Label", image.transform, label);
		}
		if (onClick != null) {
			button.onClick.AddListener(onClick);
		}
		return button;
	}

	public static Scrollbar Scrollbar(string name, Transform parent, UnityAction<float> onValueChanged, float y = 0f) {
		Image image = Image(name, parent, 0, y, 600f, 40f);
		Scrollbar scrollbar = image.gameObject.AddComponent<Scrollbar>();
		scrollbar.onValueChanged.AddListener(onValueChanged);
		return scrollbar;
	}
}
