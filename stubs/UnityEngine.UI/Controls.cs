// Stand-in for more of UnityEngine.UI: Slider (value within its range; onValueChanged fires when the
// value changes, as when the host slides it), CanvasGroup, Canvas, Mask, Selectable's image and
// colors (ColorBlock). No drawing: they hold the values set on them.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
	public class CanvasGroup : Behaviour { public float alpha = 1f; }
	public class Canvas : Behaviour { public Camera worldCamera; }
}

namespace UnityEngine.UI
{
	public struct ColorBlock { public Color normalColor; }

	public partial class Selectable
	{
		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
		public ColorBlock colors = new ColorBlock { normalColor = Color.white };
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		float min, max = 1f, current;

		public float minValue { get { return min; } set { min = value; Set(current); } }
		public float maxValue { get { return max; } set { max = value; Set(current); } }
		public float value { get { return current; } set { Set(value); } }
		public float normalizedValue
		{
			get { return Mathf.Approximately(min, max) ? 0f : Mathf.InverseLerp(min, max, current); }
			set { Set(Mathf.Lerp(min, max, value)); }
		}

		void Set(float v)
		{
			v = Mathf.Clamp(v, min, max);
			if (current == v) return;
			current = v;
			onValueChanged.Invoke(v);
		}
	}

	public class Mask : Behaviour { }
}
