using System;
using System.Drawing;
using System.Windows.Forms;
using Serilog;
using SyriZo.Helper;

namespace SyriZo
{
    /// <summary>
    /// The sign-in dialog: origin, e-mail and password, signed in through APILogin.
    /// </summary>
    public class AuthenticationDialog : Form
    {
        private static AuthenticationDialog instance;
        public static AuthenticationDialog Instance => instance != null && !instance.IsDisposed && instance.Visible ? instance : (instance = new AuthenticationDialog());

        public readonly TextBox OriginTextBox = new TextBox { Name = "OriginTextBox", Location = new Point(100, 15), Width = 220 };
        public readonly TextBox EmailTextBox = new TextBox { Name = "EmailTextBox", Location = new Point(100, 45), Width = 220 };
        public readonly TextBox PasswordTextBox = new TextBox { Name = "PasswordTextBox", Location = new Point(100, 75), Width = 220, UseSystemPasswordChar = true };
        public readonly Button SignInButton = new Button { Name = "SignInButton", Text = "Sign In", Location = new Point(160, 110) };
        public readonly Label MessageLabel = new Label { Name = "MessageLabel", Location = new Point(15, 145), Width = 310, ForeColor = Color.Red };

        public AuthenticationDialog()
        {
            Text = "Velveza - Sign In";
            ClientSize = new Size(340, 175);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            Controls.Add(new Label { Text = "Origin:", Location = new Point(15, 18), Width = 80 });
            Controls.Add(new Label { Text = "E-mail:", Location = new Point(15, 48), Width = 80 });
            Controls.Add(new Label { Text = "Password:", Location = new Point(15, 78), Width = 80 });
            Controls.AddRange(new Control[] { OriginTextBox, EmailTextBox, PasswordTextBox, SignInButton, MessageLabel });
            OriginTextBox.Text = new UserSettings().Origin;
            AcceptButton = SignInButton;
            SignInButton.Click += SignInButton_Click;
        }

        private async void SignInButton_Click(object sender, EventArgs e)
        {
            SignInButton.Enabled = false;
            MessageLabel.Text = "";
            try
            {
                var token = await DataServiceHelper.GetDataService().APILogin(OriginTextBox.Text.Trim(), EmailTextBox.Text.Trim(), PasswordTextBox.Text);
                if (!string.IsNullOrEmpty(token))
                {
                    DialogResult = DialogResult.OK;
                    return;
                }
                MessageLabel.Text = "Sign in failed.";
            }
            catch (Exception ex)
            {
                Log.Error(ex, "AuthenticationDialog: SignIn");
                MessageLabel.Text = "Sign in failed: " + ex.Message;
            }
            finally
            {
                SignInButton.Enabled = true;
            }
        }
    }
}
