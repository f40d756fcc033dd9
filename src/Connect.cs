using System;
using Extensibility;
using System.Runtime.InteropServices;
using Actify.SpinFirePro;
using Actify.XView3D;
using System.Windows.Forms;

namespace SFProU3DExport
{
	/// <summary>The object for implementing an Add-in.</summary>
	/// <seealso class='IDTExtensibility2' />
	[GuidAttribute("869D15EE-A99C-4E69-9393-D289ADBD3594"), ProgId("SFProU3DExport.Connect")]
	public partial class Connect : IDTExtensibility2
	{
        private object applicationObject;
        private object addInInstance;

        private Actify.SpinFirePro.Application spinfireApp = null;

        /// <summary>
        /// Both IDs stay -1 until CreateMenu assigns them, so the two handlers match no control
        /// before the menu exists.
        /// </summary>
        private int menuU3DCompressedID = -1;
        private int menuU3DID = -1;

		/// <summary>Implements the constructor for the Add-in object.</summary>
		public Connect()
		{
		}

		/// <summary>Implements the OnConnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being loaded.</summary>
		/// <param term='application'>Root object of the host application.</param>
		/// <param term='connectMode'>Describes how the Add-in is being loaded.</param>
		/// <param term='addInInst'>Object representing this Add-in.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
		{
            applicationObject = application;
            addInInstance = addInInst;

            spinfireApp = application as Actify.SpinFirePro.Application;
		}

		/// <summary>Implements the OnDisconnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being unloaded.</summary>
		/// <param term='disconnectMode'>Describes how the Add-in is being unloaded.</param>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnDisconnection(ext_DisconnectMode disconnectMode, ref System.Array custom)
		{
            spinfireApp = null;
        }

		/// <summary>Implements the OnAddInsUpdate method of the IDTExtensibility2 interface. Receives notification that the collection of Add-ins has changed.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />		
		public void OnAddInsUpdate(ref System.Array custom)
		{
		}

		/// <summary>Implements the OnStartupComplete method of the IDTExtensibility2 interface. Receives notification that the host application has completed loading.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnStartupComplete(ref System.Array custom)
		{
            // Runs at startup completion rather than at connection, so the host and its command
            // bars are fully loaded before the events are hooked and the menu is built.
            HookEvents();

            CreateMenu();
		}

		/// <summary>Implements the OnBeginShutdown method of the IDTExtensibility2 interface. Receives notification that the host application is being unloaded.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnBeginShutdown(ref System.Array custom)
		{
        }

        private void HookEvents()
        {
            spinfireApp.CommandBarExecute += new CommandBarExecuteEventHandler(spinfireApp_CommandBarExecute);
            spinfireApp.CommandBarBeforeUpdate += new CommandBarBeforeUpdateEventHandler(spinfireApp_CommandBarBeforeUpdate);
        }

        private void CreateMenu()
        {
            // Each entry gets its own host-issued ID, and the two handlers tell the entries apart
            // only by these values.
            menuU3DID = spinfireApp.GetUniqueCommandBarID();
            menuU3DCompressedID = spinfireApp.GetUniqueCommandBarID();

            SFCommandBar menuBar = spinfireApp.CommandBars[1];
            ISFCommandBarPopup exportMenu = (ISFCommandBarPopup)menuBar.FindControl(2, CMDID.cmdidExport, true, true);
            ISFCommandBarButton buttonU3D = (ISFCommandBarButton)exportMenu.CommandBar.Controls.Add(1, menuU3DID, "U3D...", -1);
            // Starts a new group, so the U3D entries sit apart from the existing export items; the
            // compressed entry follows inside the same group.
            buttonU3D.BeginGroup = true;
            buttonU3D.TooltipText = "Export Geometry to U3D Format";

            ISFCommandBarButton buttonU3DCompressed = (ISFCommandBarButton)exportMenu.CommandBar.Controls.Add(1, menuU3DCompressedID, "U3D Compressed...", -1);
            buttonU3DCompressed.TooltipText = "Export Geometry to Compressed U3D Format";
        }

        /// <summary>
        /// Runs for every command-bar click, so it first filters on the two IDs this add-in
        /// reserved. Both entries share one path and differ only in the compression option.
        /// </summary>
        private void spinfireApp_CommandBarExecute(int ctrlID)
        {
            if (ctrlID == menuU3DID || ctrlID == menuU3DCompressedID)
            {
                ISFReaderDocument doc = spinfireApp.ActiveDocument;
                IXView viewer = doc.GetViewerObject() as IXView;
                // A viewer that is not an IXView makes the click do nothing, with no dialog and no
                // message.
                if (viewer != null)
                {
                    SaveFileDialog saveDialog = new SaveFileDialog();
                    saveDialog.AddExtension = true;
                    saveDialog.FileName = doc.Name;
                    saveDialog.DefaultExt = ".U3D";
                    saveDialog.CheckFileExists = false;
                    saveDialog.CheckPathExists = true;
                    saveDialog.Filter = "U3D file (*.U3D)|*.u3d";
                    saveDialog.FilterIndex = 1;

                    DialogResult result = saveDialog.ShowDialog();
                    string fileName = saveDialog.FileName;
                    saveDialog.Dispose();
                    // Only Cancel aborts. Any other result goes on to save to the chosen file
                    // name.
                    if (result == DialogResult.Cancel)
                        return;

                    // Sets the saving option on the viewer just before the save, so each export
                    // uses the mode of the entry that was clicked rather than whatever an earlier
                    // export left behind.
                    if (ctrlID == menuU3DCompressedID)
                        viewer.SetSavingOptions("compression:on;");
                    else
                        viewer.SetSavingOptions("compression:off;");

                    viewer.SceneSaveAsU3D(fileName);
                }
            }
        }

        /// <summary>
        /// Decides whether both U3D entries are clickable. They start disabled and are enabled only
        /// when the active document exists and its viewer object is an XViewClass, so an empty or
        /// non-3D document leaves them greyed out.
        /// </summary>
        private void spinfireApp_CommandBarBeforeUpdate(int ctrlID, ref bool enabled, ref bool handled)
        {
            if (ctrlID == menuU3DID || ctrlID == menuU3DCompressedID)
            {
                enabled = false;
                // Marks the update as handled for our two IDs only; other controls are left for
                // the host to decide.
                handled = true;

                ISFReaderDocument doc = spinfireApp.ActiveDocument;
                if (doc != null)
                {
                    XViewClass viewer = doc.GetViewerObject() as XViewClass;
                    if (viewer != null)
                    {
                        enabled = true;
                    }
                }
            }
        }
    }
}
