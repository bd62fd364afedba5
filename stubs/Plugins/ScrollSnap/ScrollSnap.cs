// Stand-in for the ScrollSnap UI extension: its pages are kept in a list; nothing scrolls.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollSnap : UIBehaviour
{
	readonly List<LayoutElement> m_Pages = new List<LayoutElement>();

	public void PushLayoutElement(LayoutElement element)
	{
		element.transform.SetParent(transform, false);
		m_Pages.Add(element);
	}

	public void PopLayoutElement()
	{
		if (m_Pages.Count == 0)
			return;

		LayoutElement last = m_Pages[m_Pages.Count - 1];
		m_Pages.RemoveAt(m_Pages.Count - 1);
		Destroy(last.gameObject);
	}
}
