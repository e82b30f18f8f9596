using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Threading;

namespace CrtImplementationDetails;

/// <summary>
///     Runs the registered module uninitializer handlers when the app domain unloads or the process exits.
/// </summary>
internal class ModuleUninitializer : Stack
{
	/// <summary>
	///     Prevents concurrent manipulation of the handler stack by multiple threads at once.
	/// </summary>
	private static object @lock;

	/// <summary>
	///     Singleton instance.
	/// </summary>
	internal static ModuleUninitializer _ModuleUninitializer;

	/// <summary>
	///     Adds a handler to the handlers that are invoked during the app domain unload or process exit event.
	/// </summary>
	/// <param name="handler">
	///     The handler to add.
	/// </param>
	[SecuritySafeCritical]
	internal void AddHandler(EventHandler handler)
	{
		// Handlers are pushed on a Stack, so they later run newest first, in the reverse order of
		// registration.
		bool lockTaken = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			RuntimeHelpers.PrepareConstrainedRegions();
			Monitor.Enter(@lock, ref lockTaken);
			// The handler is prepared at registration, so it does not need to be compiled at
			// unload or exit time.
			RuntimeHelpers.PrepareDelegate(handler);
			Push(handler);
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(@lock);
			}
		}
	}

	/// <summary>
	///     Initializes the <see cref="ModuleUninitializer" /> class.
	/// </summary>
	[SecurityCritical]
	static ModuleUninitializer()
	{
		// The lock object must exist before the instance, because handlers are added under it once
		// the singleton exists.
		@lock = new object();
		_ModuleUninitializer = new ModuleUninitializer();
	}

	/// <summary>
	///     Initializes a new instance of the <see cref="ModuleUninitializer" /> class.
	/// </summary>
	[SecuritySafeCritical]
	private ModuleUninitializer()
	{
		AppDomain.CurrentDomain.DomainUnload += SingletonDomainUnload;
		// One method serves both events, so registered handlers run on either domain unload or
		// process exit.
		AppDomain.CurrentDomain.ProcessExit += SingletonDomainUnload;
	}

	/// <summary>
	///     Calls all of the registered handlers.
	/// </summary>
	[PrePrepareMethod]
	[SecurityCritical]
	private void SingletonDomainUnload(object source, EventArgs arguments)
	{
		bool lockTaken = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			RuntimeHelpers.PrepareConstrainedRegions();
			Monitor.Enter(@lock, ref lockTaken);
			// If a handler throws, the handlers after it do not run. The finally block still
			// releases the lock.
			foreach (EventHandler handler in this)
			{
				handler(source, arguments);
			}
		}
		finally
		{
			if (lockTaken)
			{
				Monitor.Exit(@lock);
			}
		}
	}
}
