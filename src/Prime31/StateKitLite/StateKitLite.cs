using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;


namespace Prime31.StateKitLite
{
	/// <summary>
	/// A state machine over the values of an enum. For every value the subclass may declare
	/// `Value_Enter`, `Value_Tick` and `Value_Exit` (any visibility, no parameters); they are found by
	/// name once in Awake, and a missing one is simply skipped.
	/// </summary>
	public class StateKitLite<TEnum> : MonoBehaviour where TEnum : struct, Enum
	{
		private class StateMethods
		{
			public Action enter;
			public Action tick;
			public Action exit;
		}

		private Dictionary<TEnum, StateMethods> stateMethods;
		private TEnum _currentState;

		protected TEnum previousState;


		/// <summary>
		/// Setting a new state makes the old one the previousState and runs the old state's Exit and
		/// then the new state's Enter. The new value is already current while Exit runs, so Exit can
		/// tell where the machine is going. Setting the current state again does nothing.
		/// </summary>
		protected TEnum currentState
		{
			get
			{
				return _currentState;
			}
			set
			{
				if( EqualityComparer<TEnum>.Default.Equals( _currentState, value ) )
					return;

				StateMethods oldMethods = methodsFor( _currentState );
				previousState = _currentState;
				_currentState = value;

				if( oldMethods.exit != null )
					oldMethods.exit();

				// Exit may itself have changed the state; only the state still current is entered.
				if( !EqualityComparer<TEnum>.Default.Equals( _currentState, value ) )
					return;

				StateMethods newMethods = methodsFor( value );
				if( newMethods.enter != null )
					newMethods.enter();
			}
		}


		/// <summary>
		/// Starts the machine: the state becomes current without any Exit, and its Enter runs.
		/// </summary>
		protected TEnum initialState
		{
			set
			{
				_currentState = value;
				StateMethods methods = methodsFor( value );
				if( methods.enter != null )
					methods.enter();
			}
		}


		public TEnum publicCurrentState
		{
			get
			{
				return _currentState;
			}
		}


		protected virtual void Awake()
		{
			cacheStateMethods();
		}


		protected virtual void Update()
		{
			StateMethods methods = methodsFor( _currentState );
			if( methods.tick != null )
				methods.tick();
		}


		private StateMethods methodsFor( TEnum state )
		{
			if( stateMethods == null )
				cacheStateMethods();

			return stateMethods[state];
		}


		/// <summary>
		/// Built again in every Awake, so a cloned component binds the delegates to itself.
		/// </summary>
		private void cacheStateMethods()
		{
			stateMethods = new Dictionary<TEnum, StateMethods>();
			foreach( TEnum state in Enum.GetValues( typeof( TEnum ) ) )
			{
				StateMethods methods = new StateMethods();
				string stateName = state.ToString();
				methods.enter = findStateMethod( stateName + "_Enter" );
				methods.tick = findStateMethod( stateName + "_Tick" );
				methods.exit = findStateMethod( stateName + "_Exit" );
				stateMethods[state] = methods;
			}
		}


		private Action findStateMethod( string methodName )
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

			// Private methods of base classes are only visible on the class that declares them.
			for( Type type = GetType(); type != null && type != typeof( MonoBehaviour ); type = type.BaseType )
			{
				MethodInfo method = type.GetMethod( methodName, flags, null, Type.EmptyTypes, null );
				if( method != null && method.ReturnType == typeof( void ) )
					return (Action)Delegate.CreateDelegate( typeof( Action ), this, method );
			}

			return null;
		}
	}
}
