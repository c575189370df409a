// Stand-in for Microsoft.VisualBasic.Interaction of the .NET Framework (Mono from Debian ships no runtime
// Microsoft.VisualBasic.dll). Only InputBox, as the game calls it: a modal dialog with the title, the prompt,
// a text box holding the default answer, OK and Cancel. OK returns the text, Cancel returns "".
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.VisualBasic
{
    public static class Interaction
    {
        #region Public methods

        /// <summary>
        /// Unlike the .NET Framework InputBox, whose title, default answer and position are
        /// optional, this one needs all five arguments.
        /// </summary>
        public static string InputBox(string prompt, string title, string defaultResponse, int xPos, int yPos)
        {
            using (Form frmInput = new Form())
            {
                Label lblPrompt = new Label { Text = prompt, Location = new Point(10, 10), Size = new Size(260, 40) };
                TextBox txtAnswer = new TextBox { Text = defaultResponse, Location = new Point(10, 55), Width = 260 };
                Button btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(110, 85) };
                Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(195, 85) };

                frmInput.Text = title;
                frmInput.ClientSize = new Size(280, 120);
                frmInput.FormBorderStyle = FormBorderStyle.FixedDialog;
                frmInput.MinimizeBox = false;
                frmInput.MaximizeBox = false;
                frmInput.ShowInTaskbar = false;
                frmInput.AcceptButton = btnOk;
                frmInput.CancelButton = btnCancel;
                frmInput.Controls.AddRange(new Control[] { lblPrompt, txtAnswer, btnOk, btnCancel });
                if (xPos == -1 && yPos == -1)
                {
                    frmInput.StartPosition = FormStartPosition.CenterScreen;
                }
                else
                {
                    frmInput.StartPosition = FormStartPosition.Manual;
                    frmInput.Location = new Point(xPos, yPos);
                }

                return frmInput.ShowDialog() == DialogResult.OK ? txtAnswer.Text : "";
            }
        }

        #endregion
    }
}
