/*
 * End-to-end tests that start the uninstaller's shredder and the driver installer as separate
 * processes under Mono and check what they leave in a temporary tree. Run sets MONO_IOMAP plus one
 * variable that points the tool at that tree, XDG_DATA_HOME or windir, and returns the whole
 * standard output after exit. The first driver installer test reuses it from UninstallerTests. The
 * exit code test starts its process itself, because it needs the exit code rather than the output.
 * Each test makes its own uniquely named directory under the temp path and deletes it recursively
 * at the end.
 */
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace BelnoZo.Tests
{
    public class UninstallerTests
    {
        // The tools are run as the programs they are, under Mono; MONO_IOMAP maps their "\\"-joined paths.
        internal static string Run(string exe, string env, string value, params string[] args)
        {
            // Only the executable path is quoted; the arguments are joined with single spaces, so
            // none of them may contain a space.
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args))
            { UseShellExecute = false, RedirectStandardOutput = true };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables[env] = value;
            using (var p = Process.Start(start))
            {
                // Output is read to the end before WaitForExit, so a full output pipe cannot block
                // the child while the test waits for it.
                var output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        static string Shredder => Path.Combine(AppContext.BaseDirectory, "Uninstaller.Shredder.exe");

        /// <summary>
        /// Builds the tree so that App/Archives and the contents of App/Data should go, App/Keep
        /// and images/other.jpg should stay, and images/listed.jpg is the file the database will
        /// name.
        /// </summary>
        static string NewAppData()
        {
            var root = Path.Combine(Path.GetTempPath(), "shred-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "App", "Archives", "a"));
            Directory.CreateDirectory(Path.Combine(root, "App", "Data", "img"));
            Directory.CreateDirectory(Path.Combine(root, "App", "Keep"));
            Directory.CreateDirectory(Path.Combine(root, "images"));
            File.WriteAllText(Path.Combine(root, "App", "Data", "img", "1.png"), "x");
            File.WriteAllText(Path.Combine(root, "images", "listed.jpg"), "x");
            File.WriteAllText(Path.Combine(root, "images", "other.jpg"), "x");
            return root;
        }

        [Fact]
        public void DestroyRemovesArchivesListedImagesAndDataContentOnly()
        {
            var root = NewAppData();
            // The database lies inside App, the folder named on the shredder's command line.
            using (var db = new SQLiteConnection("Data Source=" + Path.Combine(root, "App", "client.db")))
            {
                db.Open();
                // Besides the listed image, a null and an empty DataPath are stored, so the
                // shredder must pass over rows without a usable path and still delete the listed
                // one.
                new SQLiteCommand("create table LocalReplica(DataPath text); insert into LocalReplica values (@p), (null), ('');", db)
                { Parameters = { new SQLiteParameter("@p", Path.Combine(root, "images", "listed.jpg")) } }.ExecuteNonQuery();
            }

            // The mode, the application folder and the database file name are given, all resolved
            // under XDG_DATA_HOME.
            Run(Shredder, "XDG_DATA_HOME", root, "/destroy", "App", "client.db");

            Assert.False(Directory.Exists(Path.Combine(root, "App", "Archives")));
            Assert.False(File.Exists(Path.Combine(root, "images", "listed.jpg")));
            // Data itself must remain but be emptied, while Archives goes entirely.
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(root, "App", "Data")));
            Assert.True(File.Exists(Path.Combine(root, "images", "other.jpg")));
            Assert.True(Directory.Exists(Path.Combine(root, "App", "Keep")));
            Directory.Delete(root, true);
        }

        [Fact]
        public void WrongArgumentCountPrintsUsageAndDeletesNothing()
        {
            var root = NewAppData();

            // One argument fewer than the destroy run above.
            var output = Run(Shredder, "XDG_DATA_HOME", root, "/destroy", "App");

            // The usage text is the whole output and Archives still exists, so the argument count
            // is checked before anything is deleted.
            Assert.Equal("Incorrect usage!", output.Trim());
            Assert.True(Directory.Exists(Path.Combine(root, "App", "Archives")));
            Directory.Delete(root, true);
        }
    }

    public class InstallSolFSTests
    {
        [Fact]
        public void InstallAsksOnlyForDriversThatDifferFromTheInstalledCopies()
        {
            // A copy of the installer with its driver files beside it; the SolFS v4 pair is already installed under %windir%.
            var dir = Path.Combine(Path.GetTempPath(), "solfs-" + Guid.NewGuid().ToString("N"));
            var drivers = Path.Combine(dir, "windir", "system32", "drivers");
            Directory.CreateDirectory(drivers);
            foreach (var f in new[] { "InstallSolFS.exe", "InstallSolFSV5.dll", "SolFS.dll", "CallbackFilter.dll" })
                File.Copy(Path.Combine(AppContext.BaseDirectory, f), Path.Combine(dir, f));
            foreach (var f in new[] { "soldisk.sys", "solfs.sys", "cbfltfs4.sys" })
                File.Copy(Path.Combine(dir, "SolFS.dll"), Path.Combine(dir, f));
            File.WriteAllText(Path.Combine(dir, "solfs.cab"), "cab");
            // Only soldisk.sys and solfs.sys are installed, and each pair gets the same content
            // and the same fixed write time, so they match exactly; cbfltfs4.sys and the cab have
            // no installed copy.
            foreach (var f in new[] { "soldisk.sys", "solfs.sys" })
            {
                File.Copy(Path.Combine(dir, f), Path.Combine(drivers, f));
                foreach (var copy in new[] { Path.Combine(dir, f), Path.Combine(drivers, f) })
                    File.SetLastWriteTimeUtc(copy, new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            }

            // The output must report no change for the matching pair and still name the cab and
            // the filter driver, which have no installed copy.
            var output = UninstallerTests.Run(Path.Combine(dir, "InstallSolFS.exe"), "windir", Path.Combine(dir, "windir"), "/i", "Brand");

            Assert.Contains("No change required", output);
            Assert.Contains("solfs.cab as Brand-solfs-5", output);
            Assert.Contains("cbfltfs4.sys as DorneVio", output);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void AnInstallTheDriversRefuseEndsWithExitCodeOne()
        {
            // The driver stand-ins refuse every install, as a system without the rights would.
            var dir = Path.Combine(Path.GetTempPath(), "solfs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "windir"));
            foreach (var f in new[] { "InstallSolFS.exe", "InstallSolFSV5.dll", "SolFS.dll", "CallbackFilter.dll" })
                File.Copy(Path.Combine(AppContext.BaseDirectory, f), Path.Combine(dir, f));
            // Every driver file holds only its own name as text, and nothing is installed under
            // windir.
            foreach (var f in new[] { "soldisk.sys", "solfs.sys", "cbfltfs4.sys", "solfs.cab" })
                File.WriteAllText(Path.Combine(dir, f), f);

            // Output is not redirected here, since only the exit code is checked.
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "InstallSolFS.exe") + "\" /i") { UseShellExecute = false };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["windir"] = Path.Combine(dir, "windir");
            using (var p = Process.Start(start))
            {
                p.WaitForExit();
                Assert.Equal(1, p.ExitCode);
            }
            Directory.Delete(dir, true);
        }
    }
}
