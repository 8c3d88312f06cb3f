/*
 * Collects startup steps, wrapping synchronous actions as already-completed tasks, and starts them
 * all together when Initialize is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;



namespace Dalnovo.Droid.Services
{
	public interface IInitializationService
	{
		Task Initialize();
	}



	class InitializationService : IInitializationService
	{
		public void RegisterInitializationStep (System.Action step)
		{
			_steps.Add (() =>
			{
				step ();
				return Task.CompletedTask;
			});
		}

		public void RegisterInitializationStep (Func<Task> step)
		{
			_steps.Add (step);
		}

		public Task Initialize ()
		{
			// Steps start as WhenAll enumerates them, in registration order; the task completes
			// once every step has, and faults if any step does.
			return Task.WhenAll (_steps.Select (s => s()));
		}

		readonly List<Func<Task>> _steps = new List<Func<Task>> ();
	}
}
