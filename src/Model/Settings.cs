/*
 * Holds the deserialized settings (input files, find/replace pairs and rename/move entries) and
 * runs the whole job over them. Check validates everything and counts matches without writing
 * files, but it rewrites each rename's Destination through ReplaceText, so Process must run after
 * Check on the same object. Process rewrites every listed file in place, then moves the renamed
 * files and directories. Both print progress to the console and return false on failure, and
 * Process also catches exceptions and reports them that way.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Synero.PrepareProject.Model
{
    [XmlRoot("settings")]
    public class Settings
    {
        // Имя загруженного файла
        [XmlIgnore]
        public string Filename { get; set; }

        // Файлы на вход замены
        [XmlArray("files")]
        public List<string> Files = new List<string>();

        // Что на что меняем
        [XmlArray("replace")]
        public List<FindReplace> Params = new List<FindReplace>();

        // Что rename/move
        [XmlArray("rename")]
        public List<Rename> Renames = new List<Rename>();

        /// <summary>
        /// Applies every pair in list order, each to the result of the previous one, so with
        /// Old→New then New→Newer the text "Old" ends as "Newer"; a null or empty Params returns
        /// the text unchanged.
        /// </summary>
        public string ReplaceText(string text)
        {
            if(Params == null || Params.Count == 0)
            {
                return text;
            }
            foreach (var param in Params)
            {
                text = text.Replace(param.Find, param.Replace);
            }
            return text;
        }

        // Красивый вывод 
        public string Statistics { get {
            // Filename must already be set, as LoadSettings does; only the file name part, without
            // folders, is printed.
            var finfo = new FileInfo(Filename);
            
            var output = new StringBuilder();
            output.AppendFormat("===== Reading {0}",finfo.Name)
                    .AppendLine();
            output.AppendFormat("-- Total terms:   {0}", Params.Count)
                    .AppendLine();
            output.AppendFormat("-- Total files:   {0}",Files.Count)
                    .AppendLine();
            output.AppendFormat("-- Total renames: {0}", Renames.Count)
                    .AppendLine();

            return output.ToString();
        }}

        // Проверка файлов на доступность, и подсчет количества вхождений
        public bool Check()
        {
            Console.WriteLine("===== Preparing ");
            Console.Write("1. Checking terms... ");
            // проверяем параметры
            if (Params.Count == 0)
            {
                Console.WriteLine("Failed!");
                return false;
            }
            Console.WriteLine("Ok!");

            Console.Write("2. Checking files... ");
            if(Files.Count == 0)
            {
                Console.WriteLine("Failed!");
                Console.WriteLine("There are no files.");
                return false;
            }
            // Проверяем доступность файлов
            foreach (var file in Files)
            {
                // Relative paths resolve against the current directory, which Program switches to
                // the settings file's folder before Check runs.
                if (!File.Exists(file))
                {
                    Console.WriteLine("Failed!");
                    Console.WriteLine("File not found: {0}",file);
                    return false;
                }
            }
            Console.WriteLine("Ok!");

            Console.Write("3. Analyzing files... ");
            var total = 0;
            foreach (var file in Files)
            {
                var fileContent = File.ReadAllText(file);
                foreach (var item in Params)
                {
                    // Each pair is counted against the original content, overlapping matches
                    // included, so this total can differ from the counts Process prints, which are
                    // taken after earlier pairs have been applied.
                    total += FindReplace.CountOccurences(item.Find, fileContent);
                }
            }
            Console.WriteLine(" {0} occurence{1}.", total, total > 1 ? "s" : "");
            // With no match in any file the run stops here, before renames are looked at.
            if(total == 0)
                return false; // нечего делать

            Console.Write("4. Analyzing renames... ");
            if(Renames == null || Renames.Count == 0)
            {
                Console.WriteLine("Nothing to do:)");
            }
            else
            {
                foreach (var rename in Renames)
                {

                    if(string.IsNullOrEmpty(rename.Source)
                        || string.IsNullOrEmpty(rename.Destination))
                    {
                        Console.WriteLine("Failed! Check your settings file.");
                        return false;
                    }
                    // Destination is overwritten in place so the new name follows the replacement
                    // terms: with Old→New, a dest of "Old.Web" becomes "New.Web", and
                    // processRenames later moves to this rewritten name.
                    rename.Destination = ReplaceText(rename.Destination);
                    // определяем файл или каталог стоит перед нами
                    var sourceType = Rename.GetElementType(rename.Source);
                    if (sourceType == null)
                    {
                        Console.WriteLine("Failed! Check {0}",rename.Source);
                        return false;
                    }
                    // Only "d" or "f" can reach here, because a null type has already returned
                    // false.
                    switch (sourceType)
                    {
                        case "d":
                            var sourceDir = new DirectoryInfo(rename.Source);
                            // Destination is a name relative to the source's parent folder: source
                            // "src/Old" with dest "New.Web" is checked at "src/New.Web", and an
                            // existing directory there fails the check.
                            if (Directory.Exists(Path.Combine(sourceDir.Parent.FullName,rename.Destination)))
                            {
                                Console.WriteLine("Failed! Check dest dir of  {0}",rename.Destination);
                                return false;
                            }
                            break;
                        case "f":
                            var sourceFile = new FileInfo(rename.Source);
                            // A file is moved beside its source, and an existing file with the
                            // target name fails here, since FileInfo.MoveTo throws when the
                            // destination file exists.
                            if (File.Exists(Path.Combine(sourceFile.Directory.FullName, rename.Destination)))
                            {
                                Console.WriteLine("Failed! Check dest file of  {0}", rename.Destination);
                                return false;
                            }
                            
                            break;
                    }
                }
                Console.WriteLine(" {0} move{1}.", Renames.Count, Renames.Count > 1 ? "s" : "");
            }
            return true;
        }

        // Замена на файлах и копирование
        public bool Process()
        {
            Console.WriteLine("===== Processing ");
            // One try covers all files: an exception stops at that file, files already written
            // keep their new content, and renames are skipped.
            try
            {
                var filesCount = 0;
                foreach (var file in Files)
                {
                    Console.Write("{0}. {1}... ", ++filesCount, file);
                    var replaceCount = 0;
                    // Загрузка файла в память
                    var fileContent = File.ReadAllText(file);
                    foreach (var item in Params)
                    {
                        // Counting happens before each Replace, on content already changed by
                        // earlier pairs, and overlapping matches count separately, so "aa" in
                        // "aaa" adds 2 while only one substitution is made.
                        replaceCount += FindReplace.CountOccurences(item.Find, fileContent);
                        fileContent = fileContent.Replace(item.Find, item.Replace);
                    }
                    // Закачка из памяти в файл
                    File.WriteAllText(file, fileContent);
                    Console.WriteLine("replaced {0} occurence{1}.", replaceCount, replaceCount > 1 ? "s" : "");

                }
            }
            catch(System.Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
            // Renames run only after every file was rewritten, so the paths in Files stay valid
            // while they are being processed even if a rename moves one of them.
            if (!processRenames())
            {
                return false;
            }

            Console.WriteLine("===== Done! ");
            return true;
        }

        /// <summary>
        /// Moves each entry in list order to the Destination that Check rewrote. The first failure
        /// returns false, and moves already done stay in place. Because entries run in order, a
        /// later Source must give its path as it stands after earlier moves, for example inside a
        /// directory already renamed.
        /// </summary>
        private bool processRenames()
        {
            // An empty list has nothing to move, so it succeeds.
            if (Renames == null || Renames.Count == 0)
            {
                return true;
            }

            var renamesCount = 0;
            Console.WriteLine("===== Moving ");
            try
            {
                foreach (var rename in Renames)
                {
                    Console.Write("{0}. {1} to {2}... ", ++renamesCount, rename.Source,rename.Destination);

                    var sourceType = Rename.GetElementType(rename.Source);
                    // A source that vanished since Check gives null and fails the run.
                    switch (sourceType)
                    {
                        case "d":
                            var sourceDir = new DirectoryInfo(rename.Source);
                            // Path.Combine places the new directory name inside the source's
                            // parent folder, so the directory is renamed where it is.
                            sourceDir.MoveTo(Path.Combine(sourceDir.Parent.FullName, rename.Destination));
                            break;
                        case "f":
                            var sourceFile = new FileInfo(rename.Source);
                            sourceFile.MoveTo(Path.Combine(sourceFile.Directory.FullName, rename.Destination));
                            break;
                        default:
                            Console.WriteLine("Failed! Check {0}", rename.Source);
                            return false;
                    }
                    Console.WriteLine("Ok!");
                }
            }
            catch (System.Exception e)
            {
                Console.WriteLine(e.Message);
                return false;
            }
            return true;
        }
    }
}
