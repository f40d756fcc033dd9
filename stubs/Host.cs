// A plain stand-in for the host application, which can't be had here: its add-in loading
// interface, its command bars and their events, and its open document. Not the real host.
using System.Collections.ObjectModel;

namespace Extensibility
{
	public enum ext_ConnectMode { ext_cm_Startup = 1 }
	public enum ext_DisconnectMode { ext_dm_HostShutdown = 0 }

	public interface IDTExtensibility2
	{
		void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref System.Array custom);
		void OnDisconnection(ext_DisconnectMode disconnectMode, ref System.Array custom);
		void OnAddInsUpdate(ref System.Array custom);
		void OnStartupComplete(ref System.Array custom);
		void OnBeginShutdown(ref System.Array custom);
	}
}

namespace Actify.SpinFirePro
{
	public static class CMDID
	{
		public const int cmdidFile = 1;
		public const int cmdidExport = 2;
	}

	public delegate void CommandBarExecuteEventHandler(int ctrlID);
	public delegate void CommandBarBeforeUpdateEventHandler(int ctrlID, ref bool enabled, ref bool handled);

	public interface ISFReaderDocument
	{
		string Name { get; }
		object GetViewerObject();
	}

	public class SFReaderDocument : ISFReaderDocument
	{
		private readonly object viewer;
		public SFReaderDocument(string name, object viewer) { Name = name; this.viewer = viewer; }
		public string Name { get; }
		public object GetViewerObject() { return viewer; }
	}

	public interface ISFCommandBarPopup { SFCommandBar CommandBar { get; } }
	public interface ISFCommandBarButton { bool BeginGroup { get; set; } string TooltipText { get; set; } }

	public class SFCommandBarControl : ISFCommandBarPopup, ISFCommandBarButton
	{
		public int Type, Id;
		public string Caption;
		public SFCommandBar CommandBar { get; internal set; }
		public bool BeginGroup { get; set; }
		public string TooltipText { get; set; }
	}

	public class SFCommandBarControls : Collection<SFCommandBarControl>
	{
		/// <summary>Type 1 makes a button, 2 a popup with a bar of its own; before is 1-based, -1 for the end.</summary>
		public SFCommandBarControl Add(int type, int id, string caption, int before)
		{
			var control = new SFCommandBarControl { Type = type, Id = id, Caption = caption };
			if (type == 2)
				control.CommandBar = new SFCommandBar();
			Insert(before == -1 ? Count : before - 1, control);
			return control;
		}
	}

	public class SFCommandBar
	{
		public SFCommandBarControls Controls { get; } = new SFCommandBarControls();

		public SFCommandBarControl FindControl(int type, int id, bool visible, bool recursive)
		{
			foreach (SFCommandBarControl control in Controls)
			{
				if (control.Type == type && control.Id == id)
					return control;
				SFCommandBarControl found = recursive && control.CommandBar != null ? control.CommandBar.FindControl(type, id, visible, true) : null;
				if (found != null)
					return found;
			}
			return null;
		}
	}

	public class SFCommandBars : Collection<SFCommandBar>
	{
		public new SFCommandBar this[int index] => base[index - 1];
	}

	public class Application
	{
		private int nextID = 1000;

		public Application()
		{
			CommandBars.Add(new SFCommandBar());
			SFCommandBarControl file = CommandBars[1].Controls.Add(2, CMDID.cmdidFile, "File", -1);
			file.CommandBar.Controls.Add(2, CMDID.cmdidExport, "Export", -1);
		}

		public SFCommandBars CommandBars { get; } = new SFCommandBars();
		/// <summary>The open document, or null when none is open.</summary>
		public ISFReaderDocument ActiveDocument { get; set; }

		public event CommandBarExecuteEventHandler CommandBarExecute;
		public event CommandBarBeforeUpdateEventHandler CommandBarBeforeUpdate;

		/// <summary>An ID that no control of the host uses.</summary>
		public int GetUniqueCommandBarID() { return nextID++; }

		/// <summary>Asks the add-ins whether the control is enabled; a control that no add-in handles is.</summary>
		public bool IsEnabled(int ctrlID)
		{
			bool enabled = true, handled = false;
			CommandBarBeforeUpdate?.Invoke(ctrlID, ref enabled, ref handled);
			return enabled;
		}

		/// <summary>A user's click: only an enabled control runs. Returns whether it ran.</summary>
		public bool Click(int ctrlID)
		{
			if (!IsEnabled(ctrlID))
				return false;
			CommandBarExecute?.Invoke(ctrlID);
			return true;
		}
	}
}
