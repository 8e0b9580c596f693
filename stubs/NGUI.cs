// Stand-in for NGUI's widgets and UICamera, not the real thing: nothing is drawn. The widgets are behaviours,
// so enabled works on them; the example host prints what they show.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public float alpha = 1f;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public float fillAmount = 1f;
}

public class UITexture : UIWidget { }

public class UICamera : MonoBehaviour
{
	// The widget under the pointer; none here unless a test sets one.
	public static GameObject hoveredObject;
}
