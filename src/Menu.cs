/*
 * Drives the in-game menu under the GUI canvas. Start caches the menu root and its five child
 * panels, closes them all and hides the menu. Toggle, Show and Hide switch the whole menu on or
 * off. Each panel method first calls SetAllAsInactive and then opens a single panel or prompt, so
 * at most one shows at a time; the achievements view is opened and closed through
 * AchievementManager.
 */
using UnityEngine;

public class Menu : MonoBehaviour {

	Transform guiMenu;
	
	GameObject restartPrompt;
	GameObject resetPrompt;
	GameObject quitPrompt;
	GameObject settings;
	GameObject credits;
	
	void Start() 
	{
		guiMenu = GameObject.Find("GuiCanvas/Menu").transform;
		settings = guiMenu.FindChild("Settings").gameObject;
		credits = guiMenu.FindChild("Credits").gameObject;
		restartPrompt = guiMenu.FindChild("RestartPrompt").gameObject;
		resetPrompt = guiMenu.FindChild("ResetPrompt").gameObject;
		quitPrompt = guiMenu.FindChild("QuitPrompt").gameObject;
		SetAllAsInactive();
		Hide();
	}
	
	public bool Toggle()
	{
		// activeInHierarchy is also false when a parent canvas is inactive, so in that case Toggle
		// calls Show and returns true.
		if (guiMenu.gameObject.activeInHierarchy)
		{
			Hide();
			return false;
		}
		else
		{
			Show();
			return true;
		}
	}
	
	public void Show()
	{
		guiMenu.gameObject.SetActive(true);
	}
	public void Hide()
	{
		guiMenu.gameObject.SetActive(false);
	}
	
	public void SetAllAsInactive()
	{
		settings.SetActive(false);
		credits.SetActive(false);
		restartPrompt.SetActive(false);
		resetPrompt.SetActive(false);
		quitPrompt.SetActive(false);
		// Start calls this too, so AchievementManager.instance must already be set when the menu
		// starts.
		AchievementManager.instance.HideAchievements();
	}
	
	public void Restart()
	{
		SetAllAsInactive();
		restartPrompt.SetActive(true);
	}
	
	public void Settings()
	{
		SetAllAsInactive();
		settings.SetActive(true);
	}
	
	public void Credits()
	{
		SetAllAsInactive();
		credits.SetActive(true);
	}
	
	public void Achievements()
	{
		SetAllAsInactive();
		AchievementManager.instance.ShowAchievements();
	}
	
	public void Reset()
	{
		SetAllAsInactive();
		resetPrompt.SetActive(true);
	}
	
	public void Quit()
	{
		SetAllAsInactive();
		quitPrompt.SetActive(true);
	}
}
