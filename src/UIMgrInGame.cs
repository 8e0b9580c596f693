using UnityEngine;

/// <summary>
/// In-game UI: the tutorial panel pauses the fight while it shows; closing it starts the monsters.
/// </summary>
public class UIMgrInGame : MonoBehaviour
{
	public bool bPaused = false;

	public GameObject Tutorial;

	public void onTutorialOnOff( bool on )
	{
		Tutorial.SetActive( on );
		bPaused = on;

		if( !on )
		{
			GameObject.Find("_MonsterManager").GetComponent<MonsterManager>().startMonsterGen();
		}
	}
}
