/*
 * Plays UI sounds through one AudioSource made on first use, loading each clip from Resources at
 * "Sound/" plus the enum name; ManagerGameState holds the current game state.
 */
using UnityEngine;

public enum UISound
{
	UI_Click_Enter,
	UI_Military_Upgrade,
}

public class ManagerSound : ToolSingleton<ManagerSound>
{
	public const string SOUND_PATH = "Sound/";
	private AudioSource source;

	public void PlaySound(UISound sound)
	{
		if (!source)
		{
			source = new GameObject("ManagerSound").AddComponent<AudioSource>();
		}
		source.clip = Resources.Load<AudioClip>(SOUND_PATH + sound);
		source.Play();
	}
}

public enum GameState
{
	GS_Menu,
	GS_Game_Play,
}

public class ManagerGameState : ToolSingleton<ManagerGameState>
{
	public GameState ActiveState = GameState.GS_Menu;
}
