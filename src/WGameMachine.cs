/*
 * Builds the game state machine, registering, in order, a cache-verification state and a loading
 * state.
 */
using System.Timers;
using UnityEngine;
using UnityEngine.UI;

public class WGameMachine:WStateMachine
{
	public WGameMachine():base()
	{

	}

	public override void Initialize ()
	{
		base.Initialize ();

		RegistState(new WVeriftCacheState(this));
		RegistState (new WLoadingState(this));
	}
}
