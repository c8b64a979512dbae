/*
 * Holds one Logger over log4net, built when the class first initialises, and gives that same
 * instance to every caller.
 */
namespace PeltaLin.Infrastructure.Data.Log
{
    public static class LoggerFactory
    {
        private static readonly Logger logger = new Logger(log4net.LogManager.GetLogger(typeof(LoggerFactory)));

        /// <summary>The process logger.</summary>
        public static Logger GetLogger()
        {
            return logger;
        }
    }
}
