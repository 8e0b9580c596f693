using UnityEngine;

/// <summary>
/// Script of the first level: starts in-app billing; the store's inventory callbacks then load the lobby.
/// </summary>
public class IntroManager : MonoBehaviour
{
	void Start ()
	{
		StoreManager.Instance.Init();
		StoreManager.Instance.InitInApp();
	}

	public static void LoadNextLevel()
	{
		Application.LoadLevel("Lobby");
	}
}
