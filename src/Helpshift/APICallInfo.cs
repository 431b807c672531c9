/*
 * Carries the data for one Helpshift API call. The first constructor sets the instance, method and
 * API identifiers and the argument array, while the second sets only a ManualResetEvent and leaves
 * the other fields null.
 */
namespace Helpshift
{
	using System.Threading;
	
	public class APICallInfo
	{
		public string instanceIdentifier;
		public string methodIdentifier;
		public string apiName;
		public object[] args;
		public ManualResetEvent resetEvent;

		public APICallInfo(string instanceIdentifier, string methodIdentifier, string apiName, object[] args)
		{
			this.instanceIdentifier = instanceIdentifier;
			this.methodIdentifier = methodIdentifier;
			this.apiName = apiName;
			this.args = args;
		}

		public APICallInfo(ManualResetEvent resetEvent)
		{
			this.resetEvent = resetEvent;
		}
	}
}
