namespace Zentevik.EvvaVex.Public.Interfaces.Miscellaneous
{
	/// <summary>
	/// A broker for one context, as returned by BrokerUtilities.GetBroker.
	/// </summary>
	public interface IBroker
	{
	}
}
