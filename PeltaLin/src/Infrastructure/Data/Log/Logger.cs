using System.Threading.Tasks;
using log4net;

namespace PeltaLin.Infrastructure.Data.Log
{
    /// <summary>Writes log messages through log4net off the calling thread.</summary>
    public class Logger
    {
        private readonly ILog log;

        public Logger(ILog log)
        {
            this.log = log;
        }

        public Task ErrorAsync(string message)
        {
            return Task.Run(() => log.Error(message));
        }
    }
}
