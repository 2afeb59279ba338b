/*
 * Asks for the current manufacturer code and a new one. accept succeeds only when the trimmed old
 * text equals ServerInfo.Instance.code and the new text parses as a positive int; only then does
 * it store the value in id.
 */
using System;
using System.Windows.Forms;
using ZenteRia.Model;

namespace ZenteRia
{
    /// <summary>
    /// 输入厂商代码, change: the current code must be given before the new one is taken into id.
    /// </summary>
    public class UpdateCode : SimpleDialog
    {
        public int id = 0;
        private TextBox oldCode;
        private TextBox newCode;

        public UpdateCode() : base("修改厂商代码")
        {
            oldCode = addRow("原厂商代码", new TextBox { Width = 160 });
            newCode = addRow("新厂商代码", new TextBox { Width = 160 });
            addButtons("确定", (s, e) =>
            {
                if (accept(oldCode.Text, newCode.Text))
                    Close();
                else
                    MessageBox.Show(this, "原厂商代码错误或新厂商代码无效");
            });
        }

        public bool accept(string oldText, string newText)
        {
            int value;
            // The new text is not trimmed here, but int.TryParse already accepts surrounding white
            // space. For example, "0" or "-5" fail, while " 42" sets id to 42.
            if (oldText.Trim() != ServerInfo.Instance.code.ToString() || !int.TryParse(newText, out value) || value <= 0)
                return false;
            id = value;
            return true;
        }
    }
}
