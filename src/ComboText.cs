using UnityEngine;

/// <summary>
/// Floating combo text: shows its text, floats up and is destroyed after a second.
/// </summary>
public class ComboText : MonoBehaviour
{
	public float floatSpeed = 1.0f;

	public void SetInit( string text )
	{
		GetComponent<UILabel>().text = text;
		Destroy( gameObject, 1.0f );
	}

	void Update ()
	{
		transform.position += Vector3.up * floatSpeed * Time.deltaTime;
	}
}
