// Stand-in for NGUI's UIGrid: lays its children out in a row, once after each enable, then disables itself.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Inactive children take no cell.</summary>
	public bool hideInactive = true;

	void Update()
	{
		Reposition();
		enabled = false;
	}

	/// <summary>Places the children in order at x = index * cellWidth, y = 0 (z kept).</summary>
	public void Reposition()
	{
		int n = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (hideInactive && !child.gameObject.activeSelf)
			{
				continue;
			}
			Vector3 p = child.localPosition;
			child.localPosition = new Vector3(n * cellWidth, 0f, p.z);
			n++;
		}
	}
}
