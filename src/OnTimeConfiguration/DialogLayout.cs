using System.Windows.Forms;

namespace Telrino.OnTimeConfiguration
{
	internal static class DialogLayout
	{
		/// <summary>
		/// Lays a dialog out as one column of controls, where a string becomes a label, above its
		/// accept and Cancel buttons.
		/// </summary>
		internal static void Build(Form form, string title, Button accept, params object[] items)
		{
			FlowLayoutPanel panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };
			foreach (object item in items)
				panel.Controls.Add(item as Control ?? new Label { Text = (string)item, AutoSize = true });

			Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			FlowLayoutPanel buttons = new FlowLayoutPanel { AutoSize = true };
			buttons.Controls.AddRange(new Control[] { accept, cancel });
			panel.Controls.Add(buttons);

			form.Controls.Add(panel);
			form.Text = title;
			form.AcceptButton = accept;
			form.CancelButton = cancel;
			form.AutoSize = true;
			form.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			form.FormBorderStyle = FormBorderStyle.FixedDialog;
			form.StartPosition = FormStartPosition.CenterScreen;
		}
	}
}
