/*
 * Console entry point: finds a settings file, loads it into SettingsManager, prints its
 * statistics, runs Check and then asks Y/N before calling Process. A missing or unreadable
 * settings file, or a failed check, returns -1, otherwise 0, and every path waits for a key press
 * before returning.
 */
using System;
using System.IO;
using System.Reflection;

namespace Synero.PrepareProject
{
    class Program
    {
        /**
         * Точка входа 
         */
        static int Main()
        {
            Console.WriteLine("Synero.PrepareProject v{0}", Assembly.GetExecutingAssembly().GetName().Version);

            // Besides loading, this switches the current directory to the settings file's folder.
            if (!loadSettings())
            {
                Console.WriteLine("There is no settings file. Press any key to continue...");
                Console.ReadKey();
                return -1;
            }
            Console.Write(SettingsManager.Settings.Statistics);
            if(!SettingsManager.Settings.Check())
            {
                Console.WriteLine("Check failed. Press any key to continue...");
                Console.ReadKey();
                return -1;
            }
            // Подтверждение пользователя
            bool run = true;
            while (run)
            {
                Console.Write("Replace: Y/N?");
                ConsoleKeyInfo key = Console.ReadKey();
                // Upper-casing also accepts y and n; any other key leaves run true and asks again.
                switch (key.KeyChar.ToString().ToUpper())
                {
                    case "Y":
                        Console.WriteLine(); 
                        // Process prints its own success or failure; its return value does not
                        // change the exit code.
                        SettingsManager.Settings.Process();
                        run = false;
                        break;
                    case "N":
                        run = false;
                        break;
                }
                Console.WriteLine();
            }
            Console.WriteLine("Press any key to continue...");
            Console.ReadKey();
            return 0;
        }

        // Загрузить настройки
        static bool loadSettings()
        {
            // GetCommandLineArgs puts the program path at index 0, so a length of 2 means exactly
            // one argument; with no arguments or more than one, the default file is tried.
            string[] args = Environment.GetCommandLineArgs();
            FileInfo fileInfo = null;

            if (args.Length == 2) // если в параметрах есть указания на файл
            {
                if(File.Exists(args[1]))
                {
                    fileInfo = new FileInfo(args[1]);
                }
                else 
                {
                    Console.WriteLine("File not found: {0}.", args[1]);
                }
            }
            if (fileInfo == null) // если не задан файл в параметрах или он не существует, пробуем загружить дефолтный
            {
                // The default name is relative, so it is looked up in the current directory at
                // launch.
                if (File.Exists(SettingsManager.Filename))
                {
                    fileInfo = new FileInfo(SettingsManager.Filename);
                }
                else
                {
                    Console.WriteLine("File not found: {0}.", SettingsManager.Filename);
                }
            }
            // ничего не получилось
            if (fileInfo == null)
            {
                return false;
            }
            // так как задаем только полный путь, то рабочий каталог не на месте. Переключаемся
            if (fileInfo.DirectoryName != null)
                Environment.CurrentDirectory = fileInfo.DirectoryName;

            if (!SettingsManager.Load(fileInfo.FullName))
            {
                Console.WriteLine("Failed to load Settings file!");
                return false;
            }
            return true;
        }
    }
}
