// Stands in for the web portal's API (highscores). This is not the portal: the scores stay in a local
// list and nothing is sent anywhere.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Component on the GameManagers object; the Interface reaches it by SendMessage.
/// </summary>
public class NorronorAPIManager : MonoBehaviour
{
	/// <summary>
	/// A highscore request: a score and the player's name.
	/// </summary>
	public class HighscoreData
	{
		public uint score;

		public string userName;

		public HighscoreData(uint score, string userName)
		{
			this.score = score;
			this.userName = userName;
		}
	}

	protected List<int> highscores = new List<int>();

	/// <summary>
	/// Whether the game runs on the portal: it does not.
	/// </summary>
	public static bool IsOnNorronor()
	{
		return false;
	}

	/// <summary>
	/// Keeps the score, then lets the Interface show the buttons it hid until the score was saved.
	/// </summary>
	public void SaveHighscore(int score)
	{
		highscores.Add(score);
		highscores.Sort((a, b) => b.CompareTo(a));
		Debug.Log("Highscore saved: " + score);
		GameObject interfaceObject = GameObject.FindGameObjectWithTag("Interface");
		if (interfaceObject != null)
		{
			interfaceObject.SendMessage("ShowContinueButtons");
		}
		else
		{
			Debug.LogError("SaveHighscore: no object tagged Interface");
		}
	}

	/// <summary>
	/// Logs the kept scores, highest first.
	/// </summary>
	public void ShowHighscores(HighscoreData data)
	{
		Debug.Log("Highscores (" + highscores.Count + "):");
		for (int i = 0; i < highscores.Count; i++)
		{
			Debug.Log("  " + (i + 1) + ". " + highscores[i]);
		}
	}
}
