using UnityEngine;

/// <summary>
/// Keeps the fight's score and shows it; each monster killed adds 100.
/// </summary>
public class ScorePanelUI : MonoBehaviour
{
	public UILabel lbScore;

	private int score = 0;

	public void AddScore( int add )
	{
		score += add;
		lbScore.text = string.Format("{0:#,###0}", score);
	}

	public int getScore()
	{
		return score;
	}
}
