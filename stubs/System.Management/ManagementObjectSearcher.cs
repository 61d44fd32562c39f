// Stand-in for System.Management (WMI queries), which works only on Windows: this machine has no WMI, so every query fails with a ManagementException.

namespace System.Management
{
	public class ManagementException : Exception
	{
		public ManagementException(string message) : base(message)
		{
		}
	}

	public class ManagementObject
	{
		/// <summary>No object is ever found, so no property has a value.</summary>
		public object this[string propertyName]
		{
			get { return null; }
		}
	}

	public class ManagementObjectSearcher
	{
		readonly string query;

		public ManagementObjectSearcher(string scope, string query)
		{
			this.query = query;
		}

		public ManagementObject[] Get()
		{
			throw new ManagementException("WMI is not available on this machine: " + query);
		}
	}
}
