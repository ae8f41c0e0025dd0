/*
 * Package and Windows service failures share an abstract base, so a caller can catch one kind or
 * both; every constructor only passes the message and inner exception on to Exception.
 */
using System;

namespace WE.Deploy.Entities
{
	/// <summary>
	/// Abstract with protected constructors, so only the subclasses below can be thrown.
	/// </summary>
	public abstract class DeployException : Exception
	{
		protected DeployException(string message) : base(message)
		{
		}

		protected DeployException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	public class DeployPackageException : DeployException
	{
		public DeployPackageException(string message) : base(message)
		{
		}

		public DeployPackageException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	public class DeployWindowsServiceException : DeployException
	{
		public DeployWindowsServiceException(string message) : base(message)
		{
		}

		public DeployWindowsServiceException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	public class DeployConfigException : DeployException
	{
		public DeployConfigException(string message) : base(message)
		{
		}

		public DeployConfigException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}

	public class DeployArgumentException : DeployException
	{
		public DeployArgumentException(string message) : base(message)
		{
		}

		public DeployArgumentException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
