/*
 * Exercises loading, checking, processing and saving of project settings against real files in a
 * temporary folder. The constructor builds a small tree, and Dispose deletes it. The Load helper
 * writes a settings.xml that points at that tree and reads it through the static SettingsManager.
 * Tests then change the returned Settings and call Check, or Check followed by Process, and
 * inspect the disk. The save test builds Settings directly and reads it back with LoadSettings.
 */
using System;
using System.IO;
using Synero.PrepareProject.Model;
using Xunit;

// SettingsManager.Settings is static, so no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Synero.PrepareProject.Tests
{
    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own GUID-named folder
        /// and cannot see files another test renamed.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public SettingsTests()
        {
            // Both files contain the text "App", and the folder is also named App, so the baseline
            // has one occurrence for the terms and a file and a folder for the renames.
            Directory.CreateDirectory(Path.Combine(dir, "App"));
            File.WriteAllText(Path.Combine(dir, "App.cs"), "class App {}");
            File.WriteAllText(Path.Combine(dir, "App", "Util.cs"), "// uses App");
        }

        public void Dispose()
        {
            // The recursive delete also removes whatever Process created, such as MyApp.cs and the
            // MyApp folder.
            Directory.Delete(dir, true);
        }

        private string Item(string name)
        {
            return Path.Combine(dir, name);
        }

        // Writes settings.xml for the two files, two terms and two renames, and loads it as Program does.
        private Settings Load()
        {
            var file = Item("settings.xml");
            // The second term only matches after the first has run. For example, "class App {}"
            // becomes "class MyApp {}" and then "sealed class MyApp {}", so the order of cmd
            // elements matters.
            File.WriteAllText(file, $@"<settings>
  <files><string>{Item("App.cs")}</string><string>{Item("App/Util.cs")}</string></files>
  <replace><cmd find=""App"" replace=""MyApp"" /><cmd find=""class MyApp"" replace=""sealed class MyApp"" /></replace>
  <rename><move src=""{Item("App.cs")}"" dest=""App.cs"" /><move src=""{Item("App")}"" dest=""App"" /></rename>
</settings>");
            // Asserting here makes a failed load stop the test at once, rather than letting it go
            // on with whatever Settings the static field held.
            Assert.True(SettingsManager.Load(file));
            return SettingsManager.Settings;
        }

        [Fact]
        public void LoadReadsTheFileAndStatisticsCountsIt()
        {
            var statistics = Load().Statistics;

            Assert.Contains("Reading settings.xml", statistics);
            // The extra spaces match the column padding in the Statistics text.
            Assert.Contains("Total terms:   2", statistics);
            Assert.Contains("Total files:   2", statistics);
            Assert.Contains("Total renames: 2", statistics);
        }

        [Fact]
        public void LoadFailsOnMissingOrMalformedFile()
        {
            // A missing path and truncated XML must both make Load return false rather than throw.
            Assert.False(SettingsManager.Load(Item("missing.xml")));

            File.WriteAllText(Item("bad.xml"), "<settings><files>");
            Assert.False(SettingsManager.Load(Item("bad.xml")));
        }

        [Fact]
        public void CheckPassesOnGoodInputWithRenames()
        {
            Assert.True(Load().Check());
        }

        [Theory]
        [InlineData("no terms")]
        [InlineData("no files")]
        [InlineData("missing file")]
        [InlineData("no occurrence")]
        [InlineData("empty source")]
        [InlineData("empty destination")]
        [InlineData("missing source")]
        [InlineData("destination file exists")]
        [InlineData("destination folder exists")]
        public void CheckFailsOnBadInput(string fault)
        {
            var settings = Load();
            // Each case breaks exactly one thing in a baseline that otherwise passes Check.
            switch (fault)
            {
                case "no terms": settings.Params.Clear(); break;
                case "no files": settings.Files.Clear(); break;
                case "missing file": settings.Files.Add(Item("Missing.cs")); break;
                case "no occurrence":
                    // The renames are cleared so that only the occurrence rule can fail: neither
                    // file contains "Missing".
                    settings.Renames.Clear();
                    settings.Params.ForEach(term => term.Find = "Missing");
                    break;
                case "empty source": settings.Renames[0].Source = ""; break;
                case "empty destination": settings.Renames[0].Destination = ""; break;
                case "missing source": settings.Renames[0].Source = Item("Missing.cs"); break;
                // With App to MyApp applied, the rename of App.cs would land on this file, which
                // already exists.
                case "destination file exists": File.WriteAllText(Item("MyApp.cs"), ""); break;
                case "destination folder exists": Directory.CreateDirectory(Item("MyApp")); break;
            }

            Assert.False(settings.Check());
        }

        [Fact]
        public void ProcessReplacesTheTermsInOrderInEveryFile()
        {
            var settings = Load();
            // Clearing the renames keeps App.cs and App/Util.cs at the paths read back below.
            settings.Renames.Clear();

            Assert.True(settings.Check());
            Assert.True(settings.Process());

            Assert.Equal("sealed class MyApp {}", File.ReadAllText(Item("App.cs")));
            Assert.Equal("// uses MyApp", File.ReadAllText(Item("App/Util.cs")));
        }

        [Fact]
        public void ProcessMovesFilesAndFoldersUnderTheReplacedName()
        {
            var settings = Load();

            Assert.True(settings.Check());
            Assert.True(settings.Process());

            Assert.True(File.Exists(Item("MyApp.cs")));
            Assert.True(Directory.Exists(Item("MyApp")));
            Assert.False(File.Exists(Item("App.cs")));
            Assert.False(Directory.Exists(Item("App")));
        }

        [Fact]
        public void SaveWritesXmlThatLoadsBack()
        {
            // These are relative paths that are never checked, because only Save and LoadSettings
            // run.
            var settings = new Settings();
            settings.Files.Add("App.cs");
            settings.Params.Add(new FindReplace { Find = "App", Replace = "MyApp" });
            settings.Renames.Add(new Rename { Source = "App", Destination = "Lib" });

            Assert.True(SettingsManager.Save(Item("saved.xml"), settings));
            var loaded = SettingsManager.LoadSettings(Item("saved.xml"));

            Assert.Equal(new[] { "App.cs" }, loaded.Files);
            Assert.Equal(("App", "MyApp"), (loaded.Params[0].Find, loaded.Params[0].Replace));
            Assert.Equal(("App", "Lib"), (loaded.Renames[0].Source, loaded.Renames[0].Destination));
            // These checks ensure the round trip neither duplicates nor adds entries.
            Assert.Single(loaded.Params);
            Assert.Single(loaded.Renames);
        }
    }
}
