using System;
using System.IO;
using System.Linq;
using Actify.SpinFirePro;
using Actify.XView3D;
using Extensibility;
using SFProU3DExport;
using Xunit;
using Forms = System.Windows.Forms;

/// <summary>Loads the add-in as the host application does, then works its Export menu entries.</summary>
public class ConnectTests
{
	private readonly Application application = new Application();
	private readonly SFCommandBarControls export;
	private readonly SFCommandBarControl u3d, compressed;

	public ConnectTests()
	{
		var addIn = new Connect();
		Array custom = new object[0];
		addIn.OnConnection(application, ext_ConnectMode.ext_cm_Startup, addIn, ref custom);
		addIn.OnStartupComplete(ref custom);
		// CommandBars is 1-based, and the recursive search finds the Export popup inside File.
		export = application.CommandBars[1].FindControl(2, CMDID.cmdidExport, true, true).CommandBar.Controls;
		u3d = export.Single(c => c.Caption == "U3D...");
		compressed = export.Single(c => c.Caption == "U3D Compressed...");
	}

	[Fact]
	public void StartupAddsBothEntriesToTheExportMenu()
	{
		Assert.Equal(2, export.Count);
		Assert.NotEqual(u3d.Id, compressed.Id);
		Assert.True(u3d.BeginGroup);
		Assert.Equal("Export Geometry to U3D Format", u3d.TooltipText);
		Assert.Equal("Export Geometry to Compressed U3D Format", compressed.TooltipText);
	}

	[Fact]
	public void EntriesAreEnabledOnlyForADocumentWhoseViewerIsAnXViewClass()
	{
		bool handled = false;
		// This handler is added after the add-in's, so it sees the handled flag as the add-in left
		// it.
		application.CommandBarBeforeUpdate += (int ctrlID, ref bool enabled, ref bool handledSoFar) => handled = handledSoFar;

		// With no active document open, both entries are expected to be disabled.
		Assert.False(application.IsEnabled(u3d.Id) || application.IsEnabled(compressed.Id));
		Assert.True(handled);
		application.ActiveDocument = new SFReaderDocument("part", new object());
		Assert.False(application.IsEnabled(u3d.Id) || application.IsEnabled(compressed.Id));
		application.ActiveDocument = new SFReaderDocument("part", new XViewClass());
		Assert.True(application.IsEnabled(u3d.Id) && application.IsEnabled(compressed.Id));

		// Export is not one of the add-in's entries, so the add-in is expected to leave handled
		// false for it.
		application.IsEnabled(CMDID.cmdidExport);
		Assert.False(handled);
	}

	[Fact]
	public void EachEntrySavesTheSceneWithItsOwnCompressionAndCancelSavesNothing()
	{
		application.ActiveDocument = new SFReaderDocument("part", new XViewClass());
		string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
		// A save after Cancel would go to the name first offered, relative to this folder.
		Environment.CurrentDirectory = folder;
		string compressedFile = Path.Combine(folder, "compressed.u3d"), plainFile = Path.Combine(folder, "plain.u3d");

		Assert.True(ClickAndAnswerDialog(compressed.Id, compressedFile, "Save"));
		Assert.Contains("compression:on;", File.ReadAllText(compressedFile));
		Assert.True(ClickAndAnswerDialog(u3d.Id, plainFile, "Save"));
		Assert.Contains("compression:off;", File.ReadAllText(plainFile));
		Assert.True(ClickAndAnswerDialog(u3d.Id, Path.Combine(folder, "cancelled.u3d"), "Cancel"));
		// Only the two saved files exist, which shows that Cancel wrote nothing.
		Assert.Equal(2, Directory.GetFiles(folder).Length);
	}

	/// <summary>
	/// Clicks the entry and answers the save dialog it opens: types the file name over the one
	/// offered and presses the button, or Cancel where no such name was offered. Returns whether
	/// the dialog offered the document's name.
	/// </summary>
	private bool ClickAndAnswerDialog(int ctrlID, string fileName, string button)
	{
		bool offeredDocumentName = false;
		// A Forms timer ticks only while a message loop runs; the modal dialog's own loop drives
		// it during Click.
		using (var timer = new Forms.Timer { Interval = 200 })
		{
			timer.Tick += (sender, e) =>
			{
				// Stopping first keeps a later tick from answering a dialog twice.
				timer.Stop();
				Forms.Form dialog = Forms.Application.OpenForms.Cast<Forms.Form>().Single();
				Forms.ComboBox name = dialog.Controls.OfType<Forms.ComboBox>().FirstOrDefault(c => c.Text == application.ActiveDocument.Name);
				offeredDocumentName = name != null;
				if (offeredDocumentName)
					name.Text = fileName;
				// Cancel is pressed when the expected name is missing, so the dialog always closes
				// and Click returns.
				dialog.Controls.OfType<Forms.Button>().Single(b => b.Text == (offeredDocumentName ? button : "Cancel")).PerformClick();
			};
			timer.Start();
			Assert.True(application.Click(ctrlID));
		}
		return offeredDocumentName;
	}
}
