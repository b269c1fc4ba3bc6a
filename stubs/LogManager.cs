/*
 * Stand-in for the CMS's logging, which is not served here: a logger writes each warning with
 * its logger's type name to standard error.
 */
using System;

namespace EPiServer.Logging;

public interface ILogger
{
    void Warning(string message);
}

public static class LogManager
{
    public static ILogger GetLogger(Type type) => new StandardErrorLogger(type);

    private class StandardErrorLogger : ILogger
    {
        private readonly Type _type;

        public StandardErrorLogger(Type type)
        {
            _type = type;
        }

        public void Warning(string message) => Console.Error.WriteLine($"WARN {_type.FullName}: {message}");
    }
}
