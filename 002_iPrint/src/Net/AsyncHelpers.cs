using System;
using System.Threading.Tasks;

namespace iPrint.Net
{
    public static class AsyncHelpers
    {
        /// <summary>
        /// Runs the async call on the thread pool, away from the caller's synchronization context, so
        /// that waiting for it cannot deadlock a UI thread.
        /// </summary>
        public static T RunSync<T>(Func<Task<T>> func)
        {
            return Task.Run(func).GetAwaiter().GetResult();
        }
    }
}
