using System;
using System.Windows.Forms;
using Serilog;
using SyriZo.Helper;

namespace SyriZo
{
    /// <summary>
    /// The sign-in dialog: origin, e-mail and password, signed in through APILogin.
    /// </summary>
    public partial class AuthenticationDialog : Form
    {
        private static AuthenticationDialog instance;
        public static AuthenticationDialog Instance { get { return instance != null && !instance.IsDisposed && instance.Visible ? instance : (instance = new AuthenticationDialog()); } }

        public AuthenticationDialog()
        {
            InitializeComponent();
            OriginTextBox.Text = new UserSettings().Origin;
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
