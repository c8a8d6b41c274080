/*
 * xUnit tests for Form1 seed the Messenger service key under HKLM with a Start value and a Status
 * value, then open the form. They read its labels and button by control name, and after clicks
 * they read the registry again. This checks both what the form shows and what its button writes
 * back.
 */
namespace Messenger_FREEdom
{
	using System.Windows.Forms;
	using Microsoft.Win32;
	using Xunit;

	// One class: the tests share the registry under MONO_REGISTRY_PATH, so they run one after another.
	public class Form1Tests
	{
		private const string Key = "SYSTEM\\CurrentControlSet\\Services\\Messenger";

		/// <summary>
		/// Both values must be written before the form is built, because the assertions expect the
		/// labels to match them at once. CreateSubKey also recreates the key if the missing-service
		/// test has deleted it.
		/// </summary>
		private static Form1 Open(int start, string status) {
			RegistryKey key = Registry.LocalMachine.CreateSubKey(Key);
			key.SetValue("Start", start);
			key.SetValue("Status", status);
			Form1 form = new Form1();
			form.Show();
			return form;
		}

		private static Control Find(Form form, string name) {
			// Searches nested controls too and takes the first match. A wrong name throws an index
			// exception rather than failing an assertion.
			return form.Controls.Find(name, true)[0];
		}

		private static void AssertShows(Form form, string status, string startup, string button) {
			Assert.Equal(status, Find(form, "lblStatus").Text);
			Assert.Equal(startup, Find(form, "lblStartup").Text);
			Assert.Equal(button, Find(form, "Button1").Text);
		}

		[Fact]
		public void ShowsARunningAutomaticServiceAtStart() {
			using (Form1 form = Open(2, "Running")) {
				AssertShows(form, "Running", "Automatic", "&Disable");
			}
		}

		/// <summary>
		/// Per the data, Start 1 and 2 both read Automatic, 3 reads Manual and 4 reads Disabled.
		/// Only Disabled turns the button to &amp;Enable, and Status is shown unchanged, even
		/// Paused.
		/// </summary>
		[Theory]
		[InlineData(4, "Paused", "Paused", "Disabled", "&Enable")]
		[InlineData(3, "Stopped", "Stopped", "Manual", "&Disable")]
		[InlineData(1, "Running", "Running", "Automatic", "&Disable")]
		public void ShowsEachStatusAndStartupType(int start, string status, string shownStatus, string startup, string button) {
			using (Form1 form = Open(start, status)) {
				AssertShows(form, shownStatus, startup, button);
			}
		}

		[Fact]
		public void DisableStopsTheServiceAndSetsStartTo4() {
			using (Form1 form = Open(2, "Running")) {
				((Button)Find(form, "Button1")).PerformClick();
				// The registry is read again so the test proves the click wrote the values, not
				// just relabelled the form.
				RegistryKey key = Registry.LocalMachine.OpenSubKey(Key);
				Assert.Equal("Stopped", key.GetValue("Status"));
				Assert.Equal(4, key.GetValue("Start"));
				AssertShows(form, "Stopped", "Disabled", "&Enable");
			}
		}

		[Fact]
		public void EnableSetsStartTo2() {
			using (Form1 form = Open(4, "Stopped")) {
				((Button)Find(form, "Button1")).PerformClick();
				Assert.Equal(2, Registry.LocalMachine.OpenSubKey(Key).GetValue("Start"));
				// Enabling changes only Start, so the shown status stays Stopped.
				AssertShows(form, "Stopped", "Automatic", "&Disable");
			}
		}

		[Fact]
		public void WithoutTheServiceShowsTheErrorTurnsTheButtonOffAndKeepsTheLinks() {
			// Passing false keeps the delete from throwing when the key is already absent.
			Registry.LocalMachine.DeleteSubKeyTree(Key, false);
			string shown = null;
			// The error window is expected to block until it is closed. Its message loop runs this
			// timer's ticks, which record the caption of the first non-Form1 window and close it.
			Timer timer = new Timer();
			timer.Tick += delegate {
				foreach (Form open in Application.OpenForms) {
					if (!(open is Form1)) {
						shown = open.Text;
						open.Close();
						break;
					}
				}
			};
			timer.Start();
			using (Form1 form = new Form1()) {
				form.Show();
				// The timer is disposed once Show returns, so it cannot close later windows.
				timer.Dispose();
				Assert.Equal("Messenger FREEdom", shown);
				Assert.False(Find(form, "Button1").Enabled);
				Assert.Equal("http://larkfield.example", ((LinkLabel)Find(form, "LinkLabel1")).Links[0].LinkData);
			}
		}

		[Fact]
		public void LinksCarryTheWebsiteAndDonationAddresses() {
			using (Form1 form = Open(2, "Running")) {
				LinkLabel website = (LinkLabel)Find(form, "LinkLabel1");
				LinkLabel donation = (LinkLabel)Find(form, "LinkLabel2");
				// The website link spans the whole label text, while the donation link covers only
				// the word "donate".
				Assert.Equal(0, website.Links[0].Start);
				Assert.Equal(website.Text.Length, website.Links[0].Length);
				Assert.Equal("http://larkfield.example", website.Links[0].LinkData);
				Assert.Equal("donate", donation.Text.Substring(donation.Links[0].Start, donation.Links[0].Length));
				Assert.StartsWith("https://www.paypal.com/xclick/business=donations%40larkfield.example", (string)donation.Links[0].LinkData);
			}
		}
	}
}
