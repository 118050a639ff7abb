/*
 * Runs an action and, whenever it throws any exception, reruns it after a short random pause,
 * rethrowing the exception once three retries have failed.
 */
using System;
using System.Threading;

namespace VelriTro.Engine.Actions.Shared
{
    internal static class RetryHelper
    {
        public static void Execute(Action actRetry)
        {
            int intRetries = 0;
            Random notSoRandom = null;

            while (true)
            {
                try
                {
                    actRetry();
                    break;
                }
                catch
                {
                    // The limit of three retries means the action runs at most four times in all.
                    if (intRetries < 3)
                    {
                        intRetries++;

                        if (notSoRandom == null)
                        {
                            notSoRandom = new Random(Guid.NewGuid().GetHashCode());
                        }

                        // The pause lasts 0 to 74 ms, because the upper bound of Next is
                        // exclusive.
                        Thread.Sleep(notSoRandom.Next(0, 75));
                    }
                    else
                    {
                        throw;
                    }
                }
            }
        }
    }
}
