/*
 * Resolves folders from the location of the loaded assembly: the assembly's own folder, a data
 * folder that moves to the all-users application data tree for installs under Program Files, and a
 * Resources folder inside that data folder.
 */
using System;
using System.IO;
using System.Reflection;

namespace EGBase
{
    public class EGEnvironment
    {
        // 强制使用公司/产品简短的英文名，避免繁体中文（或其他非英文字符）导致的编码问题
        private const string CompanyShortName = "Garreren";
        private const string ProductShortName = "GarneRex";

        #region properties

        /// <summary>
        /// 获取EGrasp插件构件所在的文件夹
        /// </summary>
        public static string AssemblyDirectory
        {
            get
            {
                // CodeBase is a file URI, and unescaping turns sequences such as %20 back into
                // spaces.
                var uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
            }
        }

        /// <summary>
        /// 获取EGrasp软件数据保存目录
        /// </summary>
        public static string ProgramDataPath
        {
            get
            {
                var path = AssemblyDirectory;
                var programFilesFolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                var allUserFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                // This is a case-sensitive substring test. For an assembly under the Program Files
                // folder, the result becomes the common application data folder joined with the
                // two short names. Otherwise the assembly folder is returned as is.
                if (path.Contains(programFilesFolder))
                {
                    // 使用固定的英文公司/产品简称构造目录，确保跨语言系统一致
                    path = Path.Combine(allUserFolder, CompanyShortName, ProductShortName);
                }
                return path;
            }
        }

        /// <summary>
        /// EGrasp软件资源文件夹：一些图片和字体等的模板文件
        /// </summary>
        public static string ResourcesPath
        {
            get
            {
                return Path.Combine(ProgramDataPath, "Resources");
            }
        }
        #endregion
    }
}
