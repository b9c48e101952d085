namespace com.norronor
{
	/// <summary>
	/// Holds the current IState: changing it exits the old one and enters the new one.
	/// </summary>
	public class StateMachine
	{
		protected IState currentState = null;

		public IState CurrentState { get { return currentState; } }

		public void ChangeState(IState state)
		{
			if (currentState != null)
				currentState.Exit();
			currentState = state;
			if (currentState != null)
				currentState.Enter();
		}

		/// <summary>Runs the current state's per-frame hook.</summary>
		public void Update()
		{
			if (currentState != null)
				currentState.Update();
		}
	}
}
