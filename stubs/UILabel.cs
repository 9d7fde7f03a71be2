// Stand-in for NGUI's UILabel: a label that keeps its text; the host prints it.
using UnityEngine;

public class UILabel : MonoBehaviour {
	public string text;

	// NGUI lays the text out again here; there is nothing to lay out without a renderer.
	public void UpdateNGUIText() {
	}
}
