// Does the host application's part, through the stand-ins in stubs/: opens a document named by
// the argument (none without one), loads the add-in, lists the Export menu and clicks the entry
// whose id each line of input gives. An empty line or the end of input shuts the add-in down.
using System;
using Actify.SpinFirePro;
using Actify.XView3D;
using Extensibility;

static class Program
{
	static void Main(string[] args)
	{
		var application = new Application();
		if (args.Length > 0)
			application.ActiveDocument = new SFReaderDocument(args[0], new XViewClass());

		var addIn = new SFProU3DExport.Connect();
		Array custom = new object[0];
		addIn.OnConnection(application, ext_ConnectMode.ext_cm_Startup, addIn, ref custom);
		addIn.OnStartupComplete(ref custom);

		SFCommandBarControl export = application.CommandBars[1].FindControl(2, CMDID.cmdidExport, true, true);
		foreach (SFCommandBarControl entry in export.CommandBar.Controls)
			Console.WriteLine("{0}\t{1}\t{2}\t{3}", entry.Id, entry.Caption, entry.TooltipText, application.IsEnabled(entry.Id) ? "enabled" : "disabled");

		string line;
		while (!string.IsNullOrEmpty(line = Console.ReadLine()))
			if (!application.Click(int.Parse(line)))
				Console.WriteLine(line + " is disabled: nothing done");

		addIn.OnBeginShutdown(ref custom);
		addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
	}
}
