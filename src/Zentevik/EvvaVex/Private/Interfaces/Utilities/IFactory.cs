namespace Zentevik.EvvaVex.Private.Interfaces.Utilities
{
	/// <summary>
	/// The private factory behind the public Factory class.
	/// </summary>
	public interface IFactory
	{
		object CreateInstance(string ucl);
		object CreateInstanceViaClassBroker(string alias);
		object CreateInstanceViaProcessBroker(string alias);
		object CreateInstanceViaReflection(string classId);
		object CreateInstanceViaCom(string comClassID);
		object CreateInstanceViaComInProcess(string comClassID);
		object CreateInstanceViaComOutOfProcess(string comClassID);
	}
}
