// Small replacement of the outside DiversityWorkbench library: the module name, the user's
// workbench folder and its error log.
using System;
using System.Collections.Generic;
using System.IO;

namespace DiversityWorkbench
{
    public static class Settings
    {
        public static string ModuleName { get; set; }
    }

    public static class ExceptionHandling
    {
        /// <summary>
        /// Appends the exception to the error log in the workbench folder.
        /// </summary>
        public static void WriteToErrorLogFile(Exception ex)
        {
            string Folder = WorkbenchResources.WorkbenchDirectory.WorkbenchDirectoryModule();
            Directory.CreateDirectory(Folder);
            File.AppendAllText(Path.Combine(Folder, "ErrorLog.txt"), DateTime.Now + "\t" + ex + Environment.NewLine);
        }
    }
}

namespace DiversityWorkbench.WorkbenchResources
{
    public static class WorkbenchDirectory
    {
        /// <summary>
        /// The user's workbench folder of the module.
        /// </summary>
        public static string WorkbenchDirectoryModule()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DiversityWorkbench", Settings.ModuleName ?? "");
        }

        /// <summary>
        /// Copies each named folder from the program's folder into the user's workbench folder,
        /// keeping the files already there.
        /// </summary>
        public static void CopyWorkbenchDirectory(List<string> Folders)
        {
            foreach (string Folder in Folders)
            {
                string Source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Folder);
                if (!Directory.Exists(Source))
                {
                    continue;
                }
                foreach (string File in Directory.GetFiles(Source, "*", SearchOption.AllDirectories))
                {
                    string Target = Path.Combine(WorkbenchDirectoryModule(), Folder, File.Substring(Source.Length + 1));
                    if (!System.IO.File.Exists(Target))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(Target));
                        System.IO.File.Copy(File, Target);
                    }
                }
            }
        }
    }
}
