namespace CrossPlatform.Extensions
{
    using System.Threading.Tasks;

    public static class TaskExtensions
    {
        /// <summary>
        /// Awaits a task but logs any errors to the log
        /// </summary>
        /// <param name="taskToAwait">Task to await</param>
        public static async Task SafeAwait(this Task taskToAwait)
        {
            try
            {
                await taskToAwait;
            }
            catch (System.Exception e)
            {
                e.LogException(caller: "SafeAwait");
            }
        }
    }
}
