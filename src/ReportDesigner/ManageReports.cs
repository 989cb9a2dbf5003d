using System.Windows.Forms;

namespace Telrino.OnTime.ReportDesigner
{
	/// <summary>
	/// The main window of the Reports Manager.
	/// </summary>
	public class ManageReports : Form
	{
		public ManageReports()
		{
			Text = "Manage Reports";
		}
	}
}
