/*
 * Finds installed CAD products by walking registry keys and builds one AcadProduct for each usable
 * installation. GetAllProducts fills tables that map a version key to a year and passes each
 * table, with a bitness, to a CheckFor helper. Each helper supplies a fixed base path to
 * CheckForAPP. CheckForAPP opens base path plus version key, GetInstalledVersion walks that key's
 * subkeys, and CreateAcadProduct reads registry values, checks for a file in the install folder
 * and fills the properties. A product is listed only when its script folder, set through DirPath,
 * exists. Exceptions are caught: in GetInstalledVersion they skip one subkey, and in CheckForAPP
 * they end that table's scan with what was already found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using Microsoft.Win32;
using Core.Security;

namespace FenraDex.Install
{
    //AutoCAD 产品类
    public class AcadProduct
    {
        /// <summary>
        /// 版本号 
        /// </summary>
        public string Version
        {
            // Holds the verArray key that located the registry entry, except in the last reading
            // branch of CreateAcadProduct, where it is overwritten with the year value.
            get;
            set;
        }
        /// <summary>
        /// 软件ID 
        /// </summary>
        public string IDNO
        {
            // Starts as the subkey name; the second and third reading branches of
            // CreateAcadProduct replace it with a value read from appKey or from ver_key.
            get;
            set;
        }

        /// <summary>
        /// 显示名称
        /// </summary>
        public string Name
        {
            get;
            set;
        }
        /// <summary>
        /// 语言标识 
        /// </summary>
        public string Language
        {
            // Read from ver_key only in the first reading branch; in the other branches it is the
            // subkey name, the same as LangAbbrev.
            get;
            set;
        }

        /// <summary>
        /// 语言简声 
        /// </summary>
        public string LangAbbrev
        {
            get;
            set;
        }
        /// <summary>
        /// 安装路径 
        /// </summary>
        public string Path
        {
            // Install folder read from the registry; CreateAcadProduct keeps a product only when a
            // stored file name exists inside this folder.
            get;
            set;
        }

        /// <summary>
        /// 注册表路径 
        /// </summary>
        public string RegPath
        {
            // Built by GetInstalledVersion as base path, version key and subkey name joined with
            // stored separators; CreateAcadProduct matches type markers against this string.
            get;
            set;
        }

        /// <summary>
        /// x64的 
        /// </summary>
        public bool X64
        {
            // Must be set before DirPath, because the DirPath setter picks its replacement pair
            // from this flag.
            get;
            set;
        }
        /// <summary>
        /// 位 
        /// </summary>
        public string Bit
        {
            // One of two stored strings, chosen by whether the bitness is X64; it is also one of
            // the values formatted into DirPath.
            get;
            set;
        }
        /// <summary>
        /// 年 2011
        /// </summary>
        public string Year
        {
            // Also read by the DirPath setter, so it must be assigned before DirPath.
            get;
            set;
        }


        /// <summary>
        /// 产品类型 
        /// </summary>
        public ProductType Type
        {
            // Set by the first stored marker found in the registry path; it decides which registry
            // values CreateAcadProduct reads, and its name is formatted into DirPath.
            get;
            set;
        }


        /// <summary>
        /// 产品的脚本目录 
        /// </summary>
        public string _DirPath;
        /// <summary>
        /// The setter keeps an existing folder as given. For a missing folder it tries one rewrite,
        /// replacing a stored prefix, Year and stored suffix with another prefix, the same Year and
        /// another suffix, using one pair when X64 is set and a different pair otherwise.
        /// </summary>
        public string DirPath
        {
            get
            {
                return _DirPath; 
            }
            set
            {
                string p = value;
                if (!Directory.Exists(p))
                {
                    string np = p;
                    if (X64)
                    {
                        np = p.Replace(SecureStorage.DecryptStringResource(0) + Year + SecureStorage.DecryptStringResource(6), 
                                        SecureStorage.DecryptStringResource(18) + Year + SecureStorage.DecryptStringResource(24));
                    }
                    else
                    {
                        np = p.Replace(SecureStorage.DecryptStringResource(40) + Year + SecureStorage.DecryptStringResource(46),
                                        SecureStorage.DecryptStringResource(58) + Year + SecureStorage.DecryptStringResource(64));
                    }
                    // The rewritten path is used only if that folder exists. Otherwise the
                    // original missing path is stored, and GetInstalledVersion then drops the
                    // product.
                    if (Directory.Exists(np))
                    {
                        p = np;
                    }
                }
                _DirPath = p;
            }
        }
        /// <summary>
        /// Builds a product from one subkey. It returns null when ver_key is null, a required value
        /// is empty, or a stored file name is missing from the install folder. Values read without
        /// a null check throw when absent, and that exception reaches GetInstalledVersion's catch.
        /// idno comes in as the subkey name, and ver and year come from the table entry.
        /// </summary>
        private static AcadProduct CreateAcadProduct(
                RegistryKey appKey,
                RegistryKey ver_key,
                string ver,
                string year,
                string idno,
                string reg_path,
                RegistryHelper.Bit bit)
        {
            if (ver_key == null) return null;

            string name = null;
            string path = null, langid = null, lang = null, extratitle = "";
            AcadProduct prod = new AcadProduct();
            // Markers are tested in order and the first Contains match wins, so a path holding
            // several markers gets the earliest type. The last seven markers all give the same
            // type, and six of them also set a title suffix.
            if (reg_path.Contains(SecureStorage.DecryptStringResource(80)))
            {
                prod.Type = ProductType.AutoCAD;
            }
            else if (reg_path.Contains(SecureStorage.DecryptStringResource(102)))
            {
                prod.Type = ProductType.ZWCAD;
            }
            else if (reg_path.Contains(SecureStorage.DecryptStringResource(120)))
            {
                prod.Type = ProductType.ZWCADM;
            }
            else if (reg_path.Contains(SecureStorage.DecryptStringResource(140)))
            {
                prod.Type = ProductType.AMEP;
            }
            else if (reg_path.Contains(SecureStorage.DecryptStringResource(156)))
            {
                prod.Type = ProductType.ZWCADA;
            }
            else if (reg_path.Contains(SecureStorage.DecryptStringResource(176)))
            {
                prod.Type = ProductType.GrxCAD;
            }
            else if (reg_path.Contains(SecureStorage.DecryptStringResource(200)))
            {
                prod.Type = ProductType.GrxCAD;
                // extratitle is appended to Name at the end; it stays empty for markers that do
                // not set it.
                extratitle = SecureStorage.DecryptStringResource(226);
            }
            else if (reg_path.Contains(SecureStorage.DecryptStringResource(238)))
            {
                prod.Type = ProductType.GrxCAD;
                extratitle = SecureStorage.DecryptStringResource(254);
            }
            else if (reg_path.Contains(SecureStorage.DecryptStringResource(266)))
            {
                prod.Type = ProductType.GrxCAD;
                extratitle = SecureStorage.DecryptStringResource(282);
            }
            else if (reg_path.Contains(SecureStorage.DecryptStringResource(294)))
            {
                prod.Type = ProductType.GrxCAD;
                extratitle = SecureStorage.DecryptStringResource(310);
            }
            else if (reg_path.Contains(SecureStorage.DecryptStringResource(322)))
            {
                prod.Type = ProductType.GrxCAD;
                extratitle = SecureStorage.DecryptStringResource(338);
            }
            else if (reg_path.Contains(SecureStorage.DecryptStringResource(352)))
            {
                prod.Type = ProductType.GrxCAD;
                extratitle = SecureStorage.DecryptStringResource(384);
            }

            if (prod.Type == ProductType.AutoCAD)
            {
                // A null from the first lookup gives a null name, and the subkey is rejected.
                // Otherwise the name comes from a second stored value name.
                name = ver_key.GetValue(SecureStorage.DecryptStringResource(396)) == null ? null : ver_key.GetValue(SecureStorage.DecryptStringResource(422)).ToString();
                if (string.IsNullOrEmpty(name)) return null;

                // These three reads have no null check, so a missing value throws and the subkey
                // is skipped by the caller's catch.
                path = ver_key.GetValue(SecureStorage.DecryptStringResource(448)).ToString();
                langid = ver_key.GetValue(SecureStorage.DecryptStringResource(476)).ToString();
                lang = ver_key.GetValue(SecureStorage.DecryptStringResource(496)).ToString();

                if (string.IsNullOrEmpty(path)) return null;
                // The subkey counts as an installation only if a stored file name exists in the
                // install folder.
                if (!File.Exists(System.IO.Path.Combine(path, SecureStorage.DecryptStringResource(520))) || string.IsNullOrEmpty(name))
                {
                    return null;
                }

            }
            else if (prod.Type == ProductType.ZWCAD || prod.Type == ProductType.ZWCADM || prod.Type == ProductType.AMEP || prod.Type == ProductType.ZWCADA)
            {
                // The install folder comes from a single value and the name is its last folder
                // segment. For example, a location D:\Apps\Cad2020 gives the name Cad2020.
                string acadlocaction = ver_key.GetValue(SecureStorage.DecryptStringResource(540)).ToString();
                DirectoryInfo dirs = new DirectoryInfo(acadlocaction);
                name = dirs.Name;

                path = acadlocaction;
                // No language values are read for these types; the subkey name fills both Language
                // and LangAbbrev.
                langid = idno;
                lang = idno;
                if (string.IsNullOrEmpty(path)) return null;
                if (!File.Exists(System.IO.Path.Combine(path, SecureStorage.DecryptStringResource(560))) || string.IsNullOrEmpty(name))
                {
                    return null;
                }

                // idno is replaced only after the checks pass. It is read from appKey, the version
                // key, not from the subkey, so every product under one version key gets the same
                // IDNO.
                idno = appKey.GetValue(SecureStorage.DecryptStringResource(582)).ToString();
            }
            else if (prod.Type == ProductType.GrxCAD)
            {
                name = ver_key.GetValue(SecureStorage.DecryptStringResource(610)).ToString();
                path = ver_key.GetValue(SecureStorage.DecryptStringResource(636)).ToString();
                langid = idno;
                lang = idno;
                // Version takes the table's year value instead of the version key.
                ver = year;
                if (string.IsNullOrEmpty(path)) return null;
                if (!File.Exists(System.IO.Path.Combine(path, SecureStorage.DecryptStringResource(656))) || string.IsNullOrEmpty(name))
                {
                    return null;
                }
                // Here IDNO is read from the subkey itself, unlike the previous branch, which
                // reads it from the version key.
                idno = ver_key.GetValue(SecureStorage.DecryptStringResource(676)).ToString();
            }

            // If none of the reading branches ran, name, path and language are still null and
            // extratitle is empty when these are assigned.
            prod.Version = ver;
            prod.Year = year;
            prod.IDNO = idno;
            prod.Name = name + extratitle;
            prod.Language = langid;
            prod.LangAbbrev = lang;
            prod.Path = path;
            prod.RegPath = reg_path;
            // X64 and Year are assigned before DirPath because its setter reads both.
            prod.X64 = bit == RegistryHelper.Bit.X64;
            prod.Bit = bit == RegistryHelper.Bit.X64 ? SecureStorage.DecryptStringResource(704) : SecureStorage.DecryptStringResource(694);
            // The script folder is the startup folder joined with a stored format filled with the
            // type name, the year and the bit string. For example, type T, year 2020 and bit
            // string B give one subfolder name built from T, 2020 and B.
            prod.DirPath = System.IO.Path.Combine(Application.StartupPath, string.Format(SecureStorage.DecryptStringResource(714), prod.Type.ToString(), year, prod.Bit));
            return prod;
        }

        /// <summary>
        /// Returns null for a null appKey. Otherwise it returns a list, possibly empty, with one
        /// product for each subkey that CreateAcadProduct accepts and whose DirPath exists. Each
        /// subkey has its own try, so an exception while reading one subkey skips only that subkey.
        /// </summary>
        private static List<AcadProduct> GetInstalledVersion(RegistryKey appKey, string ver, string year, string path, RegistryHelper.Bit bit)
        {
            if (appKey == null)
            {
                return null;
            }
            List<AcadProduct> versionList = new List<AcadProduct>();

            foreach (string subName in appKey.GetSubKeyNames())
            {
                try
                {
                    // The caller's path, a stored separator and the subkey name; CreateAcadProduct
                    // decides the product type from this string.
                    string reg_path = path + SecureStorage.DecryptStringResource(740) + subName;

                    using (RegistryKey key = appKey.OpenSubKey(subName))
                    {
                        // OpenSubKey returns null when the subkey cannot be opened, and that
                        // subkey is skipped.
                        if (key == null) continue;
                        AcadProduct p = CreateAcadProduct(appKey, key, ver, year, subName, reg_path, bit);

                        // An installation whose script folder does not exist is left out of the
                        // list.
                        if (p != null && Directory.Exists(p.DirPath))
                        {
                            versionList.Add(p);
                        }
                        key.Close();
                    }
                }
                catch (Exception e)
                {
                    string message = e.Message;
                }
            }
            return versionList;
        }

        /// <summary>
        /// For each version key, opens path, a stored separator and the key under the chosen hive
        /// and registry view, then collects the products found beneath it. Keys that cannot be
        /// opened are skipped. An exception stops the loop and returns the products gathered so
        /// far, so later version keys in the table are not scanned. A list is returned on every
        /// path, never null.
        /// </summary>
        private static List<AcadProduct> CheckForAPP(string path, Dictionary<string, string> verArray, RegistryHelper.Bit bit)
        {
            List<AcadProduct> result = new List<AcadProduct>();
            try
            {
                foreach (KeyValuePair<string, string> kv in verArray)
                {
                    string reg_path = path + SecureStorage.DecryptStringResource(746) + kv.Key;

                    // The local machine hive is the default; the current user hive is used only
                    // when the base path contains a stored marker.
                    RegistryHive hive = RegistryHelper.HKEY_LOCAL_MACHINE;
                    if (path.Contains(SecureStorage.DecryptStringResource(752)))
                    {
                        hive = RegistryHelper.HKEY_CURRENT_USER;
                    }
                    using (RegistryKey appKey = RegistryHelper.OpenRegistryKey(hive, reg_path, bit))
                    {
                        if (appKey == null) continue;

                        // The version key is passed as ver and the table's value as the year,
                        // which GetInstalledVersion hands on unchanged to CreateAcadProduct.
                        List<AcadProduct> products = GetInstalledVersion(appKey, kv.Key, kv.Value, reg_path, bit);
                        if (products != null) result.AddRange(products);
                    }
                }
                return result;
            }
            catch (Exception)
            {
                return result;
            }
        }

        /// <summary>
        /// Scans the tables in a fixed order and appends each helper's results as they arrive.
        /// Products therefore come grouped by table in the order scanned here. Each table maps a
        /// version key to the year string used for Year and DirPath.
        /// </summary>
        public static List<AcadProduct> GetAllProducts()
        {
            List<AcadProduct> products = new List<AcadProduct>();

            //acades
            Dictionary<string, string> verArray = new Dictionary<string, string>();
            // Dictionary.Add throws on a duplicate key, so every version key in a table must be
            // unique.
            verArray.Add(SecureStorage.DecryptStringResource(778), SecureStorage.DecryptStringResource(792));
            verArray.Add(SecureStorage.DecryptStringResource(804), SecureStorage.DecryptStringResource(818));
            verArray.Add(SecureStorage.DecryptStringResource(830), SecureStorage.DecryptStringResource(844));
            verArray.Add(SecureStorage.DecryptStringResource(856), SecureStorage.DecryptStringResource(870));
            verArray.Add(SecureStorage.DecryptStringResource(882), SecureStorage.DecryptStringResource(896));
            verArray.Add(SecureStorage.DecryptStringResource(908), SecureStorage.DecryptStringResource(922));
            verArray.Add(SecureStorage.DecryptStringResource(934), SecureStorage.DecryptStringResource(948));
            verArray.Add(SecureStorage.DecryptStringResource(960), SecureStorage.DecryptStringResource(974));
            verArray.Add(SecureStorage.DecryptStringResource(986), SecureStorage.DecryptStringResource(1000));
            // This first table is scanned in the 32-bit registry view; the next, larger table is
            // scanned in the 64-bit view.
            List<AcadProduct> acades = CheckForAutoCAD(verArray, RegistryHelper.Bit.X86);
            if (acades != null && acades.Count > 0) products.AddRange(acades);

            Dictionary<string, string> verArray2 = new Dictionary<string, string>();
            verArray2.Add(SecureStorage.DecryptStringResource(1012), SecureStorage.DecryptStringResource(1026));
            verArray2.Add(SecureStorage.DecryptStringResource(1038), SecureStorage.DecryptStringResource(1052));
            verArray2.Add(SecureStorage.DecryptStringResource(1064), SecureStorage.DecryptStringResource(1078));
            verArray2.Add(SecureStorage.DecryptStringResource(1090), SecureStorage.DecryptStringResource(1104));
            verArray2.Add(SecureStorage.DecryptStringResource(1116), SecureStorage.DecryptStringResource(1130));
            verArray2.Add(SecureStorage.DecryptStringResource(1142), SecureStorage.DecryptStringResource(1156));
            verArray2.Add(SecureStorage.DecryptStringResource(1168), SecureStorage.DecryptStringResource(1182));
            verArray2.Add(SecureStorage.DecryptStringResource(1194), SecureStorage.DecryptStringResource(1208));
            verArray2.Add(SecureStorage.DecryptStringResource(1220), SecureStorage.DecryptStringResource(1234));
            verArray2.Add(SecureStorage.DecryptStringResource(1246), SecureStorage.DecryptStringResource(1260));
            verArray2.Add(SecureStorage.DecryptStringResource(1272), SecureStorage.DecryptStringResource(1286));
            verArray2.Add(SecureStorage.DecryptStringResource(1298), SecureStorage.DecryptStringResource(1312));
            verArray2.Add(SecureStorage.DecryptStringResource(1324), SecureStorage.DecryptStringResource(1338));
            verArray2.Add(SecureStorage.DecryptStringResource(1350), SecureStorage.DecryptStringResource(1364));
            verArray2.Add(SecureStorage.DecryptStringResource(1376), SecureStorage.DecryptStringResource(1390));

            List<AcadProduct> acades64 = CheckForAutoCAD(verArray2, RegistryHelper.Bit.X64);
            if (acades64 != null && acades64.Count > 0) products.AddRange(acades64);

            //zcades
            Dictionary<string, string> verArray3 = new Dictionary<string, string>();
            verArray3.Add(SecureStorage.DecryptStringResource(1402), SecureStorage.DecryptStringResource(1414));
            verArray3.Add(SecureStorage.DecryptStringResource(1426), SecureStorage.DecryptStringResource(1438));
            verArray3.Add(SecureStorage.DecryptStringResource(1450), SecureStorage.DecryptStringResource(1462));
            verArray3.Add(SecureStorage.DecryptStringResource(1474), SecureStorage.DecryptStringResource(1486));
            verArray3.Add(SecureStorage.DecryptStringResource(1498), SecureStorage.DecryptStringResource(1510));
            // acades64 and acades are reused for each later result. Every result is appended
            // before the variable is overwritten, so nothing is lost.
            acades64 = CheckForZWCAD(verArray3, RegistryHelper.Bit.X64);
            if (acades64 != null && acades64.Count > 0) products.AddRange(acades64);

            Dictionary<string, string> verArray4 = new Dictionary<string, string>();
            verArray4.Add(SecureStorage.DecryptStringResource(1522), SecureStorage.DecryptStringResource(1534));
            verArray4.Add(SecureStorage.DecryptStringResource(1546), SecureStorage.DecryptStringResource(1558));
            // This table of two entries is scanned in the 32-bit view with the same helper that
            // scanned the previous table in the 64-bit view.
            acades = CheckForZWCAD(verArray4, RegistryHelper.Bit.X86);
            if (acades != null && acades.Count > 0) products.AddRange(acades);

            //zcadmes
            Dictionary<string, string> verArray5 = new Dictionary<string, string>();
            verArray5.Add(SecureStorage.DecryptStringResource(1570), SecureStorage.DecryptStringResource(1582));
            acades64 = CheckForZWCADM(verArray5, RegistryHelper.Bit.X64);
            if (acades64 != null && acades64.Count > 0) products.AddRange(acades64);

            Dictionary<string, string> verArray6 = new Dictionary<string, string>();
            verArray6.Add(SecureStorage.DecryptStringResource(1594), SecureStorage.DecryptStringResource(1606));
            // A different helper, and so a different base path, receives this single-entry table.
            acades64 = CheckForAMEP(verArray6, RegistryHelper.Bit.X64);
            if (acades64 != null && acades64.Count > 0) products.AddRange(acades64);

            //zcadaes
            Dictionary<string, string> verArray7 = new Dictionary<string, string>();
            verArray7.Add(SecureStorage.DecryptStringResource(1618), SecureStorage.DecryptStringResource(1630));
            verArray7.Add(SecureStorage.DecryptStringResource(1642), SecureStorage.DecryptStringResource(1654));
            acades64 = CheckForZWCADA(verArray7, RegistryHelper.Bit.X64);
            if (acades64 != null && acades64.Count > 0) products.AddRange(acades64);

            //grxcades
            Dictionary<string, string> verArray8 = new Dictionary<string, string>();
            verArray8.Add(SecureStorage.DecryptStringResource(1666), SecureStorage.DecryptStringResource(1676));
            verArray8.Add(SecureStorage.DecryptStringResource(1688), SecureStorage.DecryptStringResource(1698));
            // This table goes through CheckForGrxCAD, which repeats it under several sub paths
            // instead of a single base path.
            acades64 = CheckForGrxCAD(verArray8, RegistryHelper.Bit.X64);
            if (acades64 != null && acades64.Count > 0) products.AddRange(acades64);

            return products;
        }

        /// <summary>
        /// Each CheckFor helper only supplies a fixed stored base path to CheckForAPP. That path
        /// decides the hive and, through reg_path, the product type.
        /// </summary>
        private static List<AcadProduct> CheckForAutoCAD(Dictionary<string, string> verArray, RegistryHelper.Bit bit)
        {
            return CheckForAPP(SecureStorage.DecryptStringResource(1710), verArray, bit);
        }

        private static List<AcadProduct> CheckForZWCAD(Dictionary<string, string> verArray, RegistryHelper.Bit bit)
        {
            return CheckForAPP(SecureStorage.DecryptStringResource(1764), verArray, bit);
        }

        private static List<AcadProduct> CheckForZWCADM(Dictionary<string, string> verArray, RegistryHelper.Bit bit)
        {
            return CheckForAPP(SecureStorage.DecryptStringResource(1810), verArray, bit);
        }

        private static List<AcadProduct> CheckForAMEP(Dictionary<string, string> verArray, RegistryHelper.Bit bit)
        {
            return CheckForAPP(SecureStorage.DecryptStringResource(1858), verArray, bit);
        }

        private static List<AcadProduct> CheckForZWCADA(Dictionary<string, string> verArray, RegistryHelper.Bit bit)
        {
            return CheckForAPP(SecureStorage.DecryptStringResource(1902), verArray, bit);
        }

        private static List<AcadProduct> CheckForGrxCAD(Dictionary<string, string> verArray, RegistryHelper.Bit bit)
        {
            // Each sub path is appended to a shared stored base, and each resulting path is
            // scanned with the same verArray. One table can therefore yield products from up to
            // seven registry locations.
            string[] subPaths = new string[]
            {
                SecureStorage.DecryptStringResource(1950),
                SecureStorage.DecryptStringResource(1970),
                SecureStorage.DecryptStringResource(1992),
                SecureStorage.DecryptStringResource(2004),
                SecureStorage.DecryptStringResource(2016),
                SecureStorage.DecryptStringResource(2028),
                SecureStorage.DecryptStringResource(2040)
            };
            List<AcadProduct> result = new List<AcadProduct>();
            foreach (string subPath in subPaths)
            {
                List<AcadProduct> grxcades = CheckForAPP(SecureStorage.DecryptStringResource(2068) + subPath, verArray, bit);
                // CheckForAPP returns a list on every path, so Count is read without a null check.
                if (grxcades.Count > 0) result.AddRange(grxcades);
            }
            return result;
        }

    }
}
