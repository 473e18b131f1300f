using SYDEVEX.FiniteStateMachine;

// The game's top-level states, run by GlobalManager.
public static class DefaultStates
{
	// First state: moves on to the main menu on the next update.
	public class InitState : FSMState
	{
		public InitState(FSM parent) : base(parent)
		{
		}

		public override void Enter()
		{
			parent.RequestTransition(typeof(MainMenuState));
		}
	}

	public class MainMenuState : FSMState
	{
		private MenuManager menuManager;
		private Flow flow;

		public MainMenuState(FSM parent, MenuManager menuManager, Flow flow) : base(parent)
		{
			this.menuManager = menuManager;
			this.flow = flow;
		}

		public override void Enter()
		{
			// The main menu is the bottom of the stack, so the back button never leaves it for a
			// menu left over from the game.
			menuManager.Pop(true);
			menuManager.Push(flow.mainMenu);
		}
	}

	// Playing a level: GlobalManager sets up the menus for the game itself.
	public class GameState : FSMState
	{
		public GameState(FSM parent, MenuManager menuManager) : base(parent)
		{
		}
	}
}
