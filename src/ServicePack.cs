/*
 * Replaces an installed application's RAMVMain.exe with a copy embedded in this assembly. When the
 * form loads, it reads the install folder and version from the registry into three fields. The
 * button handler uses those fields to check that the version is 6.00 to 6.04, to stop if the
 * current exe looks already patched, and to offer to kill running instances. It then keeps the
 * exe, manifest and config under RAMVMainOrg names and writes the embedded resource in the exe's
 * place. If copying the manifest or config, or writing the new exe, fails, the steps already taken
 * are undone before an error is shown; success is appended to a log under the install folder.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using System.Reflection;
using System.Diagnostics;

namespace RPSServicePack
{
    public partial class ServicePack : Form
    {
        /// <summary>
        /// Set once by ServicePack_Load; an empty string means the registry lookup found nothing,
        /// and the click handler relies on that.
        /// </summary>
        string RPSInstalledPath = "";
        /// <summary>
        /// Folder that holds RAMVMain.exe, derived from the install path, so an install path of
        /// C:\App gives C:\App\RAMV\Bin.
        /// </summary>
        string RPSRAMVPath = "";
        /// <summary>
        /// Raw registry string later parsed by System.Version; it stays empty when the key or value
        /// is absent, which the click handler reports as not installed.
        /// </summary>
        string RPSVersion = "";

        public ServicePack()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Runs once when the form loads and only fills the fields and the version label; no file
        /// is touched here.
        /// </summary>
        private void ServicePack_Load(object sender, EventArgs e)
        {

            try
            {
                RegistryKey registryinformation = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Ixdalin\\RPS\\Setup", false);

                // The second registry path is tried only when the first key is absent.
                if (registryinformation == null)
                    registryinformation = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Wow6432Node\\Ixdalin\\RPS\\Setup", false);

                if (registryinformation != null)
                {
                    // GetValue returns null for a missing value, so ToString throws and the empty
                    // catch below leaves the remaining fields at whatever was set before the
                    // throw.
                    RPSInstalledPath = registryinformation.GetValue("RPSPath").ToString();
                    RPSRAMVPath = RPSInstalledPath + "\\RAMV\\Bin";
                    RPSVersion = registryinformation.GetValue("VERSION").ToString();
                    registryinformation.Close();
                }
                // The label keeps its designer text of "No RPS installed" when no version was
                // read.
                if (!string.IsNullOrEmpty(RPSVersion)) 
                    lblRPSVER.Text = RPSVersion;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The checks run in order: installed, version range, exe present and of the expected size,
        /// nothing running. Only then do the file changes start, with the exe moved aside, the
        /// manifest and config copied, and the new exe written. Every exit path closes the form, so
        /// the handler runs at most once per launch.
        /// </summary>
        private void btnservicepack_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrEmpty(RPSVersion))
                {
                    // Each message box is owned by a new TopMost form so that it shows above other
                    // windows.
                    MessageBox.Show(new Form() { TopMost = true }, "RPS application is not installed on this PC.", "RPS 6.00 - 6.04 Service Pack", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.Close();
                    return;
                }

                // Version needs at least major and minor parts, so a registry value such as "6"
                // throws here and falls to the outer catch.
                Version currentVersion = new Version(RPSVersion);
                

                // Rejects majors other than 6 and any 6.x with minor 5 or more. "6.04" parses to
                // Minor 4 and passes.
                if (currentVersion.Major != 6)
                {
                    MessageBox.Show(new Form() { TopMost = true }, "Service Pack does not support this version of RPS and will not be installed.", "RPS 6.00 - 6.04 Service Pack", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.Close();
                    return;
                }
                if (currentVersion.Major == 6 && currentVersion.Minor >= 5)
                {
                    MessageBox.Show(new Form() { TopMost = true }, "Service Pack does not support this version of RPS and will not be installed.", "RPS 6.00 - 6.04 Service Pack", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.Close();
                    return;
                }
                try
                {
                    if (System.IO.File.Exists(RPSRAMVPath + "\\RAMVMain.exe"))
                    {
                        long filesize = new System.IO.FileInfo(RPSRAMVPath + "\\RAMVMain.exe").Length;
                        if (filesize == 0)
                        {
                            MessageBox.Show(new Form() { TopMost = true }, "Problem occurred while installing Service Pack. If problem persist contact Technical Support", "RPS 6.00 - 6.04 Service Pack", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            this.Close();
                            return;
                        }
                        // Integer division in KiB: 500,000 bytes gives 488, which is below 600 and
                        // is treated as already installed, while 614,400 bytes gives exactly 600
                        // and proceeds.
                        if (filesize / 1024 < 600)
                        {
                            MessageBox.Show(new Form() { TopMost = true }, "RPS 6.00 - 6.04 Service Pack already installed", "RPS 6.00 - 6.04 Service Pack", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            this.Close();
                            return;
                        }
                    }
                    else
                    {
                        MessageBox.Show(new Form() { TopMost = true }, "Problem occurred while installing Service Pack. If problem persist contact Technical Support", "RPS 6.00 - 6.04 Service Pack", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        this.Close();
                        return;
                    }
                }
                catch
                {
                    MessageBox.Show(new Form() { TopMost = true }, "Problem occurred while installing Service Pack. If problem persist contact Technical Support", "RPS 6.00 - 6.04 Service Pack", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.Close();
                    return;
                }

                // Matches process names without the .exe extension, so any running RAMVMain.exe is
                // found.
                Process[] RAMVProcess = Process.GetProcessesByName("RAMVMain");
                if (RAMVProcess.Length >= 1)
                {
                    DialogResult result = MessageBox.Show(new Form() { TopMost = true }, "RPS is running. Select Yes to shutdown RPS \nand continue Service Pack installation.\nSelect No to cancel installation.", "RPS 6.00 - 6.04 Service Pack", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
                    {
                        foreach (Process pro in RAMVProcess)
                        {
                            try
                            {
                                pro.Kill();
                                // Waiting for exit frees the exe file, which the File.Move below
                                // needs.
                                pro.WaitForExit();
                            }
                            catch
                            {
                                MessageBox.Show(new Form() { TopMost = true }, "Failed to close RPS. Please shutdown RPS manually and try installing Service Pack again.", "RPS 6.00 - 6.04 Service Pack", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                this.Close();
                                return;
                            }
                        }
                        // Processes named RPS are killed only after the user chose Yes because
                        // RAMVMain was running; this loop has no inner catch, so a failure here
                        // goes to the outer catch.
                        Process[] RPSProcess = Process.GetProcessesByName("RPS");
                        foreach (Process pro in RPSProcess)
                        {
                            pro.Kill();
                        }                        
                    }
                    else
                    {
                        this.Close();
                        return;
                    }
                }

                string RAMVMain_original = RPSRAMVPath + "\\RAMVMain.exe";
                string RAMVMain_new = RPSRAMVPath + "\\RAMVMainOrg.exe";

                string RAMVMainManifest_original = RPSRAMVPath + "\\RAMVMain.exe.manifest";
                string RAMVMainManifest_new = RPSRAMVPath + "\\RAMVMainOrg.exe.manifest";

                string RAMVMainConfig_original = RPSRAMVPath + "\\RAMVMain.exe.config";
                string RAMVMainConfig_new = RPSRAMVPath + "\\RAMVMainOrg.exe.config";

                // File.Move and File.Copy without overwrite throw when the target exists, so a
                // leftover RAMVMainOrg file is removed first, but only while the original it would
                // be rebuilt from is still there.
                if (System.IO.File.Exists(RAMVMain_new) && System.IO.File.Exists(RAMVMain_original))
                    System.IO.File.Delete(RAMVMain_new);

                if (System.IO.File.Exists(RAMVMainManifest_new) && System.IO.File.Exists(RAMVMainManifest_original))
                    System.IO.File.Delete(RAMVMainManifest_new);

                if (System.IO.File.Exists(RAMVMainConfig_new) && System.IO.File.Exists(RAMVMainConfig_original))
                    System.IO.File.Delete(RAMVMainConfig_new);

                try
                {
                    // The exe is moved rather than copied, which frees its name for the
                    // FileMode.CreateNew stream below.
                    System.IO.File.Move(RAMVMain_original, RAMVMain_new);
                }
                catch
                {
                    MessageBox.Show(new Form() { TopMost = true }, "Problem occurred while installing Service Pack. If problem persist contact Technical Support", "RPS 6.00 - 6.04 Service Pack", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.Close();
                    return;
                }

                try
                {
                    if (System.IO.File.Exists(RAMVMainManifest_original))
                    {
                        System.IO.File.Copy(RAMVMainManifest_original, RAMVMainManifest_new);
                    }
                    else
                    {
                        // Thrown on purpose so that a missing manifest goes through the same
                        // rollback as a failed copy.
                        throw new Exception();
                    }
                }
                catch
                {
                    // Undoes the only change made so far, the rename of the exe.
                    System.IO.File.Move(RAMVMain_new, RAMVMain_original);
                    MessageBox.Show(new Form() { TopMost = true }, "Problem occurred while installing Service Pack. If problem persist contact Technical Support", "RPS 6.00 - 6.04 Service Pack", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.Close();
                    return;

                }
                try
                {
                    if (System.IO.File.Exists(RAMVMainConfig_original))
                    {
                        System.IO.File.Copy(RAMVMainConfig_original, RAMVMainConfig_new);
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                catch
                {
                    // Rolls back the exe rename and the manifest copy; no config copy exists yet
                    // at this point.
                    System.IO.File.Move(RAMVMain_new, RAMVMain_original);
                    System.IO.File.Delete(RAMVMainManifest_new);
                    MessageBox.Show(new Form() { TopMost = true }, "Problem occurred while installing Service Pack. If problem persist contact Technical Support", "RPS 6.00 - 6.04 Service Pack", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.Close();
                    return;
                }

                // CreateNew fails if a RAMVMain.exe already exists; it should not, because the
                // original was moved away above.
                FileStream wstream = new FileStream(RPSRAMVPath + "\\RAMVMain.exe", FileMode.CreateNew);

                try
                {
                    // GetManifestResourceStream returns null if the resource name does not match,
                    // which makes the next line throw and triggers the rollback.
                    Stream myStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("RPSServicePack.RAMVMain.exe");
                    // Copies exactly Length bytes, one at a time, from the embedded resource into
                    // the new exe.
                    for (int i = 0; i < myStream.Length; i++)
                        wstream.WriteByte((byte)myStream.ReadByte());

                    wstream.Close();
                    // The written file is measured again after closing, and an empty result is
                    // treated as a failed write.
                    long filesize = new System.IO.FileInfo(RPSRAMVPath + "\\RAMVMain.exe").Length;
                    if (filesize == 0)
                    {
                        throw new Exception();
                    }
                }
                catch
                {
                    // Full rollback: the partly written exe is deleted, the moved original takes
                    // its name back, and both Org copies are removed.
                    if (wstream != null)
                        wstream.Close();
                    if (System.IO.File.Exists(RAMVMain_original))
                        System.IO.File.Delete(RAMVMain_original);
                    if (System.IO.File.Exists(RAMVMain_new))
                        System.IO.File.Move(RAMVMain_new, RAMVMain_original);
                    if (System.IO.File.Exists(RAMVMainManifest_new))
                        System.IO.File.Delete(RAMVMainManifest_new);
                    if (System.IO.File.Exists(RAMVMainConfig_new))
                        System.IO.File.Delete(RAMVMainConfig_new);
                    MessageBox.Show(new Form() { TopMost = true }, "Problem occurred while installing Service Pack. If problem persist contact Technical Support", "RPS 6.00 - 6.04 Service Pack", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.Close();
                    return;
                }
                MessageBox.Show(new Form() { TopMost = true }, "Service Pack installed successfully", "RPS 6.00 - 6.04 Service Pack", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // The entry goes to Logs\RPSInstallation.Log under the install folder; it starts
                // with a blank line and holds the local time in the current culture's format and
                // this assembly's product version.
                string path = RPSInstalledPath + "\\Logs";
                string log = Environment.NewLine;
                log = log + DateTime.Now.ToString() + " : RPS Single Instance Service Pack V" + Application.ProductVersion + " :Installed Successfully.";
                log = log + Environment.NewLine + "Note: RPS application repair and upgrade will remove the single instance service pack but log information will not be added.";
                log = log + Environment.NewLine;
                // AppendAllText creates the log file if it is absent, and the Logs folder is made
                // first if it is missing.
                Directory.CreateDirectory(path);
                File.AppendAllText(path + "\\RPSInstallation.Log", log);
                this.Close();
                
            }
            catch
            {
                // Catches anything not handled by an inner block, such as a version string that
                // cannot be parsed, a failed CreateNew, a failed kill of an RPS process, or an
                // error while writing the log after the success message.
                MessageBox.Show(new Form() { TopMost = true }, "Problem occurred while installing Service Pack. If problem persist contact Technical Support", "RPS 6.00 - 6.04 Service Pack", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
            }

        }

    }
}
