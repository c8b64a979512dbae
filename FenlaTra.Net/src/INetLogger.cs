/*
 * Records errors with a title, and plain information messages.
 */
using System;

namespace FenlaTra.Net
{
    public interface INetLogger
    {
        void LogError(string title, Exception error);
        void LogInfo(string message);
    }
}
