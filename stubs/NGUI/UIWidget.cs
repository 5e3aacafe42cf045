// Stand-in for the NGUI UI plug-in: the widget base and the label and sprite widgets. Art is blank,
// so a widget is only its data (colour, size, depth; a sprite is its name, a label its text).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int width = 100;
	public int depth;

	public float alpha
	{
		get { return color.a; }
		set { color = new Color(color.r, color.g, color.b, value); }
	}
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public string spriteName = "";
	public float fillAmount = 1f;

	// Blank art has no pixel size, so the widget keeps its size.
	public void MakePixelPerfect() { }
}
