/*
 * Drives the restore wizard's home page: starting it, following its two links, and moving with
 * Next, Back and Cancel, checking which page is current after each step. When no job exists, the
 * first link stays on Home and shows a single message.
 */
using System.Windows.Forms;
using Xunit;

namespace Restore2.Tests
{
	public class NavigationTests
	{
		[Fact]
		public void StartsOnHomeWithItsTwoLinks()
		{
			using (Wizard wizard = new Wizard())
			{
				wizard.Start();
				Home home = Assert.IsType<Home>(wizard.Current);
				Assert.True(home.Visible);
				Assert.Equal("Restore files from an existing Gartelix Backup Job", Wizard.Get<LinkLabel>(home, "mBackupJobRestoreLinkLabel").Text);
				Assert.Equal("Restore files by specifying the location where the backups are stored", Wizard.Get<LinkLabel>(home, "mDisasterRecoveryLinkLabel").Text);
			}
		}

		[Fact]
		public void LinksBackNextAndCancelMoveBetweenPages()
		{
			// WithJob sets up a job, so the first link can move on to JobSelection instead of
			// stopping on Home as in the last test.
			using (Wizard wizard = Wizard.WithJob())
			{
				Wizard.Call(wizard.Current, "mBackupJobRestoreLinkLabel_LinkClicked", null, null);
				Assert.IsType<JobSelection>(wizard.Current);
				wizard.Back();
				Assert.IsType<Home>(wizard.Current);

				Wizard.Call(wizard.Current, "mDisasterRecoveryLinkLabel_LinkClicked", null, null);
				Assert.IsType<DestinationTypeSelection>(wizard.Current);
				// No folder was chosen, so GoNextPage says false.
				wizard.Next();
				Assert.IsType<DestinationTypeSelection>(wizard.Current);
				wizard.Back();
				Assert.IsType<Home>(wizard.Current);

				wizard.Click("Cancel");
				// Cancel may dispose the window or only hide it, so either state passes.
				Assert.True(wizard.Window.IsDisposed || !wizard.Window.Visible);
			}
		}

		[Fact]
		public void WithoutJobsTheFirstLinkStaysOnHomeWithAMessage()
		{
			using (Wizard wizard = new Wizard())
			{
				wizard.Start();
				Wizard.Call(wizard.Current, "mBackupJobRestoreLinkLabel_LinkClicked", null, null);
				Assert.IsType<Home>(wizard.Current);
				Assert.Equal(new object[] { "No Backup Jobs Found" }, wizard.Messages.ToArray());
			}
		}
	}
}
