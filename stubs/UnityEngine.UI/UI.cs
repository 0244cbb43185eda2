// Stand-in for UnityEngine.UI and UnityEngine.Events: Graphic, Text, Image, Selectable, Button
// (onClick, pressed by the host), UnityEvent. No drawing: they hold the values set on them.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveListener(UnityAction call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		/// <summary>
		/// Counts every listener, including those added with AddListener, unlike Unity, where this
		/// count covers only listeners set up in the Inspector.
		/// </summary>
		public int GetPersistentEventCount() => listeners.Count;
		public void Invoke()
		{
			foreach (UnityAction a in listeners.ToArray())
				try { a(); } catch (Exception e) { Debug.LogException(e); }
		}
	}

	[Serializable]
	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }
		public void Invoke(T0 arg)
		{
			foreach (UnityAction<T0> a in listeners.ToArray())
				try { a(arg); } catch (Exception e) { Debug.LogException(e); }
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public Material material;
		public bool raycastTarget = true;
		public RectTransform rectTransform => transform as RectTransform;
		/// <summary>
		/// Sets the graphic's color alpha at once and ignores the duration, unlike Unity, which
		/// fades the canvas renderer's alpha over time and leaves color as it is.
		/// </summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { color.a = alpha; }
		public void CrossFadeColor(Color c, float duration, bool ignoreTimeScale, bool useAlpha) { color = c; }
		public void SetAllDirty() { }
	}
	public class MaskableGraphic : Graphic { public bool maskable = true; }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public class Font : Object { }

	public class Text : MaskableGraphic
	{
		public string text = "";
		public int fontSize = 14;
		public Font font;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool supportRichText = true;
		public bool resizeTextForBestFit;
		public float preferredWidth => text.Length * fontSize * 0.5f;
		public float preferredHeight => fontSize;
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
		public Sprite sprite;
		public Sprite overrideSprite;
		public Type type;
		public FillMethod fillMethod;
		public float fillAmount = 1f;
		public bool preserveAspect;
		public void SetNativeSize() { }
	}

	public class RawImage : MaskableGraphic { public Texture texture; public Rect uvRect = new Rect(0, 0, 1, 1); }

	public partial class Selectable : Behaviour
	{
		public bool interactable = true;
		public Graphic targetGraphic;
		public bool IsInteractable() => interactable && enabled;
		public void Select() { }
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		/// <summary>A touch on the button, as the host makes it: only an active, interactable button answers.</summary>
		public bool Press()
		{
			if (!isActiveAndEnabled || !interactable) return false;
			onClick.Invoke();
			return true;
		}
	}
}
