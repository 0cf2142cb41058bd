/*
 * Resolves per-project values keyed by a project guid: name and code come from local settings
 * first and fall back to DataUtility, writing a fetched value back into settings so later reads
 * skip the lookup. The working directory depends on the disk mode, taking a share-disk path or the
 * init path from BIMConfig, then a per-project setting, then the temp directory. CheckIsInited
 * uses the same sources without the temp fallback.
 */
using System;
using SYNEVAN;

namespace SYNEVAN.FenraDex
{
    public class PrjInitInfo
    {
        private string _prjGuid;
        public string PrjGuid
        {
            get
            {
                return _prjGuid;
            }
        }

        public string PrjName
        {
            get
            {
                // An empty fetch result is returned as is and not stored, so the next read asks
                // DataUtility again; PrjCode below works the same way.
                string name = BIMSetting.GetSetting("PrjName", _prjGuid);
                if (string.IsNullOrEmpty(name))
                {
                    name = DataUtility.GetProjectName(_prjGuid);
                    if (!string.IsNullOrEmpty(name))
                    {
                        PrjName = name;
                    }
                }
                return name;
            }
            set
            {
                BIMSetting.SetSetting("PrjName", _prjGuid, value);
            }
        }

        public string PrjCode
        {
            get
            {
                string code = BIMSetting.GetSetting("PrjCode", _prjGuid);
                if (string.IsNullOrEmpty(code))
                {
                    code = DataUtility.GetProjectCode(_prjGuid);
                    if (!string.IsNullOrEmpty(code))
                    {
                        PrjCode = code;
                    }
                }
                return code;
            }
            set
            {
                BIMSetting.SetSetting("PrjCode", _prjGuid, value);
            }
        }

        public string LocalDirectory
        {
            get
            {
                string path = null;
                if (BIMHelper.IsShareDiskMode)
                {
                    path = BIMConfig.GetShareDiskNetPath();
                }
                else
                {
                    path = BIMConfig.GetFenraDexInitPath();
                }
                // A per-project init path found in settings is copied into BIMConfig so later
                // reads find it at the first step.
                if (string.IsNullOrEmpty(path))
                {
                    path = BIMSetting.GetSetting("FenraDexInitPath", _prjGuid);
                    if (!string.IsNullOrEmpty(path))
                    {
                        BIMConfig.SetFenraDexInitPath(path);
                    }
                }
                if (string.IsNullOrEmpty(path))
                {
                    path = BIMHelper.TempDirectory;
                }
                return path;
            }
        }

        public string Directory
        {
            get
            {
                // Outside local-disk mode the share path is returned directly, with none of
                // LocalDirectory's fallbacks, so it may be empty.
                if (BIMHelper.IsLocalDiskMode)
                {
                    return LocalDirectory;
                }
                else
                {
                    return BIMConfig.GetShareDiskNetPath();
                }
            }
        }

        public PrjInitInfo(string prjGuid)
        {
            _prjGuid = prjGuid;
        }

        /// <summary>
        /// In local-disk mode this checks the configured path and the per-project setting but
        /// ignores the temp directory that LocalDirectory would fall back to.
        /// </summary>
        public bool CheckIsInited()
        {
            if (BIMHelper.IsLocalDiskMode)
            {
                string path = BIMHelper.IsShareDiskMode ? BIMConfig.GetShareDiskNetPath() : BIMConfig.GetFenraDexInitPath();
                return !string.IsNullOrEmpty(path) || !string.IsNullOrEmpty(BIMSetting.GetSetting("FenraDexInitPath", _prjGuid));
            }
            return !string.IsNullOrEmpty(Directory);
        }

        public bool isEmpty()
        {
            // True for a missing guid or one equal to either fixed value compared here.
            return string.IsNullOrEmpty(_prjGuid) || String.Equals(_prjGuid, "00000000-0000-0000-0000-000000000000") || String.Equals(_prjGuid, BIMHelper.FenraDexame);
        }
    }
}
