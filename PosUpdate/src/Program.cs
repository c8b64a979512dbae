/*
 * Entry point of the update helper. It accepts only the /install command and holds a machine-wide
 * named mutex so that a second copy exits. It then runs InstallPackage.Init with the value after
 * -backup as the source and the executable's own folder as the target. The outcome is reported
 * through the exit code: 0 on success, -10 when Init fails, -11 when another instance holds the
 * mutex, and -1 for any other command.
 */
using log4net;
using PosUpdate;
using PosUpdate.Properties;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace PosUpdate
{
    static class Program
    {
        private static ILog logger = LogManager.GetLogger(typeof(Program));

        private const string CommandInstall = "/install";
        private const string ArgsKeyBackupPath = "-backup";

        private static Mutex ProcessMutex;
        /// <summary>
        /// The Global\ prefix places the mutex in the machine-wide namespace, so instances in other
        /// sessions see it too.
        /// </summary>
        private static string ProcessMutexName = "Global\\PosTouch20210726";
        /// <summary>
        /// Compared with process names, which carry no .exe extension.
        /// </summary>
        private static string MainProcessExeName = "PosTouch";

        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            log4net.Config.XmlConfigurator.Configure();

            //将exitcode初始化为-1
            Environment.ExitCode = -1;

            // The first argument is the command, lower-cased so /INSTALL also matches. It is null
            // when absent, which falls through to the unrecognized-command log.
            string command = GetCmdArg(1);
            string localPath = GetModuleDirectory();

            logger.Info("--------------------------启动---------------------");
            logger.Info("程序版本:" + Application.ProductVersion
                + ", 命令行：" + Environment.CommandLine);

            if (CommandInstall.Equals(command))
            {
                if (!CheckSingleProcess(true))
                {
                    logger.Info("多个进程互斥调用，退出.");
                    Environment.ExitCode = -11;
                    return;
                }

                // Null when -backup is missing or is the last argument.
                string backupPath = GetCmdArgValue(ArgsKeyBackupPath);

                InstallPackage install = new InstallPackage();

                if (install.Init(backupPath, localPath))
                {
                    Environment.ExitCode = 0;
                    logger.Info("安装初始化完成.");
                }
                else
                {
                    Environment.ExitCode = -10;
                    logger.Info("安装初始化失败.");
                }
                return;
            }

            logger.Warn("无法识别的命令: " + command);
        }

        /// <summary>
        /// Index 0 is the executable path, so 1 is the first real argument. An out-of-range index
        /// gives null instead of throwing.
        /// </summary>
        private static string GetCmdArg(int index)
        {
            string[] args = Environment.GetCommandLineArgs();

            if (index < 0 || index >= args.Length)
            {
                return null;
            }

            return args[index].ToLower();
        }

        /// <summary>
        /// Case-insensitive key lookup that returns the following argument with its case kept. The
        /// loop stops one short of the end because a trailing key has no value.
        /// </summary>
        private static string GetCmdArgValue(string key)
        {
            if (key == null)
            {
                return null;
            }

            key = key.ToLower();

            string[] args = Environment.GetCommandLineArgs();

            for (int i = 0; i < args.Count() - 1; i++)
            {
                string arg = args[i].ToLower();

                if (arg.Equals(key))
                {
                    return args[i + 1];
                }
            }

            return null;
        }

        /// <summary>
        /// The install target is the folder holding this executable.
        /// </summary>
        private static string GetModuleDirectory()
        {
            return Path.GetDirectoryName(Application.ExecutablePath);
        }

        /// <summary>
        /// 确保当前进程不会和PosUpdate.exe同时执行
        /// </summary>
        private static bool CheckSingleProcess(bool warnIfMainProcessRunning)
        {
            bool createdNew;
            // Requested as initially owned; createdNew is false when another process created the
            // mutex first, and then ownership is not granted. The static field keeps a held mutex
            // referenced for the life of the process.
            ProcessMutex = new Mutex(true, ProcessMutexName, out createdNew);

            // Another instance exists, so only log which processes are running as diagnostics,
            // then refuse.
            if (!createdNew)
            {
                string currentProcessName = Process.GetCurrentProcess().ProcessName;

                Process[] updateProcesses = Process.GetProcessesByName(currentProcessName);
                Process[] mainProcesses = Process.GetProcessesByName(MainProcessExeName);

                if (mainProcesses.Length != 0)
                {
                    if (warnIfMainProcessRunning)
                    {
                        logger.Error("主进程还在运行中,可能影响升级, 请检查.");
                    }
                }

                if (updateProcesses.Length > 1)
                {
                    logger.Error("同时运行多个更新进程, 请检查.");
                }

                ProcessMutex = null;

                return false;
            }

            return true;
        }
    }
}
