/*
 * Checks dispatchers from DispatcherFactory. Named dispatchers are cached per name, run queued
 * actions in order on their own background thread, run nested calls inline and survive failing
 * actions. The presentation-layer dispatcher follows the calling thread's WPF dispatcher or,
 * without one, uses a helper thread of its own.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;
using Zentevik.EvvaVex.Public.Utilities.Base;

public class DispatcherTests
{
	[Fact]
	public void NamedDispatcherRunsActionsInOrderOnItsOwnThread()
	{
		var dispatcher = DispatcherFactory.GetDispatcher("Worker7");
		Assert.Same(dispatcher, DispatcherFactory.GetDispatcher("Worker7"));

		var order = new List<int>();
		for (int i = 0; i < 5; i++)
		{
			// A copy per iteration; capturing i instead would let every action see its final value
			// 5.
			int value = i;
			dispatcher.AsyncInvoke(() => order.Add(value));
		}

		Thread thread = null;
		bool access = false, syncInline = false, invokeInline = false;
		// SyncInvoke returns only after its action ran, and the queue is ordered, so all five
		// earlier actions are done when it returns.
		dispatcher.SyncInvoke(() =>
		{
			thread = Thread.CurrentThread;
			access = dispatcher.CheckAccess();
			// Called on the dispatcher's own thread, both run inline; queueing them would wait on
			// the thread that is busy here.
			dispatcher.SyncInvoke(() => syncInline = true);
			dispatcher.Invoke(() => invokeInline = true);
		});

		Assert.Equal(new[] { 0, 1, 2, 3, 4 }, order);
		Assert.Equal("Worker7", thread.Name);
		Assert.True(thread.IsBackground);
		Assert.True(access && syncInline && invokeInline);
		Assert.False(dispatcher.CheckAccess());
	}

	[Fact]
	public void SyncInvokeRethrowsAndTheLoopSurvivesFailingActions()
	{
		var dispatcher = DispatcherFactory.GetDispatcher("Worker7Failing");
		dispatcher.AsyncInvoke(() => { throw new InvalidOperationException("async"); });

		// The earlier async failure does not stop the loop, and SyncInvoke rethrows its own
		// action's exception to the caller.
		var thrown = Assert.Throws<InvalidOperationException>(() => dispatcher.SyncInvoke(() => { throw new InvalidOperationException("sync"); }));
		Assert.Equal("sync", thrown.Message);

		bool ran = false;
		dispatcher.SyncInvoke(() => ran = true);
		Assert.True(ran);
	}

	[Fact]
	public void PresentationLayerDispatcherBelongsToTheCallingThread()
	{
		// The calling thread owns a WPF dispatcher, as a WPF program's UI thread does.
		Assert.NotNull(System.Windows.Threading.Dispatcher.CurrentDispatcher);
		var dispatcher = DispatcherFactory.GetDispatcher(DispatcherFactory.PresentationLayerDispatcher);
		Assert.True(dispatcher.CheckAccess());

		bool elsewhere = true;
		var other = new Thread(() => elsewhere = dispatcher.CheckAccess());
		other.Start();
		other.Join();
		Assert.False(elsewhere);
	}

	[Fact]
	public void PresentationLayerDispatcherRunsActionsOnItsOwnThreadWhereNoWpfDispatcherExists()
	{
		// A new application domain gets its own dispatcher factory, on a thread without a WPF dispatcher.
		var domain = AppDomain.CreateDomain("WithoutWpf", null, AppDomain.CurrentDomain.SetupInformation);
		// DoCallBack runs in the new domain with its own statics, so a fresh presentation-layer
		// dispatcher is made there.
		domain.DoCallBack(QueueOnThePresentationLayerDispatcher);
		Assert.Equal("UI helper thread", domain.GetData("ranOn"));
	}

	private static void QueueOnThePresentationLayerDispatcher()
	{
		var ran = new ManualResetEvent(false);
		string ranOn = null;
		DispatcherFactory.GetDispatcher(DispatcherFactory.PresentationLayerDispatcher).AsyncInvoke(() =>
		{
			ranOn = Thread.CurrentThread.Name;
			ran.Set();
		});
		// After the 5 s timeout ranOn stays null and the assertion fails rather than hanging.
		ran.WaitOne(5000);
		AppDomain.CurrentDomain.SetData("ranOn", ranOn);
	}
}
