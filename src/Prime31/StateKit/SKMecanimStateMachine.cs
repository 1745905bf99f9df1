using System;
using System.Collections.Generic;
using UnityEngine;


namespace Prime31.StateKit
{
	/// <summary>
	/// Runs SKMecanimStates keyed to the states of an Animator: each update the current state reasons,
	/// the machine follows the Animator into whichever registered state it is playing, and that state
	/// updates with the Animator's state info.
	/// </summary>
	public sealed class SKMecanimStateMachine<T>
	{
		private readonly Animator _animator;
		private readonly T _context;
		private readonly Dictionary<Type, SKMecanimState<T>> _states = new Dictionary<Type, SKMecanimState<T>>();

		public SKMecanimState<T> currentState { get; private set; }


		public SKMecanimStateMachine( Animator animator, T context )
		{
			_animator = animator;
			_context = context;
		}


		/// <summary>
		/// Registers a state, one per state class; it gets the machine and the context at once.
		/// </summary>
		public void addState( SKMecanimState<T> state )
		{
			state.setMachineAndContext( this, _context );
			_states[state.GetType()] = state;
		}


		/// <summary>
		/// Ends the current state and begins the registered state of class R, which it returns.
		/// Changing to the current state does nothing.
		/// </summary>
		public R changeState<R>() where R : SKMecanimState<T>
		{
			SKMecanimState<T> newState;
			if( !_states.TryGetValue( typeof( R ), out newState ) )
				throw new Exception( GetType() + ": state " + typeof( R ) + " does not exist. Did you forget to add it by calling addState?" );

			changeState( newState );
			return (R)newState;
		}


		public void update( float deltaTime )
		{
			if( currentState != null )
				currentState.reason();

			AnimatorStateInfo stateInfo = _animator.GetCurrentAnimatorStateInfo( 0 );

			// The Animator leads: when it plays another registered state, the machine follows it.
			if( currentState == null || currentState.mecanimStateHash != stateInfo.shortNameHash )
			{
				foreach( SKMecanimState<T> state in _states.Values )
				{
					if( state.mecanimStateHash == stateInfo.shortNameHash )
					{
						changeState( state );
						break;
					}
				}
			}

			if( currentState != null )
				currentState.update( deltaTime, stateInfo );
		}


		private void changeState( SKMecanimState<T> newState )
		{
			if( currentState == newState )
				return;

			if( currentState != null )
				currentState.end();

			currentState = newState;
			currentState.begin();
		}
	}
}
