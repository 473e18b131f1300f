using System;
using System.Collections.Generic;

namespace SYDEVEX.FiniteStateMachine
{
	// Holds a set of states, one of them current.
	public class FSM
	{
		private List<FSMState> states = new List<FSMState>();

		private FSMState currentState;

		// The state asked for by RequestTransition, entered on the next Update.
		private FSMState requestedState;

		// True while the current state's FadeIn has not yet returned true.
		private bool fadingIn;

		public FSMState CurrentState
		{
			get { return currentState; }
		}

		public void AddState(FSMState state)
		{
			states.Add(state);
		}

		// Enters the state at once, with no fade: from the next Update on, the state's Update runs.
		// A transition still waiting is dropped.
		public void SetState(Type stateType)
		{
			requestedState = null;
			fadingIn = false;
			currentState = states.Find(s => s.GetType() == stateType);
			currentState.Enter();
		}

		// The state is entered on the next Update, then fades in before its Update runs.
		public void RequestTransition(Type stateType)
		{
			requestedState = states.Find(s => s.GetType() == stateType);
		}

		// Must be called from an Update function.
		public void Update()
		{
			if (requestedState != null)
			{
				currentState = requestedState;
				requestedState = null;
				fadingIn = true;
				currentState.Enter();
			}

			if (currentState == null)
			{
				return;
			}

			if (fadingIn)
			{
				// Update first runs on the frame after FadeIn returns true.
				fadingIn = !currentState.FadeIn();
			}
			else
			{
				currentState.Update();
			}
		}
	}

	public class FSMState
	{
		protected FSM parent;

		public FSMState(FSM parent)
		{
			this.parent = parent;
		}

		// Called once when the state becomes current.
		public virtual void Enter()
		{
		}

		// Called every frame once the state has faded in.
		public virtual void Update()
		{
		}

		// Called every frame after a requested transition until it returns true.
		public virtual bool FadeIn()
		{
			return true;
		}
	}
}
