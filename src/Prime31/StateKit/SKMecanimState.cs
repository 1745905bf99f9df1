using UnityEngine;


namespace Prime31.StateKit
{
	/// <summary>
	/// Base for states keyed to an Animator state by its integer hash; the machine calls begin,
	/// reason, update and end on it.
	/// </summary>
	public abstract class SKMecanimState<T>
	{
		internal int mecanimStateHash;
		protected SKMecanimStateMachine<T> _machine;
		protected T _context;
		
		public SKMecanimState()
		{}
		
		
		/// <summary>
		/// Hashed once with Animator.StringToHash so the state can be matched against
		/// AnimatorStateInfo hashes without string comparisons.
		/// </summary>
		public SKMecanimState( string mecanimStateName ) : this( Animator.StringToHash( mecanimStateName ) )
		{}


		public SKMecanimState( int mecanimStateHash )
		{
            this.mecanimStateHash = mecanimStateHash;
		}
		
		
		internal void setMachineAndContext( SKMecanimStateMachine<T> machine, T context )
		{
			_machine = machine;
			_context = context;
			
			// Runs only after both machine and context are assigned, so overrides may use either.
			onInitialized();
		}


		/// <summary>
		/// this method is for any initialization the subclass might need to do when the context and state
		/// machine are both established and set
		/// </summary>
		public virtual void onInitialized()
		{}


		/// <summary>
		/// called immediately after the machine causes a state change. Any clean up logic from the last
		/// state is unwound before this method is called.
		/// </summary>
		public virtual void begin()
		{}


		public virtual void reason()
		{}
		
		
		public abstract void update( float deltaTime, AnimatorStateInfo stateInfo );
		
		
		public virtual void end()
		{}
	}
}
