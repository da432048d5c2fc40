/*
 * Exercises the public Factory and BrokerUtilities against real configuration: appSettings
 * aliases, a loopback TCP remoting channel and COM classes listed in EVVAVEX_COM_CLASSES. Each way
 * of creation is tried for success and for failure, with the exception type or content checked.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Text;
using Xunit;
using Zentevik.EvvaVex.Public.Exceptions;
using Zentevik.EvvaVex.Public.Utilities.Base;

/// <summary>
/// An object served over .NET Remoting for the process broker test.
/// </summary>
public class Counter : MarshalByRefObject
{
	/// <summary>
	/// Public so the test can read the count on the served object directly.
	/// </summary>
	public int Count;

	public int Increment()
	{
		return ++Count;
	}
}

public class FactoryTests
{
	/// <summary>
	/// The two class ids are spelled differently, one braced in lowercase and one bare in
	/// uppercase; the Guid parser accepts both.
	/// </summary>
	private const string InProcessClass = "{3f2504e0-4f89-11d3-9a0c-0305e82c3301}";
	private const string LocalClass = "3F2504E0-4F89-11D3-9A0C-0305E82C3302";

	static FactoryTests()
	{
		// The class table of the ole32 stand-in.
		Environment.SetEnvironmentVariable("EVVAVEX_COM_CLASSES", InProcessClass + "=inproc; " + LocalClass + "=local");
	}

	[Fact]
	public void BrokerIsOnePerExactContextName()
	{
		var broker = BrokerUtilities.GetBroker(BrokerContextConstants.defaultContext);
		Assert.Equal("Zentevik.EvvaVex.Private.Base.Utilities.Brokering.Broker", broker.GetType().FullName);
		// Context names compare ordinally, so "DEFAULT" matches the default context's broker and
		// "default" gets another; a null name gives the "EvvaVex.Public" broker.
		Assert.Same(broker, BrokerUtilities.GetBroker("DEFAULT"));
		Assert.NotSame(broker, BrokerUtilities.GetBroker("default"));
		Assert.Same(BrokerUtilities.GetBroker("EvvaVex.Public"), BrokerUtilities.GetBroker(null));
	}

	[Fact]
	public void CreatesByTypeNameAndThrowsForAnUnknownType()
	{
		Assert.IsType<StringBuilder>(Factory.CreateInstanceViaReflection("System.Text.StringBuilder"));
		// The type is looked up with throwing on, so an unknown name fails with TypeLoadException
		// rather than null.
		Assert.Throws<TypeLoadException>(() => Factory.CreateInstanceViaReflection("No.Such.Type"));
	}

	[Fact]
	public void CreatesByClassBrokerAliasAndNamesAnUnknownAlias()
	{
		// Relies on appSettings "ClassBroker.Builder" naming StringBuilder.
		Assert.IsType<StringBuilder>(Factory.CreateInstanceViaClassBroker("Builder"));
		var unknown = Assert.Throws<FailException>(() => Factory.CreateInstanceViaClassBroker("NoSuchAlias"));
		Assert.Contains("NoSuchAlias", unknown.Message);
		Assert.Throws<FailException>(() => Factory.CreateInstanceViaProcessBroker("NoSuchAlias"));
	}

	[Fact]
	public void ProcessBrokerProxyCallsRunInTheServingObject()
	{
		// A fixed port bound to loopback; if another process holds it, registration throws.
		var properties = new Hashtable { { "port", 47813 }, { "bindTo", "127.0.0.1" } };
		var channel = new TcpChannel(properties, null, null);
		ChannelServices.RegisterChannel(channel, false);
		try
		{
			var served = new Counter();
			RemotingServices.Marshal(served, "Counter");

			// Relies on appSettings "ProcessBroker.Counter" holding the URL of the object
			// published above.
			var proxy = (Counter)Factory.CreateInstanceViaProcessBroker("Counter");

			Assert.True(RemotingServices.IsTransparentProxy(proxy));
			Assert.Equal(1, proxy.Increment());
			// The count changed on the served object itself, so the call went through the proxy to
			// it, not to a copy.
			Assert.Equal(1, served.Count);
			RemotingServices.Disconnect(served);
		}
		finally
		{
			// Unregistering in finally frees the port even when an assertion fails.
			ChannelServices.UnregisterChannel(channel);
		}
	}

	[Fact]
	public void ComClassesAreCreatedOnlyInTheirRegisteredContext()
	{
		Assert.True(Marshal.IsComObject(Factory.CreateInstanceViaComInProcess(InProcessClass)));
		Assert.True(Marshal.IsComObject(Factory.CreateInstanceViaComOutOfProcess(LocalClass)));
		Assert.True(Marshal.IsComObject(Factory.CreateInstanceViaCom(LocalClass)));

		const int REGDB_E_CLASSNOTREG = unchecked((int)0x80040154);
		// An out-of-process request for a class registered only in-process fails with
		// class-not-registered, and so does a fresh random id.
		Assert.Equal(REGDB_E_CLASSNOTREG, Assert.Throws<COMException>(() => Factory.CreateInstanceViaComOutOfProcess(InProcessClass)).ErrorCode);
		Assert.Equal(REGDB_E_CLASSNOTREG, Assert.Throws<COMException>(() => Factory.CreateInstanceViaCom(Guid.NewGuid().ToString())).ErrorCode);
	}

	[Fact]
	public void UclReachesItsWayAndABadUclThrows()
	{
		Assert.IsType<StringBuilder>(Factory.CreateInstance("reflection:System.Text.StringBuilder"));
		Assert.IsType<StringBuilder>(Factory.CreateInstance("ClassBroker:Builder"));
		Assert.True(Marshal.IsComObject(Factory.CreateInstance("cominprocess:" + InProcessClass)));
		// A UCL without a colon and one with an unknown way both throw FailException.
		Assert.Throws<FailException>(() => Factory.CreateInstance("System.Text.StringBuilder"));
		Assert.Throws<FailException>(() => Factory.CreateInstance("teleport:System.Text.StringBuilder"));
	}

	[Fact]
	public void EnvironmentSettingsHoldTheProjectConstants()
	{
		Environment.SetEnvironmentVariable("EVVAVEX_VERSION", null);
		// With EVVAVEX_VERSION cleared first, the assertions show the static init writes all five
		// variables again.
		ProjectConstants.ForceStaticClassInit();

		Assert.Equal(ProjectConstants.AutoVersion, Environment.GetEnvironmentVariable("EVVAVEX_PRODUCTVERSION"));
		Assert.Equal(ProjectConstants.Title, Environment.GetEnvironmentVariable("EVVAVEX_TITLE"));
		Assert.Equal(ProjectConstants.Version, Environment.GetEnvironmentVariable("EVVAVEX_VERSION"));
		Assert.Equal(ProjectConstants.BuildDateTime, Environment.GetEnvironmentVariable("EVVAVEX_BUILDDATETIME"));
		Assert.Equal(ProjectConstants.DeliveryBinDirectory, Environment.GetEnvironmentVariable("EVVAVEX_BUILDDIRECTORY"));
	}
}
