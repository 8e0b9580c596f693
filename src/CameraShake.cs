using UnityEngine;

/// <summary>
/// Shakes the camera about its rest position while shake is above 0; shake runs down with time.
/// </summary>
public class CameraShake : MonoBehaviour
{
	public float shake = 0.0f;
	public float shakeAmount = 0.2f;
	public float decreaseFactor = 1.0f;

	private Vector3 restPos;

	void Start ()
	{
		restPos = transform.position;
	}

	void Update ()
	{
		if( shake > 0.0f )
		{
			transform.position = restPos + Random.insideUnitSphere * shakeAmount;
			shake -= Time.deltaTime * decreaseFactor;
		}
		else
		{
			shake = 0.0f;
			transform.position = restPos;
		}
	}
}
