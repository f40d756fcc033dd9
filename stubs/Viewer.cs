// A plain stand-in for the host's 3D viewer, which can't be had here. It renders nothing; a
// saved scene is a text file that holds no geometry, only the saving options in force.
using System.IO;

namespace Actify.XView3D
{
	public interface IXView
	{
		void SetSavingOptions(string options);
		void SceneSaveAsU3D(string fileName);
	}

	public class XViewClass : IXView
	{
		private string savingOptions = "";

		public void SetSavingOptions(string options) { savingOptions = options; }

		public void SceneSaveAsU3D(string fileName)
		{
			File.WriteAllText(fileName, "U3D scene without geometry; saving options: " + savingOptions + "\n");
		}
	}
}
