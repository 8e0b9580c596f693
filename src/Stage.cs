using UnityEngine;

/// <summary>
/// The monster wave, from 1.
/// </summary>
public class Stage : MonoBehaviour
{
	public int stageLevel = 1;
}
