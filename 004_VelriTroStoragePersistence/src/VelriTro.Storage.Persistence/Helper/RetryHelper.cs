/*
 * Runs an action and retries it after each failure, pausing retryCount times 3 to 16 milliseconds,
 * and rethrows the sixth consecutive failure.
 */
using System;
using System.Threading;

namespace VelriTro.Storage.Persistence.Helper
{
	public static class RetryHelper
	{
		public static void Execute(Action actRetry)
		{
			int retryCount = 0;
			Random rand = null;

			while (true)
			{
				try
				{
					actRetry();
				}
				catch
				{
					if (retryCount < 5)
					{
						retryCount++;
						rand = rand ?? new Random();
						Thread.Sleep(retryCount*rand.Next(3, 17));
					}
					else
						throw;

					continue;
				}
				break;
			}
		}
	}
}
