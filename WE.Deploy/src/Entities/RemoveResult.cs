/*
 * Removal outcome that starts as success with an empty message and a null exception.
 */
using System;
namespace WE.Deploy.Entities
{
	public class RemoveResult
	{
		public bool Success { get; set; }
		public string Message { get; set; }
		public Exception Exception { get; set; }

		public RemoveResult()
		{
			this.Success = true;
			this.Message = string.Empty;
		}
	}
}
