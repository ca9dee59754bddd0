// Stand-in for NGUI: only the widgets and helpers the game's scripts call, written from those callers.
// Labels and sprites hold their text and sprite name; nothing is drawn. Clicks arrive as
// SendMessage("OnClick"); tweens move over frames and then run their onFinished callbacks.
using System.Collections.Generic;
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text;
}

public class UISprite : MonoBehaviour
{
	public string spriteName;

	public void MakePixelPerfect()
	{
		// The sprites are blank placeholders: there is no pixel size to take.
	}
}

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;

	/// <summary>
	/// Every child, active or not, goes in one row at x = cellWidth × index (third child at 400);
	/// NGUI's grid also wraps by maxPerLine and uses cellHeight.
	/// </summary>
	public void Reposition()
	{
		int index = 0;
		foreach (Transform child in transform)
		{
			child.localPosition = new Vector3(cellWidth * index++, 0, 0);
		}
	}
}

public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange;
	public Vector2 relativeSize;
}

public class UIScrollBar : MonoBehaviour
{
	public float scrollValue;
}

public class UIScrollView : MonoBehaviour
{
	public UIScrollBar horizontalScrollBar;
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public VoidDelegate onClick;

	void OnClick()
	{
		if (onClick != null)
		{
			onClick(gameObject);
		}
	}

	public static UIEventListener Get(GameObject go)
	{
		return go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>();
	}
}

public class EventDelegate
{
	public delegate void Callback();
	Callback m_Callback;

	public static void Set(List<EventDelegate> list, Callback callback)
	{
		list.Clear();
		list.Add(new EventDelegate { m_Callback = callback });
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate del in list.ToArray())
		{
			del.m_Callback();
		}
	}
}

public abstract class UITweener : MonoBehaviour
{
	public float duration = 0.25f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	float m_Factor;
	int m_Direction;

	public void PlayForward()
	{
		m_Direction = 1;
	}

	public void PlayReverse()
	{
		m_Direction = -1;
	}

	public void ResetToBeginning()
	{
		m_Factor = 0;
		Sample(0);
	}

	void Update()
	{
		if (m_Direction == 0)
		{
			return;
		}
		m_Factor = System.Math.Clamp(m_Factor + m_Direction * Time.deltaTime / duration, 0f, 1f);
		Sample(m_Factor);
		if (m_Factor == (m_Direction > 0 ? 1f : 0f))
		{
			m_Direction = 0;
			EventDelegate.Execute(onFinished);
		}
	}

	protected abstract void Sample(float factor);
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;

	protected override void Sample(float factor)
	{
		transform.localPosition = Vector3.Lerp(from, to, factor);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.zero, to = Vector3.one;

	protected override void Sample(float factor)
	{
		transform.localScale = Vector3.Lerp(from, to, factor);
	}
}

public static class NGUITools
{
	/// <summary>
	/// Keeps the prefab's local position and scale, whereas NGUI resets the new child to zero
	/// position and unit scale.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		go.transform.parent = parent.transform;
		go.layer = parent.layer;
		return go;
	}

	public static void SetActive(GameObject go, bool state)
	{
		go.SetActive(state);
	}
}
