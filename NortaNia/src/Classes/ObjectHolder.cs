using System;
using System.Threading.Tasks;
using NortaNiaBridge;

namespace NortaNia.Classes
{
    /// <summary>
    /// The one bridge to the service that the client's screens share.
    /// </summary>
    public static class ObjectHolder
    {
        public static EventSender NortaNiaCom = new EventSender();
    }

    public static class TaskEx
    {
        public static Task Run(Action action)
        {
            return Task.Run(action);
        }

        public static Task<TResult> Run<TResult>(Func<TResult> function)
        {
            return Task.Run(function);
        }
    }
}
