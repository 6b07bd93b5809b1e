/*
 * Drives the ServicePack form end to end against a private registry store and a throwaway
 * installation folder. Each test writes the setup key with Register and shapes the Bin folder. It
 * then calls Run, which shows the form under Application.Run and uses a timer to press the install
 * button and answer message boxes, recording their texts in messages. Results are checked through
 * those texts, the version label, and Snapshot listings taken before and after. The fixture setup
 * must redirect the registry before any test touches it, and NewInstallationFolder resets the key,
 * folder and messages before each test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using NUnit.Framework;

namespace RPSServicePack.Tests
{
    [TestFixture]
    public class ServicePackTests
    {
        const string SetupKey = "SOFTWARE\\Ixdalin\\RPS\\Setup";
        const string Problem = "Problem occurred while installing Service Pack. If problem persist contact Technical Support";
        const string Unsupported = "Service Pack does not support this version of RPS and will not be installed.";
        const string AlreadyInstalled = "RPS 6.00 - 6.04 Service Pack already installed";
        const string Installed = "Service Pack installed successfully";
        const string Running = "RPS is running. Select Yes to shutdown RPS \nand continue Service Pack installation.\nSelect No to cancel installation.";

        /// <summary>
        /// Root of the current test's installation folder, replaced by NewInstallationFolder before
        /// each test and deleted after it.
        /// </summary>
        string rps;
        List<string> messages;

        [TestFixtureSetUp]
        public void UseOwnRegistryStore()
        {
            // Registry.LocalMachine then lives in a folder of the test run, never in the machine's store.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", NewFolder());
        }

        /// <summary>
        /// No registry key, and an installation folder as the application leaves it: RAMVMain.exe of
        /// 700 KB with its manifest and config, and an empty Logs folder.
        /// </summary>
        [SetUp]
        public void NewInstallationFolder()
        {
            // The registry store lasts for the whole fixture, so keys from an earlier test are
            // removed here; false means no exception when SOFTWARE does not exist yet.
            Registry.LocalMachine.DeleteSubKeyTree("SOFTWARE", false);
            rps = NewFolder();
            Directory.CreateDirectory(Bin(""));
            Directory.CreateDirectory(Path.Combine(rps, "Logs"));
            // A zero-filled file of 700 KB, large enough that the form treats the service pack as
            // not yet installed.
            File.WriteAllBytes(Bin("RAMVMain.exe"), new byte[700 * 1024]);
            File.WriteAllText(Bin("RAMVMain.exe.manifest"), "manifest");
            File.WriteAllText(Bin("RAMVMain.exe.config"), "config");
            messages = new List<string>();
        }

        [TearDown]
        public void RemoveInstallationFolder()
        {
            Directory.Delete(rps, true);
        }

        /// <summary>
        /// The same values under either key path must produce the same version label.
        /// </summary>
        [TestCase(SetupKey)]
        [TestCase("SOFTWARE\\Wow6432Node\\Ixdalin\\RPS\\Setup")]
        public void ShowsTheInstalledVersion(string key)
        {
            Register(key, "6.02");
            Assert.AreEqual("6.02", Run(false));
        }

        [Test]
        public void InstallsTheBundledExecutableOnce()
        {
            Register(SetupKey, "6.04");
            Run(true);

            Assert.AreEqual(new[] { Installed }, messages);
            Assert.AreEqual(700 * 1024, new FileInfo(Bin("RAMVMainOrg.exe")).Length);
            Assert.AreEqual("manifest", File.ReadAllText(Bin("RAMVMainOrg.exe.manifest")));
            Assert.AreEqual("config", File.ReadAllText(Bin("RAMVMainOrg.exe.config")));
            using (var bundled = new StreamReader(typeof(ServicePack).Assembly.GetManifestResourceStream("RPSServicePack.RAMVMain.exe")))
                Assert.AreEqual(bundled.ReadToEnd(), File.ReadAllText(Bin("RAMVMain.exe")));
            // The second line of the log must end with the assembly version taken from
            // AssemblyInfo.
            StringAssert.EndsWith(" : RPS Single Instance Service Pack V" + typeof(ServicePack).Assembly.GetName().Version + " :Installed Successfully.",
                File.ReadAllLines(Path.Combine(rps, "Logs", "RPSInstallation.Log"))[1]);

            // A second run over the now-replaced executable must stop with the already-installed
            // message instead of backing up again.
            Run(true);
            Assert.AreEqual(new[] { Installed, AlreadyInstalled }, messages);
        }

        [Test]
        public void ClosesTheRunningApplicationOnYes()
        {
            Register(SetupKey, "6.00");
            // Both processes are named copies of sleep that would run for 60 seconds unless the
            // form ends them.
            Process ramv = Start("RAMVMain"), rpsProcess = Start("RPS");
            Run(true, DialogResult.Yes);

            Assert.AreEqual(new[] { Running, Installed }, messages);
            // Each process gets up to 5 seconds to exit after the Yes answer.
            Assert.IsTrue(ramv.WaitForExit(5000) && rpsProcess.WaitForExit(5000));
            Assert.IsTrue(File.Exists(Bin("RAMVMainOrg.exe")));
        }

        [Test]
        public void LeavesEverythingOnNo()
        {
            Register(SetupKey, "6.00");
            Process ramv = Start("RAMVMain");
            // Taken after the process starts, so only changes made by the form can differ.
            string[] before = Snapshot();
            try
            {
                Run(true, DialogResult.No);

                Assert.AreEqual(new[] { Running }, messages);
                Assert.AreEqual(before, Snapshot());
                Assert.IsFalse(ramv.HasExited);
            }
            finally
            {
                // The sleep copy is still running here, so it is killed even when an assertion
                // fails.
                ramv.Kill();
            }
        }

        /// <summary>
        /// A size of -1 removes RAMVMain.exe; 614,399 bytes is the largest size that counts as
        /// already installed.
        /// </summary>
        [TestCase(null, 700 * 1024, "RPS application is not installed on this PC.")]
        [TestCase("5.99", 700 * 1024, Unsupported)]
        [TestCase("6.05", 700 * 1024, Unsupported)]
        [TestCase("7.00", 700 * 1024, Unsupported)]
        [TestCase("6", 700 * 1024, Problem)]
        [TestCase("6.00", -1, Problem)]
        [TestCase("6.00", 0, Problem)]
        [TestCase("6.00", 614399, AlreadyInstalled)]
        public void RefusesWithoutTouchingAFile(string version, int size, string message)
        {
            if (version != null)
                Register(SetupKey, version);
            // The executable is always deleted first, so a size of -1 leaves it absent and any
            // other size recreates it zero-filled.
            File.Delete(Bin("RAMVMain.exe"));
            if (size >= 0)
                File.WriteAllBytes(Bin("RAMVMain.exe"), new byte[size]);
            string[] before = Snapshot();

            // With no setup key, the label shows "No RPS installed" instead of a version.
            Assert.AreEqual(version ?? "No RPS installed", Run(true));
            Assert.AreEqual(new[] { message }, messages);
            Assert.AreEqual(before, Snapshot());
        }

        [TestCase("RAMVMain.exe.manifest")]
        [TestCase("RAMVMain.exe.config")]
        public void RollsBackWhenABackupFails(string missing)
        {
            Register(SetupKey, "6.03");
            // With one backup source gone, the install fails partway; the equal snapshot shows
            // that no RAMVMainOrg file or changed executable remains.
            File.Delete(Bin(missing));
            string[] before = Snapshot();
            Run(true);

            Assert.AreEqual(new[] { Problem }, messages);
            Assert.AreEqual(before, Snapshot());
        }

        /// <summary>
        /// Runs the real form as Program.Main does. The first tick reads the version label, then
        /// clicks the button or closes the window; each tick notes the text of every new message
        /// box and answers it. Returns the version label's text.
        /// </summary>
        string Run(bool click, DialogResult answer = DialogResult.OK)
        {
            var form = new ServicePack();
            // A Windows Forms timer, so each tick runs on the form's thread inside
            // Application.Run.
            var timer = new Timer { Interval = 100 };
            string version = null;
            int ticks = 0;
            timer.Tick += delegate
            {
                if (++ticks == 1)
                {
                    version = form.Controls["lblRPSVER"].Text;
                    // BeginInvoke queues the click, so this tick handler returns first and later
                    // ticks can answer the boxes the click opens.
                    if (click)
                        form.BeginInvoke((MethodInvoker)((Button)form.Controls["btnservicepack"]).PerformClick);
                    else
                        form.Close();
                }
                // At 100 ms per tick this closes a form that is still open after about 10 seconds;
                // ticks then equals 100 and the Assert.Less below fails.
                if (ticks == 100)
                    form.Close();
                // Only boxes still without a DialogResult are taken, so each box is recorded once;
                // ToList finishes the enumeration before any box is answered.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && f.DialogResult == DialogResult.None).ToList())
                {
                    // The box text is read from its private msgbox_text field by reflection, then
                    // setting DialogResult closes the box with the given answer.
                    messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.DialogResult = answer;
                }
            };
            timer.Start();
            Application.Run(form);
            timer.Dispose();
            Assert.Less(ticks, 100, "the window stayed open");
            return version;
        }

        void Register(string key, string version)
        {
            using (RegistryKey setup = Registry.LocalMachine.CreateSubKey(key))
            {
                // The path and version are read back by the form from these two values.
                setup.SetValue("RPSPath", rps);
                setup.SetValue("VERSION", version);
            }
        }

        /// <summary>A copy of sleep under the given name is a running process of that name.</summary>
        Process Start(string name)
        {
            string exe = Path.Combine(rps, name);
            // Fails if a file of that name already exists, so each name can be started only once
            // per test.
            File.Copy("/bin/sleep", exe);
            return Process.Start(exe, "60");
        }

        string Bin(string file)
        {
            return Path.Combine(rps, "RAMV", "Bin", file);
        }

        string[] Snapshot()
        {
            // Every file with its size, so added, removed or resized files make two snapshots
            // differ; a change of content that keeps the size does not.
            return Directory.GetFiles(rps, "*", SearchOption.AllDirectories).Select(f => f + " " + new FileInfo(f).Length).ToArray();
        }

        static string NewFolder()
        {
            // A new GUID name gives each call its own empty folder under the temporary directory.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
