/*
 * Holds the single shared Settings instance and one XmlSerializer reused for it, and converts
 * between that type and XML files. Load replaces the shared instance, and any exception while
 * loading or saving is caught and reported only as null or false.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Synero.PrepareProject.Model;

namespace Synero.PrepareProject
{
    public static class SettingsManager
    {
        public static string Filename = "settings.xml";
        // Настройки
        public static Settings Settings = new Settings();
        // Сериализатор
        public static XmlSerializer Serializer = new XmlSerializer(typeof(Settings));

        // Сохранить настройки  
        public static bool Save(string filename)
        {
            return Save(filename, Settings);
        }

        // Сохранить настройки  
        public static bool Save(string filename, Settings settings)
        {
            try
            {
                // FileMode.Create truncates an existing file or creates a new one, so saving
                // replaces the whole file.
                using (var fs = new FileStream(filename, FileMode.Create))
                {
                    Serializer.Serialize(fs, settings);
                    fs.Close();
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        // Загрузить и вернуть настройки из файла
        public static Settings LoadSettings(string filename)
        {
            Settings settings;
            try
            {
                // FileMode.Open needs the file to exist; a missing file or malformed XML ends in
                // the catch and yields null.
                using (var fs = new FileStream(filename, FileMode.Open))
                {
                    settings = (Settings)Serializer.Deserialize(fs);
                    // The path is kept so Statistics can show it.
                    settings.Filename = filename;
                }
            }
            catch (Exception)
            {
                return null;
            }

            return settings;
        }

        // Загрузить настройки
        public static bool Load(string filename)
        {
            // On failure Settings stays null rather than the previous instance, so callers must
            // check the result before touching Settings.
            Settings = null;
            Settings = LoadSettings(filename);
            return Settings != null;
        }
    }
}
