using System;
using System.Windows.Forms;

namespace ZenteRia
{
    /// <summary>
    /// 输入厂商代码, first entry: id is the code entered, 0 when none was accepted.
    /// </summary>
    public class InputCode : SimpleDialog
    {
        public int id = 0;
        private TextBox code;

        public InputCode() : base("输入厂商代码")
        {
            code = addRow("厂商代码", new TextBox { Width = 160 });
            addButtons("确定", (s, e) =>
            {
                if (accept(code.Text))
                    Close();
                else
                    MessageBox.Show(this, "请输入正确的厂商代码");
            });
        }

        /// <summary>
        /// Takes a positive number as the code.
        /// </summary>
        public bool accept(string text)
        {
            int value;
            if (!int.TryParse(text, out value) || value <= 0)
                return false;
            id = value;
            return true;
        }
    }
}
