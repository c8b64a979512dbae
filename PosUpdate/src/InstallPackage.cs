/*
 * Carries data from a backup directory into a new installation directory: selected folders and
 * files are copied where missing, the databases are brought to the new program version, and the
 * old main database file is then moved into a timestamped backup folder. Init drives the sequence
 * and registers the mappings in ObjectsContainer before resolving the system services and owner
 * repository that the database steps rely on. Database work branches on the owner record's stored
 * version against this assembly's version. When the stored version is older, the databases are
 * upgraded through the services. When it is equal or newer, the old data files replace the new
 * ones.
 */
using PeltaLin.Domain.Objects;
using PeltaLin.Domain.Repositories;
using PeltaLin.Domain.Repositories.Implementations;
using PeltaLin.Domain.Services;
using PeltaLin.Domain.Services.Implementations;
using PeltaLin.Infrastructure;
using System;
using System.IO;
using System.Windows.Forms;
using log4net;
using System.Linq;
using System.Runtime.InteropServices;
using System.Reflection;
using PosUpdate.Properties;

namespace PosUpdate
{
    public class InstallPackage
    {
        /// <summary>
        /// Resolved in Init after InitObjectMaps and null until then, so UpdateDatabase and
        /// UpgradeDatabase must only run after that point.
        /// </summary>
        private ISystemServices systemServices;
        private IOwnerRepository ownerRepository;

        /// <summary>
        /// Entry names relative to the backup root. CopyOldComponent copies each one that exists
        /// there, recursing into folders and skipping any target that already exists.
        /// </summary>
        private string[] MigrateFiles = {"CelForXp", "comboImage", "printerImage", "productImages", "Plugins", "Audios", "Mwic_32.dll", "mwrf32.dll" };
        private ILog logger = LogManager.GetLogger(typeof(InstallPackage));

        /// <summary>
        /// Cache filled on the first call to GetApplicationVersion.
        /// </summary>
        private string ApplicationVersion = null;

        /// <summary>
        /// Native helpers used here on file paths: Init moves the old database file with the rename
        /// variant, and CopyDatabase copies single files with the copy variant. The bool result is
        /// treated as success.
        /// </summary>
        [DllImport("SetupPackageTool.dll", EntryPoint = "SetupRenameDirectory", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetupRenameDirectory(string OldDirectory, string NewDirectory);

        [DllImport("SetupPackageTool.dll", EntryPoint = "SetupCopyDirectory", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        public static extern bool SetupCopyDirectory(string OldDirectory, string NewDirectory);

        /// <summary>
        /// Returns false only when the component copy or the database update fails; a missing or
        /// unmovable old database file is only logged. Order: mappings, component copy, service
        /// resolution, database update, then backup of the old file.
        /// </summary>
        public bool Init(string BackupPath, string NewPath)
        {
            // Must precede the GetObject calls below, which resolve through these mappings.
            InitObjectMaps();

            int tick = Environment.TickCount;

            if (!CopyOldComponent(BackupPath, NewPath, MigrateFiles))
            {
                logger.Warn("复制旧组件:" + BackupPath + "到新目录:" + NewPath + "失败.");
                return false;
            }

            int msec = Environment.TickCount - tick;
            tick = Environment.TickCount;

            logger.Info("复制组件完成, 耗时:" + (msec / 1000.0) + "秒");

            systemServices = ObjectsContainer.GetObject<ISystemServices>(false);
            ownerRepository = ObjectsContainer.GetObject<IOwnerRepository>(false);

            if (!UpdateDatabase(BackupPath, NewPath))
            {
                logger.Warn("升级旧数据库:" + BackupPath + "到新目录:" + NewPath + "失败");
                return false;
            }

            msec = Environment.TickCount - tick;
            tick = Environment.TickCount;

            logger.Info("升级数据库完成, 耗时:" + (msec / 1000.0) + "秒");

            // Per-run folder name from the current time down to ten-thousandths of a second, so
            // repeated installs get separate folders under a sibling directory named after NewPath
            // with a _PreDB suffix, e.g. \Pos becomes \Pos_PreDB\<timestamp>.
            string backupFolderName = DateTime.Now.ToString("yyMMddHHmmssffff");
            string DBDirectory = Path.Combine(NewPath + "_PreDB", backupFolderName);
            Directory.CreateDirectory(DBDirectory);

            string DBFileName = "PosDB.db";
            // The three-part Combine yields BackupPath\PosDB\PosDB.db.
            string oldDBFile = Path.Combine(BackupPath, "PosDB\\", DBFileName);
            // DBDirectory is reused from here on as the full destination file path, not a folder.
            DBDirectory = Path.Combine(DBDirectory, DBFileName);

            if (!File.Exists(oldDBFile))
            {
                logger.Warn("文件不存在:" + oldDBFile);
            }
            else
            {
                // Moves rather than copies the old file; whatever the outcome, Init still returns
                // true.
                if (SetupRenameDirectory(oldDBFile, DBDirectory))
                {
                    logger.Info("备份旧数据库成功:" + DBDirectory);
                }
                else
                {
                    logger.Warn("备份旧数据库失败." + oldDBFile + ", " + DBDirectory + "，会在升级脚本中再次尝试备份.");
                }
            }

            return true;
        }

        /// <summary>
        /// Copies each named entry from OldDirectory to NewPath. Folders are created and their
        /// subfolders and files handled by recursion, passing their full paths as names. A file is
        /// copied only when nothing of that name exists at the target. Entries absent from
        /// OldDirectory are skipped, and a failed copy is recorded without stopping the rest, so
        /// the result is false if any copy failed.
        /// </summary>
        private bool CopyOldComponent(string OldDirectory, string NewPath, string[] FileNames)
        {
            //这边适配一下只升级 数据库文件，不覆盖应用程序，因为先前打包程序用App目录来升级数据库。
            //这边要做兼容性判断, 根据文件目录是否存在来判断是否拷贝。
            bool IsCopyOldComponentOK = true;

            for (int i = 0; i < FileNames.Count(); i++)
            {
                // Directory.GetDirectories and GetFiles return full paths, so recursive calls
                // reduce each entry to its last component before combining it with both roots.
                // This writes into the passed array.
                if (Path.IsPathRooted(FileNames[i]))
                {
                    FileNames[i] = Path.GetFileName(FileNames[i]);
                }

                string OldPath = Path.Combine(OldDirectory, FileNames[i]);
                string TargetPath = Path.Combine(NewPath, FileNames[i]);

                if (Directory.Exists(OldPath))
                {
                    if (!Directory.Exists(TargetPath))
                    {
                        Directory.CreateDirectory(TargetPath);
                    }

                    string[] dirs = Directory.GetDirectories(OldPath);
                    if (!CopyOldComponent(OldPath, TargetPath, dirs))
                    {
                        IsCopyOldComponentOK = false;
                    }

                    //复制文件时只复制目标文件不存在的
                    string[] files = Directory.GetFiles(OldPath);

                    if (!CopyOldComponent(OldPath, TargetPath, files))
                    {
                        IsCopyOldComponentOK = false;
                    }
                }
                else if (File.Exists(OldPath))
                {
                    // Existing files are never overwritten, and a directory of the same name also
                    // blocks the copy. The false overwrite flag makes File.Copy throw an
                    // IOException if a file appears meanwhile.
                    if (!(File.Exists(TargetPath) || Directory.Exists(TargetPath)))
                    {
                        try
                        {
                            File.Copy(OldPath, TargetPath, false);
                        }
                        catch (IOException e)
                        {
                            IsCopyOldComponentOK = false;
                            logger.Warn("复制文件" + OldPath + "到" + TargetPath + "失败.", e);
                        }
                    }
                }
            }

            return IsCopyOldComponentOK;
        }

        /// <summary>
        /// Ensures the three databases exist, then decides from the owner record read from
        /// OldDirectory. No owner means nothing to migrate; an equal version copies the old data
        /// files over; an older stored version runs UpgradeDatabase; anything else copies the old
        /// files back as a downgrade. Any exception, including one from ConvertVersion on a
        /// non-numeric field, is logged and yields false.
        /// </summary>
        private bool UpdateDatabase(string OldDirectory, string NewPath)
        {
            bool IsSuccess = false;

            try
            {
                //数据库没有的话初始化数据库
                systemServices.IfNotExitCreateDB(Databases.Pos);
                systemServices.IfNotExitCreateDB(Databases.Setup);
                systemServices.IfNotExitCreateDB(Databases.Sync);

                //检查现有数据库是否存在数据
                Owner owner = ownerRepository.Get(true, OldDirectory);
                // No owner record in the old data is treated as success with nothing to carry
                // over.
                if (owner == null)
                {
                    return true;
                }

                string OldDBPath = Path.Combine(OldDirectory, "PosDB\\");
                string NewDBPath = Path.Combine(NewPath, "PosDB\\");

                // Combining with the trailing-separator segment leaves a trailing backslash; it is
                // stripped so both paths name the PosDB folder itself.
                OldDBPath = OldDBPath.TrimEnd('\\');
                NewDBPath = NewDBPath.TrimEnd('\\');

                if (!string.IsNullOrEmpty(owner.Version) && GetApplicationVersion().Equals(owner.Version))
                {
                    if (Directory.Exists(OldDBPath))
                    {
                        logger.Info("数据库版本(" + owner.Version + ")一致，使用旧文件.");
                        Directory.Delete(NewDBPath, true);
                        Directory.CreateDirectory(NewDBPath);
                        return CopyDatabase(OldDBPath, NewDBPath);
                    }
                    else
                    {
                        logger.Info("同版本程序覆盖安装，且旧程序无登录数据.");
                        return true;
                    }
                }

                // An empty stored version stays 0, so it compares below any non-zero program
                // version and takes the upgrade path.
                UInt64 dbVersion = 0;
                UInt64 programVersion = 0;

                if (!string.IsNullOrEmpty(owner.Version))
                {
                    dbVersion = ConvertVersion(owner.Version);
                }

                programVersion = ConvertVersion(GetApplicationVersion());

                if (dbVersion < programVersion)
                {
                    logger.Info("准备升级数据库 从 " + owner.Version + " 到 " + GetApplicationVersion());
                    IsSuccess = UpgradeDatabase(OldDirectory, NewPath, owner);
                }
                else
                {
                    logger.Info("准备降级数据库 从 " + owner.Version + " 到 " + GetApplicationVersion());
                    if (Directory.Exists(OldDBPath))
                    {
                        Directory.Delete(NewDBPath, true);
                        Directory.CreateDirectory(NewDBPath);
                        return CopyDatabase(OldDBPath, NewDBPath);
                    }
                    else
                    {
                        logger.Info("降级数据库, 旧程序无登录数据.");
                        //旧程序无登录数据 老程序降到新程序（大版本降小版本）
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("升级数据库发生异常.", e);
            }
            return IsSuccess;
        }

        /// <summary>
        /// Callback handed to UpgradeSyncData; writes each step as value / maximum, message -&gt;
        /// source.
        /// </summary>
        private void LogSyncProgress(ProgressStep step)
        {
            logger.Info(string.Format("{0} / {1}, {2} -> {3}", step.Value, step.Maximum, step.Message, step.MessageSource));
        }

        /// <summary>
        /// Copies the main and Sync database files one by one with the native helper and returns
        /// false at the first failure. The destination folder must exist; both callers recreate it
        /// just before.
        /// </summary>
        private bool CopyDatabase(string OldDBPath, string NewDBPath)
        {
            // Upper-cases only the first letter, giving PosDB.db.
            string maindb = "posDB.db".ToUpper().Substring(0, 1) + "posDB.db".Substring(1);
            string[] dbFileNames = new string[] { maindb, "Sync.db" };

            for (int i = 0; i < dbFileNames.Count(); i++)
            {
                string OldPath = Path.Combine(OldDBPath, dbFileNames[i]);
                string TargetPath = Path.Combine(NewDBPath, dbFileNames[i]);

                if (!SetupCopyDirectory(OldPath, TargetPath))
                {
                    logger.Error("拷贝数据文件From " + OldPath + " To " + TargetPath + "出错");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Runs in a fixed order: Pos database, Sync database, owner version stamp, then the sync
        /// data pull. Each of the first three returns false on failure, so the stored version
        /// changes only after both upgrades succeed. A failed sync pull is logged and ignored.
        /// </summary>
        private bool UpgradeDatabase(string OldAppPath, string NewAppPath, Owner owner)
        {
            int tick = Environment.TickCount;

            if (!systemServices.UpdateDB(OldAppPath, NewAppPath, Databases.Pos))
            {
                logger.Error("升级Pos库失败:" + OldAppPath + ", " + NewAppPath);
                return false;
            }

            int msec = Environment.TickCount - tick;
            tick = Environment.TickCount;

            logger.Info("升级Pos库完成, 耗时:" + (msec / 1000.0) + "秒");

            if (!systemServices.UpdateDB(OldAppPath, NewAppPath, Databases.Sync))
            {
                logger.Error("升级Sync库失败:" + OldAppPath + ", " + NewAppPath);
                return false;
            }

            msec = Environment.TickCount - tick;
            tick = Environment.TickCount;

            logger.Info("升级Sync库完成, 耗时:" + (msec / 1000.0) + "秒");

            //应用程序版本升级
            if (!ownerRepository.ModifyApplicationVersion(owner.Account, GetApplicationVersion()))
            {
                logger.Error("升级数据库版本失败:" + OldAppPath + ", " + NewAppPath);
                return false;
            }

            // Receives LogSyncProgress so each step of the pull is logged.
            if (!systemServices.UpgradeSyncData(OldAppPath, owner, LogSyncProgress))
            {
                logger.Warn("升级拉取SYNC数据失败. 忽略错误继续运行.");
            }

            msec = Environment.TickCount - tick;
            tick = Environment.TickCount;

            logger.Info("拉取Sync完成, 耗时:" + (msec / 1000.0) + "秒");

            return true;
        }

        private void UpdateDatabaseCheckMessage(ProgressStep step)
        {
            if (step.MessageSource.Equals("UpdateDatabaseFail"))
            {
                logger.Warn("升级数据库错误消息:" + step.Message);
            }
            else
            {
                logger.Info("升级数据库消息:" + step.Message
                    + ", max:" + step.Maximum + ", current:" + step.Value + ", " + step.MessageSource);
            }
        }

        public ulong ConvertVersion(string productVersion)
        {
            string[] fields = productVersion.Split('.');

            UInt64 binVersion = 0;

            for (int i = 0; i < fields.Length; i++)
            {
                binVersion <<= 16;
                binVersion += (ushort)int.Parse(fields[i]);
            }

            return binVersion;
        }

        /// <summary>
        /// Caches the string form of this assembly's version on first use, so every comparison and
        /// the owner version stamp use the same value.
        /// </summary>
        private string GetApplicationVersion()
        {
            if (ApplicationVersion != null)
            {
                return ApplicationVersion;
            }

            ApplicationVersion = typeof(InstallPackage).Assembly.GetName().Version.ToString();
            return ApplicationVersion;
        }

        /// <summary>
        /// Registers interface-to-implementation mappings in ObjectsContainer. Init calls this
        /// first so that the later GetObject lookups resolve.
        /// </summary>
        private void InitObjectMaps()
        {
            ObjectsContainer.Map<IOwnerRepository, OwnerRepository>();
            ObjectsContainer.Map<IUserConfigRepository, UserConfigRepository>();
            ObjectsContainer.Map<ISystemSettingRepository, SystemSettingRepository>();
            ObjectsContainer.Map<IAreaDomainRepository, AreaDomainRepository>();
            ObjectsContainer.Map<ISyncImageRepository, SyncImageRepository>();

            ObjectsContainer.Map<ISyncServices, SyncServices>();
            ObjectsContainer.Map<IStoreApiServices, StoreApiServices>();
            ObjectsContainer.Map<ISystemServices, SystemServices>();
            ObjectsContainer.Map<IAreaDomainServices, AreaDomainServices>();
            ObjectsContainer.Map<IOwnerServices, OwnerServices>();
        }
    }
}
