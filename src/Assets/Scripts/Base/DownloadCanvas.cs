/*
 * Shows the load screen and starts loading the MainMenu scene asynchronously. ShowMenu keeps one
 * menu open at a time by closing CurrentMenu before opening and recording the new one. CloseMenu
 * closes a menu without changing CurrentMenu.
 */
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ch.sycoforge.Decal;

using tactical.gamemode;
using tactical.gamemode.sniper;
using tactical.storeandaccount;

public class DownloadCanvas : MonoBehaviour
{
	public Menu CurrentMenu;
	public Menu Download;
	public Menu LoadScreen;

	AsyncOperation async;

	void Start()
	{
		ShowMenu(LoadScreen);
		async = SceneManager.LoadSceneAsync("MainMenu");
	}

	public void CloseMenu(Menu menu)
	{

		menu.IsOpen = false;
		menu.SetMenuItemState();
	}

	public void ShowMenu(Menu menu)
	{
		if (CurrentMenu != null)
		{
			CurrentMenu.IsOpen = false;
			CurrentMenu.SetMenuItemState();
		}
		CurrentMenu = menu;
		CurrentMenu.IsOpen = true;
		CurrentMenu.SetMenuItemState();
	}
}
