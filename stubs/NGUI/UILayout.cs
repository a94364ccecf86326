// Stand-in for the NGUI UI add-on: layout (UIWidgetContainer, UIGrid, UITable) and NGUITools.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
	public bool sorted;

	void Start() { Reposition(); }

	/// <summary>Lays the active children out in a column downwards from the origin, by name if sorted.</summary>
	public void Reposition()
	{
		List<Transform> rows = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (t.gameObject.activeSelf) rows.Add(t);
		}
		if (sorted) rows.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		float y = 0f;
		foreach (Transform t in rows)
		{
			t.localPosition = new Vector3(0f, y, t.localPosition.z);
			y -= RowHeight(t);
		}
	}

	protected abstract float RowHeight(Transform row);
}

/// <summary>
/// Children always stack in one column, cellHeight apart. NGUI's UIGrid also places them by its
/// arrangement, cellWidth and maxPerLine.
/// </summary>
public class UIGrid : UIWidgetContainer
{
	public float cellHeight = 200f;

	protected override float RowHeight(Transform row) { return cellHeight; }
}

public class UITable : UIWidgetContainer
{
	public Vector2 padding = Vector2.zero;

	protected override float RowHeight(Transform row)
	{
		float h = 0f;
		foreach (UIWidget w in row.GetComponentsInChildren<UIWidget>()) h = Mathf.Max(h, w.height);
		return h * row.localScale.y + padding.y * 2f;
	}
}

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	public static void SetActiveChildren(GameObject go, bool state)
	{
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++) t.GetChild(i).gameObject.SetActive(state);
	}

	public static T AddMissingComponent<T>(GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		return comp != null ? comp : go.AddComponent<T>();
	}
}
