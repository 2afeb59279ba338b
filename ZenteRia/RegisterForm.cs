using System;
using System.Windows.Forms;
using ZenteRia.Model;

namespace ZenteRia
{
    /// <summary>
    /// 更改授权码: shows the server's register code and stores the authorization entered for it.
    /// </summary>
    public class RegisterForm : SimpleDialog
    {
        public bool bSuccess = false;
        private TextBox authorization;

        public RegisterForm() : base("更改授权码")
        {
            addRow("注册码", new TextBox { Width = 320, ReadOnly = true, Text = ServerInfo.Instance.registerCode });
            authorization = addRow("授权码", new TextBox { Width = 320 });
            addButtons("确定", btOk_Click);
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            if (save(authorization.Text))
                Close();
            else
                MessageBox.Show(this, string.IsNullOrWhiteSpace(authorization.Text) ? "请输入授权码" : "保存失败");
        }

        /// <summary>
        /// Stores the authorization into SERVERINFO; an empty one is refused.
        /// </summary>
        public bool save(string code)
        {
            if (string.IsNullOrWhiteSpace(code))
                return false;
            bSuccess = ServerInfo.Instance.updateAuthorization(code.Trim());
            return bSuccess;
        }
    }
}
