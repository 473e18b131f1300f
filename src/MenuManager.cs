using System.Collections.Generic;
using UnityEngine;

// Controls the open/closed state of the given menus.
public class MenuManager : MonoBehaviour 
{
	// Menu can either be "over" the previous menu, or replace it.
	public enum PushMode { OVER, REPLACE };

	/// <summary>
	/// The last entry is the top menu. Menus hidden by a replacing push stay in the list.
	/// </summary>
	private List<Menu> menuStack;

	// Returns true if any menu in the stack wants to display the currency bar.
	public bool IsCurrencyVisible() 
	{
		bool visible = false;
		for (int i = 0; i < menuStack.Count; i++) 
		{
			// Hidden menus never count, even if they ask for the bar.
			visible = visible || (menuStack[i].showCurrency && menuStack[i].gameObject.activeSelf);
		}
		return visible;
	}

	// Shows the given menu, placing it on top of the previous one.
	// If the menu is the same as the one on top, it does nothing.
	// If forceHide is true, all previous menus are hidden, even if the pushmode is on top.
	public void Push( Menu menu, bool forceHide = false ) 
	{
		if (menuStack.Count > 0 && menuStack[menuStack.Count - 1] == menu) { return; }

		PushMode pushMode = menu.isPopup ? PushMode.OVER : PushMode.REPLACE;

		if (forceHide) { pushMode = PushMode.REPLACE; }

		if (pushMode == PushMode.REPLACE) 
		{
			// Popups lower in the stack are hidden too.
			menuStack.ForEach(m => m.SetVisible(false));
		}
		
		menuStack.Add(menu);
		menu.SetVisible(true);
	}

	// Pops (hides) the current menu, returning to the previous one.
	public void Pop( bool popAll = false ) 
	{
		if (popAll) 
		{
			menuStack.ForEach(m => m.SetVisible(false));
			menuStack.Clear();
		}
		else 
		{
			// The stack must not be empty. Unlike GoBack, this leaves the menu beneath hidden.
			menuStack[menuStack.Count-1].SetVisible(false);
			menuStack.RemoveAt(menuStack.Count-1);
		}
	}

	public void GoBack() 
	{
		// The bottom menu is never popped. Only the new top is shown again.
		if (menuStack.Count > 1) 
		{
			menuStack[menuStack.Count-1].SetVisible(false);
			menuStack.RemoveAt(menuStack.Count-1);
			menuStack[menuStack.Count-1].SetVisible(true);
		}
	}
	
	public int StackSize() { return menuStack.Count; }

	private void Awake() 
	{
		menuStack = new List<Menu>();
	}
}
